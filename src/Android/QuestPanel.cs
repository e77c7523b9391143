/*
 * Lists the pending (status 0) quests in a scroll view. Setup builds one QuestItem row per pending
 * quest. Refresh asks each row whether its quest has left status 0; finished rows slide out
 * sideways and fade, and the rows below them move up to close the gap. A daily reset rebuilds
 * everything, and closing the panel destroys it and unloads its scene after the drop-out
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuestPanel : UISystem
{
    /// <summary>
    /// Inserted into the reset reminder text.
    /// </summary>
    private const int ResetHour = 6;

    public UIWidget         mask;
    public UIWidget         window;
    public UILabel          resetReminder;

    public UIScrollView     scrollview;
    public GameObject       itemTemplate;

    /// <summary>
    /// Top row position and row spacing, as set on the component; rows sit at y = gridStartY -
    /// gridHeight × index.
    /// </summary>
    public float            gridStartY;
    public float            gridHeight;

    private List<QuestItem> mItems = new List<QuestItem>();

    void Start()
    {
        Setup();

        Refresh();

        TransitionIn();

        Events.Subscribe(EventEnum.QuestUpdate,     OnQuestUpdate);
        Events.Subscribe(EventEnum.QuestResetDaily, OnQuestReset);
        Events.Subscribe(EventEnum.QuestRedeem,     OnQuestRedeem);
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

    public void OnButtonBack()
    {
        Remove();
    }

    void Setup()
    {
        resetReminder.text = Localization2.GetBold("quest_reset_reminder").Replace("{0}", ResetHour.ToString());

        foreach (QuestItem item in mItems)
            DestroyImmediate(item.gameObject);
        mItems.Clear();

        int show = 0;
        foreach (DataStructure.QuestProgress log in LocalQuests.list)
        {
            // Only unredeemed quests get rows, so the row index counts shown rows, not list
            // positions.
            if (log.mStatus == 0)
            {
                GameObject obj = UnityEngine.Object.Instantiate<GameObject>(itemTemplate);

                obj.transform.SetParent(scrollview.transform, false);
                obj.transform.localPosition = new Vector3(0, gridStartY - gridHeight * show, 0);

                QuestItem item = obj.GetComponent<QuestItem>();
                item.Setup(log);

                mItems.Add(item);
                show++;
            }
        }

        scrollview.ResetPosition();
    }

    void Refresh()
    {
        List<QuestItem> toRemove = new List<QuestItem>();
        // Number of rows removed so far above the current row.
        int currentRemove = 0;

        foreach (QuestItem item in mItems)
        {
            if (item.Refresh())
            {
                toRemove.Add(item);
                currentRemove++;
            }
            else
            {
                // A surviving row moves up by one row height for each removed row above it. For
                // example, rows A, B, C where B finishes: C moves up by gridHeight and A stays.
                if (currentRemove > 0)
                {
                    Vector3 pos = item.transform.localPosition;
                    pos.y += gridHeight * currentRemove;
                    OscillatePosition.Begin(item.gameObject, pos, Vector3.zero);
                }
            }
        }

        // Removal happens in a second loop because changing mItems during the foreach above would
        // throw.
        foreach (QuestItem ri in toRemove)
        {
            mItems.Remove(ri);

            Vector3 pos = ri.transform.localPosition;
            // Slides the row 1200 units sideways and fades it out over 0.2 seconds, then destroys
            // it.
            pos.x += 1200;
            OscillatePosition.Begin(ri.gameObject, pos, Vector3.zero);
            TweenAlpha.Begin(ri.gameObject, 0.2f, 0.0f);
            ri.gameObject.DelayedDestroy(0.2f);
        }

        gameObject.DelayedExecute(0.3f, ScrollviewFit);
    }

    void ScrollviewFit()
    {
        scrollview.InvalidateBounds();
        scrollview.RestrictWithinBounds(false, false, true);
    }

    protected override void TransitionIn()
    {
        UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, mask.alpha);
        UIAnimation.DropIn(window.gameObject);
    }

    protected override void TransitionOut()
    {
        UIAnimation.FadeOutIfNecessary(mask.gameObject, false, 0.2f);
        UIAnimation.DropOut(window.gameObject);

        // Waits for the 0.2 second fade and drop before destroying the panel and unloading its
        // scene.
        gameObject.DelayedExecute(0.2f, DumpScene);
    }

    void DumpScene()
    {
        DestroyImmediate(gameObject);
        SceneManager.UnloadSceneAsync("Quest");
    }

    public static void Show()
    {
        SceneManager.LoadScene("Quest", LoadSceneMode.Additive);
    }
}
