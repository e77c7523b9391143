/*
 * Shows one mastery quest row. SetData stores the quest and picks which of the go-to button,
 * reward button or finished text is visible, based on status and progress. It then fills the
 * progress, reward and name labels. The reward button sends a redeem request for the stored quest,
 * and the go-to button loads the mode selection scene additively.
 */
using Instance;
using UnityEngine;
using UnityEngine.SceneManagement;
using DataStructure;

public class MasteryItem : MonoBehaviour
{
    public UIDragScrollView dragScrollview;

    public UILabel MasteryName;
    public UILabel MasteryPercentLabel;
    public UILabel MasteryRewardCnt;
    public UILabel MasteryText;
    public GameObject GoToBtn;
    public UIButton2 RewardBtn;
    public GameObject AllFinishedText;

    /// <summary>
    /// Set by SetData and read by OnMasteryReceiveClick, so SetData must run before the reward
    /// button is pressed.
    /// </summary>
    private DataStructure.QuestProgress selfQuest;

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnMasteryReceiveClick()
    {
        ServerUtils.QuestRewardRedeem(selfQuest.mKind);
        // Disabled at once so further taps send no more requests; a later SetData turns it back on
        // while the quest still qualifies.
        RewardBtn.isEnabled = false;
    }

    public void OnMasteryGotoClick()
    {
        SceneManager.LoadScene("ModeSelection", LoadSceneMode.Additive);
    }

    public void SetData(QuestProgress quest)
    {
        selfQuest = quest;

        // Status 0 with meta at or above the requirement shows the reward button, and below it
        // shows the go-to button. Status 1 shows only the finished text. Any other status leaves
        // the three objects as the previous SetData left them.
        if(quest.mStatus == 0)
        {
            if(quest.mMeta >= quest.mData.mRequirement)
            {
                GoToBtn.SetActive(false);
                RewardBtn.gameObject.SetActive(true);
                RewardBtn.isEnabled = true;
                AllFinishedText.SetActive(false);
            }else
            {
                GoToBtn.SetActive(true);
                RewardBtn.gameObject.SetActive(false);
                AllFinishedText.SetActive(false);
            }
        }else if(quest.mStatus == 1)
        {
            GoToBtn.SetActive(false);
            RewardBtn.gameObject.SetActive(false);
            AllFinishedText.SetActive(true);
        }

        MasteryPercentLabel.text = quest.mMeta + "/" + quest.mData.mRequirement;
        MasteryRewardCnt.text = "+" + quest.mData.mRewards[0].mLongParam;
        MasteryName.text = string.Format(Localization2.Get("quest_" + quest.mKind), "FFFFFFFF");
    }
}
