/*
 * Lets the player claim five kinds of blue VIP bonus from a panel that lives in its own additively
 * loaded scene. Show loads the scene, Awake subscribes to the redeem events, and Start plays the
 * transition and calls Refresh. Refresh reads LocalQQHall and RewardTable to decide for each kind
 * whether a claim is open (hasReward) and to fill icons, labels and colors. Each OnFetch click
 * checks membership and hasReward before it sends a redeem request, and the matching event handler
 * refreshes and shows the rewards granted. TransitionOut deactivates and destroys the object, and
 * OnDestroy unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BlueVipBonusPanel : UISystem
{
    [SerializeField]
    private UILabel mLvTips;

    /// <summary>
    /// Indexes the per-kind arrays, and Count, the number of kinds, sizes them.
    /// </summary>
    public enum BlueVipBonus
    {
        New,
        Level,
        Daily,
        DailySuper,
        DailyYear,
        Count
    }

    [SerializeField]
    UIButton2[] btnRedeem = new UIButton2[(int)BlueVipBonus.Count];
    [SerializeField]
    UISprite[] btnRedeemSprite = new UISprite[(int)BlueVipBonus.Count];
    [SerializeField]
    UILabel[] btnRedeemLabel = new UILabel[(int)BlueVipBonus.Count];
    /// <summary>
    /// Two reward slots per kind: kind k uses slots 2k and 2k+1, so Daily (2) fills slots 4 and 5.
    /// </summary>
    [SerializeField]
    RewardItem[] mVipRewards = new RewardItem[(int)BlueVipBonus.Count * 2];

    /// <summary>
    /// For each kind, whether a claim is open now; Refresh writes it and the click handlers read
    /// it.
    /// </summary>
    bool[] hasReward = new bool[(int)BlueVipBonus.Count];

    void Awake()
    {
        Events.Subscribe(EventEnum.BlueVipRedeemNew, OnBlueVipRedeemNew);
        Events.Subscribe<short>(EventEnum.BlueVipRedeemLv, OnBlueVipRedeemLv);
        Events.Subscribe(EventEnum.BlueVipRedeemDaily, OnBlueVipRedeemDaily);
        Events.Subscribe(EventEnum.BlueVipRedeemDailySuper, OnBlueVipRedeemDailySuper);
        Events.Subscribe(EventEnum.BlueVipRedeemDailyYear, OnBlueVipRedeemDailyYear);
    }

    void Start()
    {
        TransitionIn();
        Refresh();
    }

    /// <summary>
    /// Because destroying this object unloads the scene, closing through TransitionOut's delayed
    /// Destroy also removes the scene.
    /// </summary>
    void OnDestroy()
    {   
        // [NOTE] 动态载入/卸载 - 蓝钻界面
        SceneManager.UnloadSceneAsync("BlueVIPBonus");
    }

    public static void Show()
    {
        // The additive load keeps the current scene; Start on the loaded panel then runs the
        // transition and Refresh.
        SceneManager.LoadScene("BlueVIPBonus", LoadSceneMode.Additive);
    }

    public void OnButtonBack()
    {
        Remove();
    }

    /// <summary>
    /// Each redeem handler first redraws the buttons from the updated data, then shows that kind's
    /// rewards from RewardTable.
    /// </summary>
    void OnBlueVipRedeemNew()
    {
        Refresh();

        var reward = RewardTable.BlueVipRewardNew;
        ShowRewards.Show(reward.mRewards);
    }

    void OnBlueVipRedeemLv(short lv)
    {
        Refresh();

        // The rewards shown are those of the level that GetNextBlueVipRewardLevel returns after
        // lv.
        short nextLv = RewardTable.GetNextBlueVipRewardLevel(lv);
        var reward = RewardTable.GetBlueVipLevelReward(nextLv);
        ShowRewards.Show(reward.mRewards);
    }

    void OnBlueVipRedeemDaily()
    {
        Refresh();

        var reward = RewardTable.BlueVipRewardDaily;
        ShowRewards.Show(reward.mRewards);
    }

    void OnBlueVipRedeemDailySuper()
    {
        Refresh();

        var reward = RewardTable.BlueVipRewardDailySuper;
        ShowRewards.Show(reward.mRewards);
    }

    void OnBlueVipRedeemDailyYear()
    {
        Refresh();

        var reward = RewardTable.BlueVipRewardDailyYear;
        ShowRewards.Show(reward.mRewards);
    }

    /// <summary>
    /// Rebuilds every kind from current data in five blocks of the same shape: set hasReward, fill
    /// up to two reward icons, then set the label text and either the dimmed or the normal colors.
    /// It runs on Start and after each redeem event.
    /// </summary>
    void Refresh()
    {
        DataStructure.BlueVipInfo blueVipInfo = LocalQQHall.Instance.BlueVIPInfo;
        DataStructure.BlueVipReward rewardInfo = LocalQQHall.Instance.BlueVipRewardInfo;

        // The next reward level after the last one redeemed, shared by the Level block and the
        // level tip.
        short nextLv = RewardTable.GetNextBlueVipRewardLevel(rewardInfo.mRedeemedLastLevel);

        int arrInd = (int)BlueVipBonus.New;

        // new 
        hasReward[arrInd] = blueVipInfo.IsVipValid() && !rewardInfo.mRedeemedNew;
        var rewardNew = RewardTable.BlueVipRewardNew;
        // The loop assumes mRewardCount is at most 2, because a larger count would write into the
        // next kind's slots.
        for (int i = 0; i < rewardNew.mRewardCount; i++)
        {
            mVipRewards[arrInd * 2 + i].SetMailReward(rewardNew.mRewards[i]);
        }
        btnRedeemLabel[arrInd].text = Localization2.Get(rewardInfo.mRedeemedNew ? "qqhall_redeemed" : "qqhall_redeem");
        // A closed claim gets the first color on both label and sprite; an open claim gets the
        // second label color and a white sprite.
        btnRedeemLabel[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnRedeemSprite[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;

        // level
        arrInd = (int)BlueVipBonus.Level;
        // Example: with level 10 last redeemed and next level 20, an account at level 25 opens the
        // claim and one at level 15 does not.
        hasReward[arrInd] = blueVipInfo.isBlueVip &&
            LocalAccount.Data.mLevel >= nextLv && nextLv > rewardInfo.mRedeemedLastLevel;
        var rewardLv = RewardTable.GetBlueVipLevelReward(nextLv);
        for (int i = 0; i < rewardLv.mRewardCount; i++)
        {
            mVipRewards[arrInd * 2 + i].SetMailReward(rewardLv.mRewards[i]);
        }
        // The text here depends only on whether nextLv is beyond the last redeemed level, while
        // the color follows hasReward.
        btnRedeemLabel[arrInd].text = Localization2.Get(rewardInfo.mRedeemedLastLevel < nextLv ? "qqhall_redeem" : "qqhall_redeemed");
        btnRedeemLabel[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnRedeemSprite[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;

        // daily
        arrInd = (int)BlueVipBonus.Daily;
        // The daily claim reopens once the stored last-redeem time is no longer today.
        hasReward[arrInd] = blueVipInfo.IsVipValid() && !IsToday(rewardInfo.mRedeemedLastDaily);
        var rewardDaily = RewardTable.BlueVipRewardDaily;
        for (int i = 0; i < rewardDaily.mRewardCount; i++)
        {
            mVipRewards[arrInd * 2 + i].SetMailReward(rewardDaily.mRewards[i]);
        }
        btnRedeemLabel[arrInd].text = Localization2.Get(IsToday(rewardInfo.mRedeemedLastDaily) ? "qqhall_redeemed" : "qqhall_redeem");
        btnRedeemLabel[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnRedeemSprite[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;

        // daily super
        arrInd = (int)BlueVipBonus.DailySuper;
        // Only super members qualify, once per day, judged by the same today check as the daily
        // kind.
        hasReward[arrInd] = blueVipInfo.isBlueSuperVip && !IsToday(rewardInfo.mRedeemedLastDailySuper);
        var rewardDailySuper = RewardTable.BlueVipRewardDailySuper;
        for (int i = 0; i < rewardDailySuper.mRewardCount; i++)
        {
            mVipRewards[arrInd * 2 + i].SetMailReward(rewardDailySuper.mRewards[i]);
        }
        btnRedeemLabel[arrInd].text = Localization2.Get(!IsToday(rewardInfo.mRedeemedLastDailySuper) ? "qqhall_redeem" : "qqhall_redeemed");
        btnRedeemLabel[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnRedeemSprite[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;

        // daily year
        arrInd = (int)BlueVipBonus.DailyYear;
        // Only year members qualify, once per day.
        hasReward[arrInd] = blueVipInfo.isBlueYearVip && !IsToday(rewardInfo.mRedeemedLastDailyYear);
        var rewardDailyYear = RewardTable.BlueVipRewardDailyYear;
        for (int i = 0; i < rewardDailyYear.mRewardCount; i++)
        {
            mVipRewards[arrInd * 2 + i].SetMailReward(rewardDailyYear.mRewards[i]);
        }
        btnRedeemLabel[arrInd].text = Localization2.Get(!IsToday(rewardInfo.mRedeemedLastDailyYear) ? "qqhall_redeem" : "qqhall_redeemed");
        btnRedeemLabel[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnRedeemSprite[arrInd].color = !hasReward[arrInd] ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;

        // When nextLv equals a nonzero last redeemed level, no later level reward exists and the
        // all-redeemed tip shows; otherwise the tip names nextLv.
        if (nextLv != rewardInfo.mRedeemedLastLevel || rewardInfo.mRedeemedLastLevel == 0)
            mLvTips.text = string.Format(Localization2.Get("qqhall_redeem_lv"), nextLv);
        else
            mLvTips.text = Localization2.Get("qqhall_redeem_lv_all");
    }

    /// <summary>
    /// GameUtility.IsToday returns an int, and this wrapper reads 0 as today.
    /// </summary>
    bool IsToday(long time)
    {
        return 0 == GameUtility.IsToday(time);
    }

    /// <summary>
    /// Checks run in order and each failure shows a popup and stops; the server request goes out
    /// only when all pass, and the redeem event later redraws the panel.
    /// </summary>
    public void OnFetchNewClick()
    {
        // 非蓝钻用户
        if (!LocalQQHall.Instance.BlueVIPInfo.IsVipValid())
        {
            Popup.Show(Localization2.Get("qqhall_not_bluevip"));
            return;
        }
        // 不满足领取条件
        if (!hasReward[(int)BlueVipBonus.New])
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemBluevipNew();
    }

    public void OnFetchLvClick()
    {
        // 非蓝钻用户
        if (!LocalQQHall.Instance.BlueVIPInfo.IsVipValid())
        {
            Popup.Show(Localization2.Get("qqhall_not_bluevip"));
            return;
        }
        // 不满足领取条件
        if (!hasReward[(int)BlueVipBonus.Level])
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemBluevipLv();
    }

    public void OnFetchDailyClick()
    {
        // 非蓝钻用户
        if (!LocalQQHall.Instance.BlueVIPInfo.IsVipValid())
        {
            Popup.Show(Localization2.Get("qqhall_not_bluevip"));
            return;
        }
        // 不满足领取条件
        if (!hasReward[(int)BlueVipBonus.Daily])
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemBluevipDaily();
    }

    /// <summary>
    /// Adds a super-membership check between the membership check and the availability check.
    /// </summary>
    public void OnFetchDailySuperClick()
    {
        // 非蓝钻用户
        if (!LocalQQHall.Instance.BlueVIPInfo.IsVipValid())
        {
            Popup.Show(Localization2.Get("qqhall_not_bluevip"));
            return;
        }
        // 非豪华版蓝钻
        if (!LocalQQHall.Instance.BlueVIPInfo.isBlueSuperVip)
        {
            Popup.Show(Localization2.Get("qqhall_not_supervip"));
            return;
        }
        // 不满足领取条件
        if (!hasReward[(int)BlueVipBonus.DailySuper])
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemBluevipDailySuper();
    }

    /// <summary>
    /// Same order as the super handler, with the year-membership flag in the middle.
    /// </summary>
    public void OnFetchDailyYearClick()
    {
        // 非蓝钻用户
        if (!LocalQQHall.Instance.BlueVIPInfo.IsVipValid())
        {
            Popup.Show(Localization2.Get("qqhall_not_bluevip"));
            return;
        }
        // 非年费蓝钻
        if (!LocalQQHall.Instance.BlueVIPInfo.isBlueYearVip)
        {
            Popup.Show(Localization2.Get("qqhall_not_yearvip"));
            return;
        }
        // 不满足领取条件
        if (!hasReward[(int)BlueVipBonus.DailyYear])
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemBluevipDailyYear();
    }

    public void OnPurchaseClick()
    {
        Environment.Instance.OpenWindowInWebBox(string.Format(Defines.BLUE_VIP_PURCHASE, 1));
    }

    public void OnBtnOfficialWeb()
    {
        Environment.Instance.OpenWindow(Defines.BLUE_VIP_OFFICIAL_WEBSITE);
    }

    /// <summary>
    /// TransitionOut undoes each step made here: the bottom bar, the bokeh and the
    /// SecondaryContent1 layer.
    /// </summary>
    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        UIHider.HideImmediately(UIHider.Layer.SecondaryContent1);
        UIHider.Show(UIHider.Layer.SecondaryContent1);
    }

    /// <summary>
    /// The object is deactivated at once and destroyed after 0.2 seconds, which runs OnDestroy and
    /// so unloads the scene.
    /// </summary>
    protected override void TransitionOut()
    {
        gameObject.SetActive(false);

        UIHider.Hide(UIHider.Layer.SecondaryContent1);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        Destroy(gameObject, 0.2f);
    }
}
