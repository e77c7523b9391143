/*
 * Lets the player claim three hall bonuses (new, level and daily) from a panel in its own
 * additively loaded scene. Show loads the scene, and Start runs the transition and Refresh.
 * Refresh reads LocalQQHall.QQHallRewardInfo and RewardTable to fill the reward icons and to set
 * hasLevelReward, hasDailyReward, the labels and the colors. Each fetch click checks its condition
 * before sending a redeem request, and the redeem event calls Refresh and shows the rewards
 * granted.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QQHallBonusPanel : UISystem
{
    [SerializeField]
    UIButton2 btnFetchNew;
    [SerializeField]
    UIButton2 btnFetchLevel;
    [SerializeField]
    UIButton2 btnFetchDaily;

    [SerializeField]
    UISprite btnNewSprite;
    [SerializeField]
    UISprite btnLevelSprite;
    [SerializeField]
    UISprite btnDailySprite;

    [SerializeField]
    UILabel btnNewLabel;
    [SerializeField]
    UILabel btnLevelLabel;
    [SerializeField]
    UILabel btnDailyLabel;

    [SerializeField]
    UILabel mLevelTips;

    /// <summary>
    /// Both flags are set by Refresh and read by the fetch handlers; the new bonus reads
    /// mRedeemedNew directly instead.
    /// </summary>
    bool hasLevelReward = false;
    bool hasDailyReward = false;

    /// <summary>
    /// Each array is filled index by index from its reward entry, so the entry must hold at least
    /// as many rewards as there are slots.
    /// </summary>
    [SerializeField]
    RewardItem[] mQQHallNewRewards = new RewardItem[2];
    [SerializeField]
    RewardItem[] mQQHallDailyRewards = new RewardItem[2];
    [SerializeField]
    RewardItem[] mQQHallLevelRewards = new RewardItem[2];

    void Awake()
    {
        Events.Subscribe(EventEnum.QQHallRewardRedeemNew, OnRewardRedeemNew);
        Events.Subscribe(EventEnum.QQHallRewardRedeemDaily, OnRewardRedeemDaily);
        Events.Subscribe<short>(EventEnum.QQHallRewardRedeemLv, OnRewardRedeemNewLv);
    }

    void Start()
    {
        TransitionIn();
        Refresh();
    }

    void OnDestroy()
    {
        // [NOTE] 动态载入/卸载 - 大厅界面
        SceneManager.UnloadSceneAsync("QQHallBonus");
    }

    public static void Show()
    {
        SceneManager.LoadScene("QQHallBonus", LoadSceneMode.Additive);
    }

    public void OnButtonBack()
    {
        Remove();
    }

    void OnRewardRedeemNew()
    {
        Refresh();

        var reward = RewardTable.QQHallRewardNew;

        ShowRewards.Show(reward.mRewards);
    }

    void OnRewardRedeemDaily()
    {
        Refresh();

        var reward = RewardTable.QQHallRewardDaily;

        ShowRewards.Show(reward.mRewards);
    }

    void OnRewardRedeemNewLv(short lv)
    {
        Refresh();

        // 计算本次赠送奖励等级
        short nextLv = RewardTable.GetNextQQHallRewardLevel(lv);

        var reward = RewardTable.GetQQHallLevelReward(nextLv);

        ShowRewards.Show(reward.mRewards);
    }

    /// <summary>
    /// Rebuilds all three bonuses from current data; it runs on Start and after each redeem event.
    /// </summary>
    void Refresh()
    {
        var rewardNew = RewardTable.QQHallRewardNew;
        for (int i = 0; i < mQQHallNewRewards.Length; i++)
        {
            mQQHallNewRewards[i].SetMailReward(rewardNew.mRewards[i]);
        }

        var rewardDaily = RewardTable.QQHallRewardDaily;
        for (int i = 0; i < mQQHallDailyRewards.Length; i++)
        {
            mQQHallDailyRewards[i].SetMailReward(rewardDaily.mRewards[i]);
        }

        DataStructure.QQHallReward qqhallInfo = LocalQQHall.Instance.QQHallRewardInfo;
        short nextLv = RewardTable.GetNextQQHallRewardLevel(qqhallInfo.mRedeemedLastLevel);
        var rewardLv = RewardTable.GetQQHallLevelReward(nextLv);

        for (int i = 0; i < mQQHallLevelRewards.Length; i++)
        {
            mQQHallLevelRewards[i].SetMailReward(rewardLv.mRewards[i]);
        }

        // When nextLv equals a nonzero last redeemed level, no later level reward exists, so the
        // all-redeemed tip shows.
        if (nextLv != qqhallInfo.mRedeemedLastLevel || qqhallInfo.mRedeemedLastLevel == 0)
            mLevelTips.text = string.Format(Localization2.Get("qqhall_redeem_lv"), nextLv);
        else
            mLevelTips.text = Localization2.Get("qqhall_redeem_lv_all");

        // Example: with level 10 last redeemed and next level 20, an account at level 25 gives
        // true and one at level 15 gives false.
        hasLevelReward = LocalAccount.Data.mLevel >= nextLv && nextLv > qqhallInfo.mRedeemedLastLevel;
        // The daily claim is open unless the last daily redeem time is today.
        hasDailyReward = !IsToday(qqhallInfo.mRedeemedLastDaily);

        // The label reads redeemed whenever the claim isn't open, which also covers a level not
        // yet reached.
        btnLevelLabel.text = Localization2.Get(!hasLevelReward ? "qqhall_redeemed" : "qqhall_redeem");
        btnNewLabel.text = Localization2.Get(qqhallInfo.mRedeemedNew ? "qqhall_redeemed" : "qqhall_redeem");
        btnDailyLabel.text = Localization2.Get(!hasDailyReward ? "qqhall_redeemed" : "qqhall_redeem");

        btnLevelLabel.color = !hasLevelReward ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnNewLabel.color = qqhallInfo.mRedeemedNew ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);
        btnDailyLabel.color = !hasDailyReward ? NGUIMath.HexToColor(0x4C4C4C80u) : NGUIMath.HexToColor(0x2D071FFFu);

        btnLevelSprite.color = !hasLevelReward ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;
        btnNewSprite.color = qqhallInfo.mRedeemedNew ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;
        btnDailySprite.color = !hasDailyReward ? NGUIMath.HexToColor(0x4C4C4C80u) : Color.white;
    }

    bool IsToday(long time)
    {
        return 0 == GameUtility.IsToday(time);
    }

    public void OnFetchNewClick()
    {
        // Only the stored flag is checked here; the server's redeem event drives the redraw.
        if (LocalQQHall.Instance.QQHallRewardInfo.mRedeemedNew)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemQQHallNew();
    }

    public void OnFetchLevelClick()
    {
        if (!hasLevelReward)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemQQHallLv();
    }

    public void OnFetchDailyClick()
    {
        if (!hasDailyReward)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_err"));
            return;
        }

        ServerUtils.RedeemQQHallDaily();
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        UIHider.HideImmediately(UIHider.Layer.SecondaryContent1);
        UIHider.Show(UIHider.Layer.SecondaryContent1);
    }

    protected override void TransitionOut()
    {
        // The object is deactivated now and destroyed after 0.2 seconds, after which OnDestroy
        // unloads the scene.
        gameObject.SetActive(false);

        UIHider.Hide(UIHider.Layer.SecondaryContent1);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        Destroy(gameObject, 0.2f);
    }
}
