/*
 * Check-in screen in the additively loaded "CheckIn2" scene. Show stores the animate and jump
 * flags in static fields before loading, because no panel instance exists yet; Start publishes the
 * instance, transitions in, subscribes to events and sets up the sign button, daily grid and
 * accumulative list. Signing goes to the server, and the CheckInRewardUpdate event refreshes all
 * three parts. Closing by button or when the rewards popup closes calls Remove and may then open
 * NewEventPanel.
 */
using UnityEngine;

public class CheckInPanel2 : UISystem 
{
    /// <summary>
    /// Static so the values set by Show are read by the instance created when the scene loads.
    /// </summary>
    static bool mShowWithAnimate;
    static CheckInPanel2 mInstance;
    static bool mJumptoNewEvent;

    public static CheckInPanel2 instance { get { return mInstance; } }

    public CheckInSignBtn pSignBtn;
    public CheckInDaily pDailyContainer;
    public CheckInAccumulat pAccumulativeContainer;
    protected override void TransitionIn()
    {
        // Without animation the bottom bar, bokeh and secondary content are left as they are.
        if (mShowWithAnimate)
        {
            UIHider.Hide(UIHider.Layer.BottomBar, true);
            Bokeh.SetIn();
            UIHider.HideImmediately(UIHider.Layer.SecondaryContent);
            UIHider.Show(UIHider.Layer.SecondaryContent);
        }
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(UIHider.Layer.SecondaryContent);
        UIHider.Show(UIHider.Layer.BottomBar, true);

        Bokeh.Lift();

        // After 0.2 seconds the object is destroyed; OnDestroy then clears the instance and
        // unloads the scene.
        gameObject.DelayedDestroy(0.2f);
    }

    public static void Show( bool animate = true, bool jumpto = false)
    {
        mJumptoNewEvent = jumpto;
        mShowWithAnimate = animate;

        UnityEngine.SceneManagement.SceneManager.LoadScene("CheckIn2", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    private void OnDestroy()
    {
        mInstance = null;
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("CheckIn2");
    }

    // Use this for initialization
    void Start () 
    {
        mInstance = this;

        TransitionIn();
        
        Events.Subscribe( EventEnum.CheckInRewardUpdate, OnCheckInUpdate );
        Events.Subscribe(EventEnum.ShowRewardsPanelClose, OnShowRewardsPanelClose);
        
        pSignBtn.Setup();
        pDailyContainer.Setup();
        pAccumulativeContainer.Setup();
    }

    void OnCheckInUpdate()
    {
        pSignBtn.Refresh();
        pDailyContainer.Refresh();
        pAccumulativeContainer.Refresh();
    }

    void OnShowRewardsPanelClose()
    {
        Remove();

        Jump2Page();
    }

    #region helper method
    /// <summary>
    /// Returns the login count within the current period by subtracting the whole periods covered
    /// by the redeemed count; e.g. period 30, 47 logins and 35 redeemed gives 47 - 30 * 1 = 17. A
    /// period of 0 returns the raw count.
    /// </summary>
    static public int LoginCount1()
    {
        int period = RewardTable.checkInPeriod;
        int loginCount = LocalRewards.loginCount;

        if (period != 0)
        {
            loginCount -= period * (LocalRewards.redeemedCheckInReward / period);
        }

        return loginCount;
    }
    #endregion

    /// <summary>
    /// Polled by CIDailyItem to hide its effect while a ShowRewards instance exists.
    /// </summary>
    public bool IsEffectsVisable()
    {
        return ShowRewards.instance == null;
    }

    #region OnButton
    public void OnButtonClose()
    {
        Remove();

        Jump2Page();
    }

    public void OnButtonSign()
    {
        if (!LocalRewards.checkInRedeemable)
            return;

        ServerUtils.CheckInRewardRedeem();
    }
    #endregion

    private void Jump2Page()
    {
        // Jumps only when requested at Show and the account level reaches Defines.ShowNewEventLv;
        // the panel is then destroyed at once.
        if (mJumptoNewEvent &&  LocalAccount.Data.mLevel >= Defines.ShowNewEventLv)
        {
            GameObject.Destroy(gameObject);
            NewEventPanel.Show();
        }
    }
}
