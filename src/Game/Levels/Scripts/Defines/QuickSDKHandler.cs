/*
 * Registers itself as the SDK listener in Start and records successful initialisation in a static
 * flag that Useable reads. It forwards login, account switch, logout, payment and exit results as
 * events, and logs the order IDs of payments.
 */
using UnityEngine;
using quicksdk;

// Listens to QuickSDK (on VerifyAndLaunch's mQuickSDKHandle) and turns its callbacks into game events
public class QuickSDKHandler : QuickSDKListener
{
    private static bool mUseable;

    public static bool Useable { get { return mUseable; } }

    void Start()
    {
        QuickSDK.getInstance().setListener(this);
    }

    public override void onInitSuccess()
    {
        // Useable stays false until this callback; nothing here resets it.
        mUseable = true;
    }

    public override void onLoginSuccess(UserInfo userInfo)
    {
        Events.Invoke<UserInfo>(EventEnum.OnLoginSuccess, userInfo);
    }

    public override void onSwitchAccountSuccess(UserInfo userInfo)
    {
        Events.Invoke<UserInfo>(EventEnum.OnChangeAccountSuccess, userInfo);
    }

    public override void onLogoutSuccess()
    {
        Events.Invoke(EventEnum.OnLogoutSuccess);
    }

    public override void onPaySuccess(PayResult payResult)
    {
        Debug.Log(string.Format("QuickSDK pay success, cpOrderID: {0}, orderID: {1}", payResult.cpOrderID, payResult.orderID));
        Events.Invoke(EventEnum.OnPurchase);
    }

    public override void onPayFailed(PayResult payResult)
    {
        // A failed payment is only logged; no event is raised.
        Debug.Log(string.Format("QuickSDK pay failed, cpOrderID: {0}", payResult.cpOrderID));
    }

    public override void onExitSuccess()
    {
        Events.Invoke(EventEnum.OnExitSuccess);
    }
}
