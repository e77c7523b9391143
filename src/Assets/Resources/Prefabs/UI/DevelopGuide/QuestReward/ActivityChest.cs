/*
 * Drives the activity progress bar and its row of chests. The bar's full width corresponds to the
 * threshold at index 4. Start sets up the bar and the chests. ActivityUpdate refreshes the chests
 * and animates the bar toward the new value, and a redeem event is forwarded to every chest, each
 * of which filters by its index. NumChestCanBeRedeemed is static, so the panel can count claimable
 * chests for its badge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ActivityChest : MonoBehaviour 
{
    public UIGrid pChestGrid;
    public UISprite pActivityProgressBarBg;
    public UISprite pActivityProgressBarValue;
    public UILabel pActivity;

    private static ActivityChest mInstance;
    public static ActivityChest instance
    {
        get { return mInstance; }
    }
    private float mMaxPercent;
    
    void OnDestroy()
    {
        mInstance = null;
    }
    void Start () 
    {
        Events.Subscribe(EventEnum.ActivityUpdate, new Events.HandlerImpl0.Method(ActivityUpdate));
        Events.Subscribe<short>(EventEnum.QuestActivityRedeem, new Events.HandlerImpl1<short>.Method(OnQuestActivityRedeem));
        mInstance = this;
        short activity = LocalAccount.Data.mActivity;
        // The threshold at index 4 is treated as a full bar. For example, with activity 60, a
        // maximum of 100 and a background width of 400, the bar is 240 wide.
        short maxActivity = Defines.AcitivityRewardRequired[4];
        pActivityProgressBarValue.width = (int)(pActivityProgressBarBg.width * activity / (float)maxActivity);
        pActivity.text = string.Format(Localization2.GetBold("developguide_activity"), LocalAccount.Data.mActivity);
       
        List<Transform> list = pChestGrid.GetChildList();
        // Grid child i is given chest index i, so the grid needs at least NumActivityReward
        // children in chest order.
        for (int i = 0; i < Defines.NumActivityReward; ++ i)
        {
            list[i].GetComponent<ActivityChestItem>().Setup((short)i);
        }

    }

    void OnQuestActivityRedeem(short index)
    {
        List<Transform> list = pChestGrid.GetChildList();
        for (int i = 0; i < Defines.NumActivityReward; ++i)
        {
            list[i].GetComponent<ActivityChestItem>().Refresh(index);
        }
    }

    void ActivityUpdate()
    {
        List<Transform> list = pChestGrid.GetChildList();
        for (int i = 0; i < Defines.NumActivityReward; ++i)
        {
            list[i].GetComponent<ActivityChestItem>().ActivityUpdate();
        }
        pActivity.text = string.Format(Localization2.GetBold("developguide_activity"), LocalAccount.Data.mActivity);
        // Sets the target fraction. The animation starts from the bar's current width.
        mMaxPercent = LocalAccount.Data.mActivity / (float)Defines.AcitivityRewardRequired[4];
        StartCoroutine(DoActivityProgressBarAnimation());
    }
    IEnumerator DoActivityProgressBarAnimation()
    {
        float curPercent = pActivityProgressBarValue.width / (float)pActivityProgressBarBg.width;
        // Each frame closes 1% of the remaining gap, so 0.5 toward 0.6 becomes 0.501. It stops
        // once within 0.001 of the target, or at a full bar, and it never shrinks the bar because
        // it only runs while the target is above the current value.
        while (curPercent != 1f && (mMaxPercent - curPercent) > 0.001f)
        {
            curPercent = Mathf.Lerp(curPercent, mMaxPercent, 0.01f);
            pActivityProgressBarValue.width = (int)(pActivityProgressBarBg.width * curPercent);
            yield return 0;
        }
    }

    /// <summary>
    /// A chest counts when it is not yet received and activity has reached its threshold. For
    /// example, with activity 50, thresholds 20 and 40, and the first chest received, the result is
    /// 1.
    /// </summary>
    public static int NumChestCanBeRedeemed()
    {
        int num = 0;
        short curActivity = LocalAccount.Data.mActivity;
        for(short i=0;i<Defines.NumActivityReward;++i)
        {
            bool isReceived = LocalAccount.Data.mActivityRrewardReceived[i];
            short needActivity = Defines.AcitivityRewardRequired[i];
            if (!isReceived && curActivity >= needActivity)
            {
                ++num;
            }
        }
        return num;
    }
}
