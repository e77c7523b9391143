/*
 * Shows a vehicle's mastery screen. Show stores the vehicle in the static mSelfVehicle, which the
 * segment card and reward popup also read, then runs UpdateUI and SetQuests; each quest redeem
 * event runs both again. UpdateUI fills the tank header, builds a base segment card plus one per
 * owned mastery row, and sets the progress bar. SetQuests lists the vehicle's mastery quests
 * sorted by state. Both reuse pooled children by index, hide leftovers, and set flags so Update
 * resets the scroll views on a later frame.
 */
using System;
using System.Collections.Generic;
using Instance;
using UnityEngine;
using UnityEngine.SceneManagement;
using DataStructure;

public class MasteryPanel : MonoBehaviour
{
    /// <summary>
    /// Static so MasterySegmentItem and MasterySegmentRewardUI can read the current vehicle's
    /// points and redeem record; Show must set it first.
    /// </summary>
    public static Vehicle mSelfVehicle;

    public List<MasteryItem> MasteryList = new List<MasteryItem>();

    public MasteryItem Masteryprefab;
    public UIScrollView AttributeScollView;
    public UIGrid AttributeGrid;

    public UIGrid SegmentGrid;
    public UIScrollView SegmentScrollView;

    public UILabel TankName;
    public UISprite TankClass;

    // 玩家在该型号车的熟练度
    public UILabel TankMasteryLabel;
    // 玩家车辆点数
    public UILabel TankMasteryPoint;

    public UITexture TankTexture;

    public MasterySegmentItem MasterySegmentPrefab;
    public List<MasterySegmentItem> MasterySegmentList = new List<MasterySegmentItem>();

    public MasterySegmentRewardUI masterySegmentRewardUI;

    public UIProgressBar progressBar;

    bool bAttributeNeedRePosition = false;
    bool bSegmentNeedRePosition = false;

    /// <summary>
    /// Card index of the last reached mastery row (0 when none is reached), and the fraction of the
    /// way to the first unreached row, or -1 when every row is reached.
    /// </summary>
    float finishedIndex = 0;
    float unfinishedPercent = -1;
    short lastRequirement = 0;

    int nCurrentIndex = 0;
    int nCurrentSegmentIndex = 0;

    void Start()
    {
    }

    void Update()
    {
        if(bAttributeNeedRePosition)
        {
            AttributeScollView.ResetPosition();
            bAttributeNeedRePosition = false;
        }

        if(bSegmentNeedRePosition)
        {
            SegmentScrollView.ResetPosition();

            // Trace: finishedIndex 0 gives -52, which is not below -542, so the grid goes to -542.
            // finishedIndex 3 gives -787, which is below -542, so the grid goes to -787.
            if (-52 - finishedIndex * 245 < -542)
            {
                SegmentGrid.transform.localPosition = new Vector3(-52 - finishedIndex * 245, 0, 0);
            }
            else
            {
                SegmentGrid.transform.localPosition = new Vector3(-542 - finishedIndex * 245, 0, 0);
            }

            bSegmentNeedRePosition = false;
        }
    }

    private void UpdateUI()
    {
        TankTable.Data tankTableData = TankTable.Get(mSelfVehicle.mKind);
        TankName.text = Localization2.GetBold(tankTableData.mNameKey) + "/" + Localization2.GetBold("vehicle_class_" + (int)tankTableData.mClass);
        TankClass.spriteName = ("tank_class_" + (int)tankTableData.mClass);

        TankMasteryPoint.text = mSelfVehicle.mMastery.ToString();

        // The row matching the current points; its kind modulo 100 picks the level label below,
        // and null falls back to level 0.
        MasteryTable.Data masteryTableData = MasteryTable.GetByVehicleidAndPoint(mSelfVehicle.mKind, mSelfVehicle.mMastery);

        List<MasteryTable.Data> list = MasteryTable.GetOwnedMasteryList(mSelfVehicle.mKind);

        nCurrentSegmentIndex = 0;

        // The null call builds the base card at index 0, so mastery rows start at index 1.
        CreateSegmentItem(null, tankTableData);

        finishedIndex = 0;
        unfinishedPercent = -1;

        lastRequirement = 0;

        foreach (MasteryTable.Data data in list)
        {
            // Each reached row moves finishedIndex to its own card index and records its
            // requirement; only the first unreached row sets unfinishedPercent. Example:
            // requirements 100 and 300 with 200 points. The first row sets finishedIndex 1 and
            // lastRequirement 100, and the second gives (200-100)/(300-100) = 0.5.
            if (mSelfVehicle.mMastery >= data.mRequireMent)
            {
                finishedIndex = nCurrentSegmentIndex;
                lastRequirement = data.mRequireMent;
            }
            else
            {
                if (unfinishedPercent == -1)
                {
                    unfinishedPercent = (float)(mSelfVehicle.mMastery - lastRequirement) / (float)(data.mRequireMent - lastRequirement);
                }
                
            }

            
            CreateSegmentItem(data, tankTableData);
        }

        for (int i = nCurrentSegmentIndex; i < MasterySegmentList.Count; i++)
        {
            MasterySegmentList[i].gameObject.SetActive(false);
        }

        SegmentGrid.transform.localPosition = new Vector3(-542, 0, 0);

        // Max turns the -1 marker into 0. With the example above, (1 + 0.5) / 14 ≈ 0.107.
        progressBar.value = (finishedIndex + Mathf.Max(unfinishedPercent, 0)) / 14;

        bSegmentNeedRePosition = true;

        // Uses the equipped exterior's icon when the inventory holds it, and otherwise the tank's
        // own icon.
        Exterior tankExterior = LocalInventory.Get<Exterior>(mSelfVehicle.mExterior);

        if (tankExterior != null)
        {
            ExteriorTable.Data tankTableData2 = ExteriorTable.Get(tankExterior.mKind);

            ABM.Bind("ui/icon/tank", tankTableData2.mNameKey, TankTexture);

        }else
        {
            ABM.Bind("ui/icon/tank", tankTableData.mNameKey, TankTexture);
        }

        // Builds 'mastery_<class>_<level>'; a Heavy tank at row kind 203 gives 'mastery_2_3'.
        string keyLabel = "mastery_";

        switch(tankTableData.mClass)
        {
            case VehicleClass.Light:
                keyLabel += "0_";
                break;
            case VehicleClass.Medium:
                keyLabel += "1_";
                break;
            case VehicleClass.Heavy:
                keyLabel += "2_";
                break;
            case VehicleClass.TankDestroyer:
                keyLabel += "3_";
                break;
        }

        if (masteryTableData != null)
        {
            keyLabel += (masteryTableData.mKind % 100).ToString();
        }
        else
        {
            keyLabel += "0";
        }

        TankMasteryLabel.text = Localization2.GetBold(keyLabel);
    }

    public void SetQuests()
    {
        List<QuestProgress> progress = LocalQuests.GetQuestListByType(QuestType.Vehicle_MasteryRequirementQuest, mSelfVehicle.mKind);

        nCurrentIndex = 0;

        // Unfinished quests come before finished ones; within each group, quests whose progress
        // meets the requirement come first.
        progress.Sort(SortRewardFunction);

        foreach (QuestProgress quest in progress)
        {
            CreateQuest(quest);
        }

        // Leftover rows from an earlier, longer list are hidden and stay in MasteryList for reuse.
        for (int i = nCurrentIndex; i < MasteryList.Count; i++)
        {
            MasteryList[i].gameObject.SetActive(false);
        }

        AttributeGrid.repositionNow = true;
        bAttributeNeedRePosition = true;
    }

    

    /// <summary>
    /// Fills the pool slot at the cursor and then advances the cursor. A new card is created under
    /// the grid at x = index × 245 only when the pool is too short. Null data gives the base card.
    /// </summary>
    private void CreateSegmentItem(MasteryTable.Data data, TankTable.Data tankData)
    {

        if (MasterySegmentList.Count <= nCurrentSegmentIndex)
        {
            MasterySegmentItem masterySegment = UnityEngine.Object.Instantiate<MasterySegmentItem>(MasterySegmentPrefab);
            masterySegment.transform.parent = SegmentGrid.transform;
            masterySegment.transform.localScale = Vector3.one;
            masterySegment.transform.localPosition = new Vector3(nCurrentSegmentIndex * 245, 0, 0);

            MasterySegmentList.Add(masterySegment);

            masterySegment.SetData(this, data, tankData);
        }

        else
        {
            MasterySegmentList[nCurrentSegmentIndex].SetData(this, data, tankData);
            MasterySegmentList[nCurrentSegmentIndex].gameObject.SetActive(true);
        }
        nCurrentSegmentIndex++;
    }

    /// <summary>
    /// Comparison for List.Sort: status 1 sorts after any other status, then progress at or above
    /// the requirement sorts first. All other pairs compare equal, and List.Sort is not stable, so
    /// their order may change.
    /// </summary>
    private int SortRewardFunction(DataStructure.QuestProgress left, DataStructure.QuestProgress right)
    {
        bool bleftNotToRedeem = (left.mMeta >= left.mData.mRequirement);
        bool brightNotToRedeem = (right.mMeta >= right.mData.mRequirement);

        bool bleftFinished = (left.mStatus == 1);
        bool brightFinished = (right.mStatus == 1);

        if (!bleftFinished && brightFinished)
        {
            return -1;
        }

        if (bleftFinished && !brightFinished)
        {
            return 1;
        }

        if (bleftNotToRedeem && !brightNotToRedeem)
        {
            return -1;
        }

        if (!bleftNotToRedeem && brightNotToRedeem)
        {
            return 1;
        }

        return 0;
    }

    private bool CheckMasteryRedeemd(MasteryTable.Data masteryTable)
    {
        // Tests bit (kind % 100) - 1 of the redeem record; kind 203 tests bit 2, mask 4.
        if ((mSelfVehicle.mMasteryRedeemRecord & (1 << ((masteryTable.mKind % 100) - 1))) == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Uses the same pooling as CreateSegmentItem: it instantiates under the attribute grid only
    /// when the pool is too short, and otherwise reactivates and refills the existing row.
    /// </summary>
    private void CreateQuest(DataStructure.QuestProgress quest)
    {
        if (MasteryList.Count <= nCurrentIndex)
        {
            MasteryItem masteryItem = UnityEngine.Object.Instantiate<MasteryItem>(Masteryprefab);
            masteryItem.transform.parent = AttributeGrid.transform;
            masteryItem.transform.localScale = Vector3.one;

            masteryItem.SetData(quest);

            MasteryList.Add(masteryItem);

        }
        else
        {
            MasteryList[nCurrentIndex].gameObject.SetActive(true);
            MasteryList[nCurrentIndex].SetData(quest);
        }
        nCurrentIndex++;
    }

    public void Show(Vehicle vehicle)
    {
        mSelfVehicle = vehicle;

        Events.Subscribe(EventEnum.QuestRedeem, OnVehicleMasteryUpdate);

        UpdateUI();
        SetQuests();

        gameObject.SetActive(true);
    }

    void OnVehicleMasteryUpdate()
    {
        UpdateUI();
        SetQuests();
    }

	public void OnButtonBack()
	{
		gameObject.SetActive(false);
	}

}
