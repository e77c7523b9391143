/*
 * Renders one card on the mastery track. MasteryPanel passes itself, a mastery row (null for the
 * base card) and the tank row. The card shows the requirement, level label and icon, an optional
 * skill text or icon, and white colors when the points reach the requirement, tinted ones
 * otherwise. The notice marker shows when the level is reached but its redeem bit is clear.
 * Clicking an unredeemed card opens the panel's reward popup, and a reward event for this tank
 * hides the clicked card's marker.
 */
using System;
using Instance;
using UnityEngine;
using UnityEngine.SceneManagement;
using DataStructure;

public class MasterySegmentItem : MonoBehaviour
{
    public UISprite SkillRoot;
    public UILabel SkillLabel;
    public UILabel MasterySegmentLabel;
    public UISprite MasterySetmentIcon;
    public UILabel MasterySegmentPointLabel;
    public GameObject NoticeObj;
    public UISprite skillIcon;

    public UILabel unLockLabel;

    private MasteryPanel parentPanel;
    private MasteryTable.Data selfMasteryTableData;
    private TankTable.Data selfTankData;

    /// <summary>
    /// Set only by a click and cleared by each SetData, so the reward event clears the marker only
    /// on the card the player opened.
    /// </summary>
    private bool bGetting = false;

	void Start()
	{
        Events.Subscribe<short>(EventEnum.VehicleMasteryGetReward, OnVehicleMasteryGetReward);
	}

	void Update()
    {
    }

    void OnVehicleMasteryGetReward(short mTankKind)
    {
        // The event can arrive before any SetData has stored a tank row.
        if(selfTankData == null)
        {
            return;
        }

        if(selfTankData.mKind == mTankKind && bGetting)
        {
            NoticeObj.SetActive(false);
        }

    }

    public void SetData(MasteryPanel parent, MasteryTable.Data data, TankTable.Data tankData)
    {
        parentPanel = parent;
        selfTankData = tankData;

        bGetting = false;

        // Base card: level 0, point 0, no skill part, full colors and no marker. It still reads
        // tankData.mClass, and selfMasteryTableData keeps whatever an earlier fill stored.
        if (data == null || tankData == null)
        {
            SkillRoot.gameObject.SetActive(false);
            MasterySegmentPointLabel.text = "0";
            switch(tankData.mClass)
            {
                case VehicleClass.Light:
                    MasterySegmentLabel.text = Localization2.Get("mastery_0_0");
                    break;
                case VehicleClass.Medium:
                    MasterySegmentLabel.text = Localization2.Get("mastery_1_0");
                    break;
                case VehicleClass.Heavy:
                    MasterySegmentLabel.text = Localization2.Get("mastery_2_0");
                    break;
                case VehicleClass.TankDestroyer:
                    MasterySegmentLabel.text = Localization2.Get("mastery_3_0");
                    break;
            }

            MasterySetmentIcon.color = Color.white;

            SkillRoot.color = Color.white;
            SkillLabel.color = new Color(0.515f, 0.765f, 1.0f, 1.0f);
            unLockLabel.color = new Color(0.515f, 0.765f, 1.0f, 1.0f);
            skillIcon.color = Color.white;

            NoticeObj.SetActive(false);

            MasterySetmentIcon.spriteName = ("masteryIcon1");
            MasterySetmentIcon.MakePixelPerfect();
        }
        else
        {
            selfMasteryTableData = data;

            // Skill kind 0 hides the skill part entirely.
            SkillRoot.gameObject.SetActive(data.mSkillKind != 0);

            if(data.mSkillKind != 0)
            {
                // mSkillVisiable 0 shows the skill's description text; any other value clears the
                // text and shows the skill's icon.
                if (data.mSkillVisiable == 0)
                {
                    SkillTable.Data skillData = SkillTable.Get(data.mSkillKind);

                    SkillLabel.text = Localization2.Get(skillData.mDescId);
                    skillIcon.gameObject.SetActive(false);

                }
                else
                {
                    SkillTable.Data skillData = SkillTable.Get(data.mSkillKind);

                    SkillLabel.text = string.Empty;

                    skillIcon.gameObject.SetActive(true);
                    skillIcon.spriteName = skillData.mImageId;
                }
            }
            

            MasterySegmentPointLabel.text = data.mRequireMent.ToString();

            string keyDescription = "mastery_";
            switch (tankData.mClass)
            {
                case VehicleClass.Light:
                    keyDescription += "0_";
                    break;
                case VehicleClass.Medium:
                    keyDescription += "1_";
                    break;
                case VehicleClass.Heavy:
                    keyDescription += "2_";
                    break;
                case VehicleClass.TankDestroyer:
                    keyDescription += "3_";
                    break;
            }

            // The level is kind modulo 100, so kind 203 gives key suffix 3 and sprite
            // 'masteryIcon4'; the base card uses 'masteryIcon1'.
            keyDescription += (data.mKind % 100);

            MasterySegmentLabel.text = Localization2.Get(keyDescription);

            MasterySetmentIcon.spriteName = ("masteryIcon" + (data.mKind % 100 + 1));
            MasterySetmentIcon.MakePixelPerfect();

            // Not reached gives a cyan icon and skill backdrop, black text and no marker.
            if (CheckMasteryCouldRedeem())
            {
                MasterySetmentIcon.color = Color.white;

                SkillLabel.color = new Color(0.515f, 0.765f, 1.0f, 1.0f);
                unLockLabel.color = new Color(0.515f, 0.765f, 1.0f, 1.0f);

                SkillRoot.color = Color.white;
                skillIcon.color = Color.white;

                if (CheckMasteryRedeem())
                {
                    NoticeObj.SetActive(false);
                }
                else
                {
                    NoticeObj.SetActive(true);
                }
            }
            else
            {
                MasterySetmentIcon.color = new Color(0.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                SkillRoot.color = new Color(0.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                SkillLabel.color = new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f);
                unLockLabel.color = new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f);

                skillIcon.color = new Color(0.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                NoticeObj.SetActive(false);
            }
        }

    }

    private bool CheckMasteryCouldRedeem()
    {
        if(MasteryPanel.mSelfVehicle.mMastery >= selfMasteryTableData.mRequireMent)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The same bit test as the panel and popup; a set bit is what the popup shows as redeemed.
    /// </summary>
    private bool CheckMasteryRedeem()
    {
        if ((MasteryPanel.mSelfVehicle.mMasteryRedeemRecord & (1 << ((selfMasteryTableData.mKind % 100) - 1))) == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    /// <summary>
    /// The popup opens for any data card whose bit is clear, even one not yet reached; the popup
    /// decides whether its button is enabled.
    /// </summary>
    public void OnMasterySegmentClick()
    {
        bGetting = true;

        if (selfMasteryTableData != null && !CheckMasteryRedeem())
        {
            parentPanel.masterySegmentRewardUI.SetData(selfMasteryTableData);
        }
    }
}
