/*
 * Shows the additively loaded "FirstCharge" scene, whose one button claims the first-charge sale
 * reward once the account has spent money, or otherwise closes the panel and opens the store on
 * tickets. Start records the static instance, subscribes to sale purchases, sets the button and
 * runs the transition in. When a purchase event for the first-charge sale arrives, the button
 * state is worked out again. OnDestroy clears the instance and unloads the scene.
 */
using System;
using DataStructure;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstChargePanel : UISystem
{
	private static FirstChargePanel mInstance;
	public static FirstChargePanel instance
	{
		get
		{
			return mInstance;
		}
	}

	public static void Show()
	{
		SceneManager.LoadScene("FirstCharge", LoadSceneMode.Additive);
	}

	private void OnDestroy()
	{
		mInstance = null;
		SceneManager.UnloadSceneAsync("FirstCharge");
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar,true);
		Bokeh.SetIn();
	}

	protected override void TransitionOut()
	{
		UIHider.Hide(UIHider.Layer.SecondaryContent,false);
		UIHider.Show(UIHider.Layer.BottomBar,true);
		Bokeh.Lift();
		Destroy(gameObject,0.2f);
	}

	private void Start()
	{
		mInstance=this;
		Events.Subscribe<int>(EventEnum.SalesRewardPurchase, OnSalesRewardPurchase);
		ResetChargeButtonState();
		TransitionIn();
	}

	void OnSalesRewardPurchase(int salesId)
	{
		if (salesId != (int)SaleID.FirstCharge)
			return;

		ResetChargeButtonState();
	}

	void ResetChargeButtonState()
	{
		// Once the first-charge sale is in the purchased list, the button is hidden and neither
		// branch below runs.
		if (LocalRewards.SalesPurchasedList.Contains((int)SaleID.FirstCharge))
		{
			pChargeBtn.gameObject.SetActive(false);
			return;
		}

		if (LocalAccount.Data.mMoneySpent > 0)
		{
			pChargeBtn.isEnabled = true;
			pChargeLabel.text = GameUtility.Bold(string.Format(Localization2.Get("firstcharge_redeem")));
		}
		else
		{
			pChargeBtn.isEnabled = true;
			pChargeLabel.text = GameUtility.Bold(string.Format(Localization2.Get("firstcharge_charge")));
		}
	}

	public void OnChargeButtonClicked()
	{
		if (LocalRewards.SalesPurchasedList.Contains((int)SaleID.FirstCharge))
			return;

		if (LocalAccount.Data.mMoneySpent > 0)
		{
			NetPacket packet=NetPacket.Create(UserMessage.SalesRewardPurchase);
			packet.Push((int)SaleID.FirstCharge);
			Servers.Forward.Send(packet);
			// The button stays disabled until the purchase event comes back and
			// ResetChargeButtonState hides or re-enables it.
			pChargeBtn.isEnabled = false;
		}
		else
		{
			// The panel is destroyed at once, before the store opens, so TransitionOut's delayed
			// destroy does not apply on this path.
			DestroyImmediate(gameObject);
			StorePanel.Show(Merchandise.Ticket);
		}
	}
	
	public void OnCloseButtonClicked()
	{
		Remove();
	}

	public UIButton2 pChargeBtn;
	public UILabel   pChargeLabel;
}
