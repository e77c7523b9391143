/*
 * Represents one chest on the activity track, identified by the index given in Setup. A chest is
 * claimable when it is not received and activity has reached its threshold. A claimable chest
 * animates and shows a hint, a received chest shows a tick, and the link to the next chest is blue
 * once the threshold is reached. Clicking a claimable chest sends the redeem request, and pressing
 * any other chest shows its description.
 */
using UnityEngine;

public class ActivityChestItem : MonoBehaviour 
{
    public GameObject pChest;
    public UISprite pHint;
    public UISprite pTick;
    public UISprite pLinkGray;
    public UISprite pLinkBlue;
    public UILabel pActivityNum;
    [Header("chest describe")]
    public UIPanel pDiscribePanel;
    public UILabel pDiscribeTitle;
    public UILabel pDiscribeContent;

    private short mIndex;
    /// <summary>
    /// The colour tag wraps values in the description. The closing [-] ends it.
    /// </summary>
    const string mYellowColor = "[FFF41BFF]";

    /// <summary>
    /// Saved in Setup so Refresh can move the chest back after the animator has moved it.
    /// </summary>
    private Vector3 mChestPos = Vector3.zero;
	public void Setup(short index)
    {
        mIndex = index;

        bool isReceived = LocalAccount.Data.mActivityRrewardReceived[index];
        short needActivity = Defines.AcitivityRewardRequired[index];
        short curActivity = LocalAccount.Data.mActivity;

        mChestPos = pChest.transform.localPosition;
        // The animator runs only while the chest is claimable.
        pChest.GetComponent<Animator>().enabled = (!isReceived && !(curActivity < needActivity));

        pHint.gameObject.SetActive(!isReceived && !(curActivity < needActivity));
        pTick.gameObject.SetActive(isReceived);

        // Indices below 4 have a link. Index 4 is the last chest and shows no link.
        pLinkGray.gameObject.SetActive((index < 4) && (curActivity < needActivity));
        pLinkBlue.gameObject.SetActive((index < 4) && !(curActivity < needActivity));
        pActivityNum.text = needActivity.ToString();

        pDiscribeTitle.text = GameUtility.Bold(string.Format(Localization2.Get("developguide_activitydescribe"), mYellowColor + needActivity + "[-]"));

        string discribeContent = string.Empty;

        var info = RewardTable.ActivityReward(index);
        for(int i = 0 ; i < info.mRewardCount; ++ i)
        {
            // Each line shows the reward text, then "X" and its mLongParam in yellow, ending with
            // a newline.
            discribeContent += info.mRewards[i].ToString() + "[FFF41BFF]X" + info.mRewards[i].mLongParam.ToString() + "[-]\n";
        }
        pDiscribeContent.text = discribeContent;    
    }

    public void Refresh(short index)
    {
        // Every chest receives each redeemed index and acts only on its own.
        if (index != mIndex)
        {
            return;
        }
        short needActivity = Defines.AcitivityRewardRequired[mIndex];
        short curActivity = LocalAccount.Data.mActivity;
        pLinkGray.gameObject.SetActive((mIndex < 4) && (curActivity < needActivity));
        pLinkBlue.gameObject.SetActive((mIndex < 4) && !(curActivity < needActivity));

        // Stops the animator and resets position and scale, so the chest rests in its original
        // pose with a tick. The received flag is not re-read here.
        pChest.GetComponent<Animator>().enabled = false;
        pChest.transform.localPosition = mChestPos;
        pChest.transform.localScale = Vector3.one;
        pHint.gameObject.SetActive(false);
        pTick.gameObject.SetActive(true);
    }

    /// <summary>
    /// Recomputes the claimable state after activity changes. The tick is left untouched.
    /// </summary>
    public void ActivityUpdate()
    {
        bool isReceived = LocalAccount.Data.mActivityRrewardReceived[mIndex];
        short needActivity = Defines.AcitivityRewardRequired[mIndex];
        short curActivity = LocalAccount.Data.mActivity;

        pChest.GetComponent<Animator>().enabled = (!isReceived && !(curActivity < needActivity));
        pHint.gameObject.SetActive(!isReceived && !(curActivity < needActivity));
        pLinkGray.gameObject.SetActive((mIndex < 4) && (curActivity < needActivity));
        pLinkBlue.gameObject.SetActive((mIndex < 4) && !(curActivity < needActivity));

    }

    public  void OnButtonClicked()
    {
        bool isReceived = LocalAccount.Data.mActivityRrewardReceived[mIndex];
        short needActivity = Defines.AcitivityRewardRequired[mIndex];
        short curActivity = LocalAccount.Data.mActivity;
        // Nothing is sent for chests that are received or below their threshold. The look changes
        // only when Refresh later arrives with this index.
        if (isReceived || curActivity < needActivity)
        {
            return;
        }

        ServerUtils.QuestActivityRewardRedeem(mIndex);
    }

    /// <summary>
    /// NGUI calls OnPress on press and release, so the description shows while the chest is held.
    /// Claimable chests return early and never show it.
    /// </summary>
    void OnPress(bool value)
    {
        bool isReceived = LocalAccount.Data.mActivityRrewardReceived[mIndex];
        short needActivity = Defines.AcitivityRewardRequired[mIndex];
        short curActivity = LocalAccount.Data.mActivity;
        if (!isReceived && !(curActivity < needActivity))
        {
            return;
        }
        pDiscribePanel.gameObject.SetActive(value);
    }
}
