/*
 * Renders one quest row, with a coloured title, goal and progress text, reward icons, and one of
 * three state widgets. Setup stores the quest and builds the reward icons once. Refresh rewrites
 * the text from the stored quest and picks the widget, so it must only run after Setup. A redeemed
 * quest (status 1) is greyed out. Redeeming sends a request and disables the button, and the new
 * status shows up on a later Refresh.
 */
using UnityEngine;
using System;


public class DailyQuestItem1 : UnityEngine.MonoBehaviour {
    public GameObject rewardIconTemplate;
    public UILabel    title;
    public UILabel    goalAndProgressLabel;
    public UIGrid     rewardGrid;
    public UIButton2  buttonRedeem;
    public UILabel    undoLabel;
    public UILabel    getRewardedLabel;

    DataStructure.QuestProgress mLog;
    /// <summary>
    /// Set once the sprite has been dimmed, so repeated Refresh calls don't compound the fade;
    /// without it the alpha would go 1.0, 0.8, 0.64 and lower on each call.
    /// </summary>
    bool mDimmed;

    string[] mColorDefine = {/*#RRGGBBAA*/
                                "FFFFFFFF",/*white00 - before reedem quest title*/
                                "54A4B3FF",/*cyan01  - quest goal*/
                                "F1B20CFF",/*yellow01- quest progress*/
                                "9195983A"/*white02  - after reedem quest string*/
                            };


    public void Setup(DataStructure.QuestProgress log)
    {
        mLog = log;

        // The localized title takes the colour code as its format argument, which is how
        // TurnItemGray recolours it later.
        title.text            = string.Format(Localization2.Get("quest_" + log.mKind), mColorDefine[0]);
        // NGUI markup: the goal text, formatted with the requirement, goes in the goal colour, and
        // the progress text, formatted with current meta and requirement, goes in the progress
        // colour; each [-] closes the colour opened before it.
        goalAndProgressLabel.text = "[b][" + mColorDefine[1]  + "]" + string.Format(GameUtility.QuestGoalString( log.mData.mCondition, log.mData.mConditionData), log.mData.mRequirement) + 
                                    "[-][" + mColorDefine[2]  + "]" + string.Format(Localization2.Get("quest_progress"), log.mMeta, log.mData.mRequirement) + "[-]";

        // Adds one icon per reward under the grid; nothing here clears the grid first.
        foreach (DataStructure.Reward reward in log.mData.mRewards)
        {
            GameObject obj = UnityEngine.Object.Instantiate<GameObject>(rewardIconTemplate);
            obj.transform.SetParent(rewardGrid.transform, false);

            RewardItem ri = obj.GetComponent<RewardItem>();
            ri.SetMailReward(reward);
        }
    }

    public void Refresh()
    {
        goalAndProgressLabel.text = "[b][" + mColorDefine[1] + "]" + string.Format(GameUtility.QuestGoalString( mLog.mData.mCondition, mLog.mData.mConditionData), mLog.mData.mRequirement) +
                                    "[-][" + mColorDefine[2] + "]" + string.Format(Localization2.Get("quest_progress"), mLog.mMeta, mLog.mData.mRequirement) + "[-]";

        short status = mLog.mStatus;

        // Exactly one widget shows for status 0 or 1: the redeem button when progress meets the
        // requirement, the pending label when it doesn't, and the rewarded label once redeemed.
        // Any other status shows none of them.
        buttonRedeem.gameObject.SetActive(  status == 0 && mLog.mMeta >= mLog.mData.mRequirement);
        undoLabel.gameObject.SetActive(     status == 0 && mLog.mMeta  < mLog.mData.mRequirement);
        getRewardedLabel.gameObject.SetActive(status == 1);
        
        // The text reset above uses normal colours; for redeemed quests TurnItemGray then
        // overwrites it with the faded colour.
        if (status == 1){
            TurnItemGray();
        }
    }

    public DataStructure.QuestProgress GetQuestProgress()
    {
        return mLog;
    }

    void TurnItemGray()
    {
        UISprite sprite = this.gameObject.GetComponent<UISprite>();
        Color dimSprite;
        dimSprite = new Color (sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a * 0.8f);
        if (!mDimmed)
        {
            sprite.color = dimSprite;
            mDimmed = true;
        }
        // Every text segment switches to the fourth colour, which has a low alpha.
        title.text = string.Format(Localization2.Get("quest_" + mLog.mKind), mColorDefine[3]);
        goalAndProgressLabel.text = "[b][" + mColorDefine[3]  + "]" + string.Format(GameUtility.QuestGoalString( mLog.mData.mCondition, mLog.mData.mConditionData), mLog.mData.mRequirement) + 
                                    "[-][" + mColorDefine[3]  + "]" + string.Format(Localization2.Get("quest_progress"), mLog.mMeta, mLog.mData.mRequirement) + "[-]";
    }

    public void OnButtonRedeem()
    {
        if (mLog != null)
        {
            ServerUtils.QuestRewardRedeem(mLog.mKind);
            // Disabled locally to block repeat taps while the request is pending.
            buttonRedeem.isEnabled = false;
        }
    }
}
