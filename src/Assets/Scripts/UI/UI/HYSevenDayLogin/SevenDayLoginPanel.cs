/*
 * Seven-day login reward panel, loaded as an additive scene by Show. Start registers the static
 * instance, subscribes to login-reward and reward-popup-close events, sets up the reward
 * containers and both buttons, then transitions in. Redeem goes to the server only when a login
 * reward is redeemable, and the resulting update refreshes the containers and the redeem button.
 * Closing either removes the panel or, when opened with jumpPage, destroys it and chains to the
 * check-in panel, the new-event panel or a plain transition out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SevenDayLoginPanel : UISystem
{
    public const string mTimeStampKey = "time_stamp";
    public const string mIsNoHintKey = "is_no_hint";

	public SevenDayRewardContainers pRewardContainers;
	public UIButton2 pNoHintButton;
	public UIButton2 pRedeemButton;

    private static SevenDayLoginPanel mInstance;
    public static SevenDayLoginPanel instance
    {
        get { return mInstance; }
    }

	/// <summary>
	/// Static because Show runs before the scene and its panel exist; the panel reads it later when
	/// closing.
	/// </summary>
	static bool mJumpPage;
    public static void Show(bool jumpPage)
    {
		mJumpPage = jumpPage;
        SceneManager.LoadScene("SevenDayLogin", LoadSceneMode.Additive);
    }

    protected override void TransitionIn()
    {
		UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
        UIHider.Show(UIHider.Layer.SecondaryContent, false);
    }

    protected override void TransitionOut()
	{
        UIHider.Hide(UIHider.Layer.SecondaryContent, false);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Clears the instance that SevenDayRewardItem.Update dereferences, then unloads the scene
        // Show loaded.
        mInstance = null;

        SceneManager.UnloadSceneAsync("SevenDayLogin");
    }

	void Start()
	{
        mInstance = this;
        Events.Subscribe(EventEnum.LoginRewardsUpdate, LoginRewardsRefresh);
        Events.Subscribe(EventEnum.ShowRewardsPanelClose, OnShowRewardsPanelClose);

        SetLoginRewardsOrginState();
		
		TransitionIn();
    }
	
	void SetLoginRewardsOrginState()
	{
		pRewardContainers.Setup();
		pNoHintButton.GetComponent<SevenDayNoHintBtn>().Setup();
		pRedeemButton.GetComponent<SevenDayRedeemBtn>().Setup();
	}
	
	void LoginRewardsRefresh()
	{
		pRewardContainers.Refresh();
		pRedeemButton.GetComponent<SevenDayRedeemBtn>().Refresh();
	}

    void OnShowRewardsPanelClose()
    {
		if(mJumpPage)
		{
			JumpToPage();
		}
    }
	
	void JumpToPage()
	{
		// Unity's Destroy is deferred to the end of the frame, so the branches below still run.
		Destroy(gameObject);
		if(LocalRewards.checkInRedeemable)
		{
			CheckInPanel2.Show(false, true);
		}
		else if(LocalAccount.Data.mLevel >= Defines.ShowNewEventLv)
		{
			NewEventPanel.Show();
		}
		else
		{
			TransitionOut();
		}
	}

    public bool IsEffectsVisable()
    {
        return ShowRewards.instance == null;
    }
	
	public void OnButtonNoHintClicked()
	{
		pNoHintButton.GetComponent<SevenDayNoHintBtn>().Refresh();
	}
	
	public void OnButtonRedeemClicked()
	{
		if(!LocalRewards.loginRedeemable)
		{
			return;
		}
		ServerUtils.LoginRewardRedeem();
	}

    public void OnButtonCloseClicked()
    {
		if(mJumpPage)
		{
			JumpToPage();
		}
		else
		{
       		Remove();
		}
    }
}
