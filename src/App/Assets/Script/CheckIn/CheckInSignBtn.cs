/*
 * Switches the sign button between a highlighted and a gray look from
 * LocalRewards.checkInRedeemable, sets its title, and turns off the button, collider and click
 * sound when nothing can be redeemed; pNormal is always hidden.
 */
using UnityEngine;

public class CheckInSignBtn : MonoBehaviour 
{
    public UISprite pHightlight;
    public UISprite pNormal;
    public UISprite pGray;
    public UILabel pTitle;

    public void Setup()
    {
        Refresh();
    }

    public void Refresh()
    {
        bool mRedeemable = LocalRewards.checkInRedeemable;

        pHightlight.gameObject.SetActive(mRedeemable);
        pNormal.gameObject.SetActive(false);
        pGray.gameObject.SetActive(!mRedeemable);

        string title = !mRedeemable ? Localization2.Get("checkin_redeem_already") : Localization2.Get("checkin_redeem");
        pTitle.text = title;

        gameObject.GetComponent<UIButton2>().enabled = mRedeemable;
        // Turning the collider off also stops the button from receiving presses.
        gameObject.GetComponent<BoxCollider>().enabled = mRedeemable;
        gameObject.GetComponent<UIPlaySound>().enabled = mRedeemable;
    }
}
