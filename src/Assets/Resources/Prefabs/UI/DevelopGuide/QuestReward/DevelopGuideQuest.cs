/*
 * Lists the quest-reward quests in one vertical column, in three groups: active quests that can be
 * redeemed, active quests still in progress, and finished quests. Setup rebuilds the items in that
 * order and stacks them downward from the grid's start position by cellHeight. Refresh re-sorts
 * the same items into that order and slides them to their new slots. A daily reset runs both, a
 * quest update runs only Refresh, and a level change opens the level-up reward panel. Setup must
 * run before Refresh, because Refresh reads the saved start position and mItems.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 开发指南界面-任务
/// </summary>
public class DevelopGuideQuest: MonoBehaviour 
{
    #region Unity Inspector
    public GameObject itemTemplate;
    public UIScrollView scrollview;
    public UIGrid grid;
    /// <summary>
    /// Captured in Setup. Items are placed by hand from these values, not by grid.Reposition.
    /// </summary>
    private float gridStartX;
    private float gridStartY;
    private float gridHeight;
    #endregion
    #region Variable
    /// <summary>
    /// The next free slot in the column. Each pass resets it to 0 before placing items.
    /// </summary>
    private int mItemIndex = 0;
    private List<DevelopQuestItem> mItems = new List<DevelopQuestItem>();
    #endregion

    #region Class MonoBehaviour
    void Start()
    {
        Events.Subscribe(EventEnum.QuestResetDaily, new Events.HandlerImpl0.Method(OnQuestReset));
        Events.Subscribe(EventEnum.QuestUpdate, new Events.HandlerImpl0.Method(OnQuestUpdate));
        Events.Subscribe<short, short>(EventEnum.ExperienceUpdate, new Events.HandlerImpl2<short, short>.Method(OnExperenceUpdate));
        Setup();
        Refresh();
    }
    #endregion

    #region Private Method
    void Setup()
    {
        gridStartX = grid.transform.localPosition.x;
        gridStartY = grid.transform.localPosition.y;
        gridHeight = grid.cellHeight;

        foreach (DevelopQuestItem cell in mItems)
        {
            // DestroyImmediate removes the old items at once, before new ones are added under the
            // grid.
            DestroyImmediate(cell.gameObject);
        }
        mItems.Clear();
        mItemIndex = 0;

        // The order of these calls sets the display order: redeemable first, then in progress,
        // then finished.
        DisplayDailyQuestItem(QuestTable.Quest.Status.Active, true);
        DisplayDailyQuestItem(QuestTable.Quest.Status.Active);
        DisplayDailyQuestItem(QuestTable.Quest.Status.Finished);

        scrollview.ResetPosition();
    }

    //条件： 状态 ：暂时没完成，可以领取
    void DisplayDailyQuestItem(short status, bool reedemable = false)
    {
        List<DataStructure.QuestProgress> quests= LocalQuests.list;
        foreach (DataStructure.QuestProgress quest in quests)
        {
            if(quest.mData.mType != QuestTable.Quest.Kind.QuestReward)
            {
                continue;
            }

            // For Active, the flag splits quests by progress. A quest with meta 3 and requirement
            // 5 appears only in the second pass. Other statuses ignore the flag.
            if(status == QuestTable.Quest.Status.Active)
            {
                if(reedemable && (quest.mMeta < quest.mData.mRequirement))
                {
                    continue;
                }
                else if (!reedemable && (quest.mMeta >= quest.mData.mRequirement))
                {
                    continue;
                }
            }
            if (quest.mStatus == status)
            {      
                GameObject obj = Instantiate(itemTemplate) as GameObject;
                obj.transform.SetParent(grid.transform, false);
                // Slot n sits at startY - n * cellHeight. With a height of 120, the third item
                // goes to startY - 240.
                obj.transform.localPosition = new Vector3(gridStartX, gridStartY - gridHeight * mItemIndex, 0);
                DevelopQuestItem item = obj.GetComponent<DevelopQuestItem>();
                item.Setup(quest);
                mItems.Add(item);
                mItemIndex ++;
            }
        }
    }

    /// <summary>
    /// Only the items built by Setup are repositioned here. Quests that gain an item appear only
    /// after Setup.
    /// </summary>
    void Refresh()
    {
        mItemIndex = 0;
        RefreshItemPosition(QuestTable.Quest.Status.Active, true);
        RefreshItemPosition(QuestTable.Quest.Status.Active);
        RefreshItemPosition(QuestTable.Quest.Status.Finished);
        // Bounds are rechecked 0.3 seconds later, after the items have started moving to their
        // slots.
        gameObject.DelayedExecute(0.3f, ScrollviewFit);
    }

    void RefreshItemPosition(short status, bool reedemable = false)
    {
        foreach (DevelopQuestItem item in mItems)
        {
            DataStructure.QuestProgress quest = item.getQuestProgress();
            if (status == QuestTable.Quest.Status.Active)
            {
                if (reedemable && (quest.mMeta < quest.mData.mRequirement))
                {
                    continue;
                }
                else if (!reedemable && (quest.mMeta >= quest.mData.mRequirement))
                {
                    continue;
                }
            }
            if (quest.mStatus == status)
            {
                item.Refresh();
                Vector3 destPos = new Vector3(gridStartX, gridStartY - gridHeight * mItemIndex, 0);
                // The item slides to its slot instead of jumping, so a redeemed quest visibly
                // moves down into the finished group.
                OscillatePosition.Begin(item.gameObject, destPos, Vector3.zero); 
                mItemIndex ++;
            }
        }
    }

    void ScrollviewFit()
    {
        scrollview.InvalidateBounds();
        scrollview.RestrictWithinBounds(false, false, true);
    }
    #endregion
    #region Private Function

    void OnQuestReset()
    {
        // A reset can change which quests exist, so the list is rebuilt before it is re-sorted.
        Setup();
        Refresh();
    }

    void OnQuestUpdate()
    {
        Refresh();
    }

    void OnExperenceUpdate(short oldLevel, short curLevel)
    {
        // The panel opens only when the level actually changed, not on every experience gain.
        if (oldLevel != curLevel)
            LevelUpRewardPanel.Show();
    }
    void OnQuestRedeem(DataStructure.QuestProgress quest)
    {
        Refresh();
    }
    #endregion
}
