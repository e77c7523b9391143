/*
 * Sets the redeem button from LocalRewards.loginRedeemable: enabled with the redeem label, or
 * disabled with the already-redeemed label. Setup and Refresh do the same work.
 */
using UnityEngine;

public class SevenDayRedeemBtn : MonoBehaviour
{
	public UIButton2 pRedeemButton;
	public UILabel pButtonRedeemLabel;
	public UILabel pButtonRedeemAlreadyLabel;
	
	public void Setup()
	{
		SetRedeemButtonState();
	}
	
	public void Refresh()
	{
		SetRedeemButtonState();
	}
	
	void SetRedeemButtonState()
	{
		// Both labels are hidden first so exactly one ends visible.
		pButtonRedeemLabel.gameObject.SetActive(false);
		pButtonRedeemAlreadyLabel.gameObject.SetActive(false);
		
		if(!LocalRewards.loginRedeemable)
		{
			pRedeemButton.isEnabled = false;
			pButtonRedeemAlreadyLabel.gameObject.SetActive(true);
		}
		else
		{
			pRedeemButton.isEnabled = true;
			pButtonRedeemLabel.gameObject.SetActive(true);
		}
	}
}
