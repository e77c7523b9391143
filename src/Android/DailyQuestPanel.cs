/*
 * Lists only quests of kind QuestReward as rows in a scrollable grid, in three groups: complete
 * but unredeemed, then still in progress, then redeemed. Setup destroys all rows and creates new
 * ones in that order. Refresh keeps the same rows, re-sorts them into the groups, and slides each
 * row to its new slot, so a row that gets redeemed moves to the bottom. A shared row counter,
 * mItemIndex, is reset at the start of each pass. The static instance lives from Start until
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DailyQuestPanel : UISystem
{
    private static DailyQuestPanel mInstance;
    public static DailyQuestPanel instance
    {
        get { return mInstance; }
    }


    public GameObject itemTemplate;

    public UIScrollView scrollview;
    public UIGrid       grid;
    public UIButton2    backButton;

    /// <summary>
    /// Grid origin and row height, captured by Setup before any row is placed; Refresh reuses them.
    /// </summary>
    private float       gridStartX;
    private float       gridStartY;
    private float       gridHeight;

    /// <summary>
    /// Next free row slot, counted across all three group passes.
    /// </summary>
    private int         mItemIndex;

    private const float mDelayTime = 1.0f;

    private List<DailyQuestItem1> mItems = new List<DailyQuestItem1>();

    void Start()
    {
        mInstance = this;

        TransitionIn();

        Events.Subscribe(EventEnum.QuestResetDaily, OnQuestReset);
        Events.Subscribe(EventEnum.QuestUpdate,     OnQuestUpdate);
        Events.Subscribe(EventEnum.QuestRedeem,     OnQuestRedeem);
        Events.Subscribe(EventEnum.LevelUpChest,    OnOpenLevelUpChest);
    }
    void Update()
    {
    }

    public void Setup()
    {
        // Read from the grid before rows are added, so the first row lands at the grid's own
        // position.
        gridStartX = grid.transform.localPosition.x;
        gridStartY = grid.transform.localPosition.y;
        gridHeight = grid.cellHeight;

        // DestroyImmediate removes the old rows at once, before the new ones are laid out in the
        // same grid.
        foreach(DailyQuestItem1 item in mItems)
            DestroyImmediate(item.gameObject);
        mItems.Clear();

        mItemIndex = 0;
        // Group order decides the row order. For example, quest A at 5/5 unredeemed, B at 2/5, and
        // C redeemed land in rows 0, 1 and 2, at y = startY, startY - h and startY - 2h.
        DisplayDailyQuestItem(0,true);
        DisplayDailyQuestItem(0,false);
        DisplayDailyQuestItem(1,false);
        scrollview.ResetPosition();
    }

    void DisplayDailyQuestItem(short status, bool reedemable = false)
    {
        foreach (DataStructure.QuestProgress log in LocalQuests.list)
        {
            if (log.mData.mType !=QuestTable.Quest.Kind.QuestReward) continue;

            // The redeemable flag only splits status 0; for status 1 it is ignored, so every
            // redeemed quest matches.
            if (status == 0)
            {
                if (reedemable == true && log.mMeta < log.mData.mRequirement) continue;
                if (reedemable == false && log.mMeta >= log.mData.mRequirement) continue;
            }

            if (log.mStatus == status)
            {
                GameObject obj = UnityEngine.Object.Instantiate<GameObject>(itemTemplate);

                obj.transform.SetParent(grid.transform, false);
                obj.transform.localPosition = new Vector3(gridStartX, gridStartY - (gridHeight* mItemIndex), 0);

                DailyQuestItem1 item = obj.GetComponent<DailyQuestItem1>();
                item.Setup(log);

                mItems.Add(item);
                mItemIndex++;
            }
        }
    }

    public void Refresh()
    {
        mItemIndex = 0;
        // Same three-pass order as Setup, but over existing rows, so the new statuses and progress
        // decide where each row slides to.
        RefreshItemPosition(0,true);
        RefreshItemPosition(0,false);
        RefreshItemPosition(1,false);
        // Recomputes the scroll view bounds 0.3 seconds later and pulls the content back within
        // them.
        gameObject.DelayedExecute(0.3f, ScrollviewFit);
    }

    void RefreshItemPosition(short status, bool reedemable = false)
    {
        foreach (DailyQuestItem1 item in mItems)
        {
            DataStructure.QuestProgress log = item.GetQuestProgress();

            if (status == 0)
            {
                if (reedemable == true && log.mMeta < log.mData.mRequirement) continue;
                if (reedemable == false && log.mMeta >= log.mData.mRequirement) continue;
            }

            if (log.mStatus == status)
            {
                item.Refresh();

                Vector3 position = new Vector3(gridStartX, gridStartY - (gridHeight*mItemIndex), 0);
                OscillatePosition.Begin(item.gameObject, position, Vector3.zero);
                mItemIndex ++;
            }
        }
    }

    void ScrollviewFit()
    {
        scrollview.InvalidateBounds();
        scrollview.RestrictWithinBounds(false, false, true);
    }

    void OnQuestReset()
    {
        Setup();
        Refresh();
    }

    void OnQuestUpdate()
    {
        Refresh();
    }

    void OnQuestRedeem()
    {
        Refresh();
    }

    void OnOpenLevelUpChest()
    {
        // The back button stays disabled until the coroutine has shown the level-up panel one
        // second later.
        backButton.isEnabled = false;
        StartCoroutine(ShowLevelUpRewardPanel());
    }

    IEnumerator<WaitForSeconds> ShowLevelUpRewardPanel()
    {
        yield return new WaitForSeconds(1.0f);
        LevelUpRewardPanel.Show();
        backButton.isEnabled = true;
    }

    void OnDestroy()
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("DailyQuest");
    }

    public static void Show()
    {
        SceneManager.LoadScene("DailyQuest", LoadSceneMode.Additive);
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        // Hides the secondary content layer immediately, then shows it, so it transitions in from
        // hidden.
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
        UIHider.Show(UIHider.Layer.SecondaryContent, false);

        // Builds and positions the rows as part of the opening transition; Start reaches this
        // through TransitionIn.
        Setup();
        Refresh();
    }
    protected override void TransitionOut()
    {
        UIHider.Hide(UIHider.Layer.SecondaryContent, false);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();
        gameObject.DelayedDestroy(0.2f);
    }

    public void OnButtonBack()
    {
        Remove();
    }
}
