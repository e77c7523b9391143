/*
 * Popup for one mastery level's reward. SetData shows the row's first reward, opens the popup, and
 * sets the button from the redeem bit and the vehicle's points. The three states are redeemed,
 * ready to redeem, and not reached. The button sends the reward request, and a reward event for
 * the same tank kind closes the popup.
 */
using System;
using Instance;
using UnityEngine;
using UnityEngine.SceneManagement;
using DataStructure;

public class MasterySegmentRewardUI : MonoBehaviour
{
    public RewardItem rewardItem;
    public UIButton rewardBtn;
    public UILabel rewardBtnLabel;

    private MasteryTable.Data selfTableData;

	void Start()
	{
		Events.Subscribe<short>(EventEnum.VehicleMasteryGetReward, OnMessageVehicleMasteryGetReward);
	}

    public void SetData(MasteryTable.Data tableData)
    {
        selfTableData = tableData;

        // Only the first entry of mRewards is displayed.
        rewardItem.SetMailReward(tableData.mRewards[0]);

        gameObject.SetActive(true);

        if (CheckMasteryRedeemd(tableData))
        {
            rewardBtn.isEnabled = false;
            rewardBtnLabel.text = Localization2.Get("rewards_redeemed");
        }else
        {
            if(MasteryPanel.mSelfVehicle.mMastery >= tableData.mRequireMent)
            {
                rewardBtn.isEnabled = true;
                rewardBtnLabel.text = Localization2.Get("rewards_redeem");
                
            }else
            {
                rewardBtn.isEnabled = false;
                rewardBtnLabel.text = Localization2.Get("quest_undo");
            }
        }
    }

    private bool CheckMasteryRedeemd(MasteryTable.Data masteryData)
    {
        // Bit (kind % 100) - 1 of the vehicle's redeem record; kind 105 tests bit 4.
        if((MasteryPanel.mSelfVehicle.mMasteryRedeemRecord & (1 << ((masteryData.mKind % 100) - 1))) == 0)
        {
            return false;
        }else
        {
            return true;
        }
    }

    public void OnSegmentRewardGet()
    {
        ServerUtils.GetTankMasteryReward(selfTableData);
    }

    public void OnButtonExit()
    {
        gameObject.SetActive(false);
    }

    public void OnMessageVehicleMasteryGetReward(short mVehicleKind)
    {
        // Reads the stored row, so SetData must have run before this event arrives.
        if (mVehicleKind == selfTableData.mTankKind)
        {
            gameObject.SetActive(false);
        }
    }
}
