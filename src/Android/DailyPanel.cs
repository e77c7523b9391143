/*
 * Shows the local quest list as panels on a wheel and keeps those panels current while the scene
 * is open. Setup creates or reuses one DailyItem per quest and picks which panel the wheel
 * focuses. Refresh only re-renders the items Setup has already made, so Setup has to run first, as
 * it does in Start and on a daily reset. Update and redeem events only refresh, and the scene that
 * Show loads additively is unloaded when the panel object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DailyPanel : UISystem
{
    public UIWidget mask;
    public UIWheel  wheel;

    /// <summary>
    /// Items in wheel order, where entry i shows the i-th quest of LocalQuests.list; the list is
    /// kept between Setup calls so that a reset reuses panels instead of adding new ones.
    /// </summary>
    private List<DailyItem> mItems = new List<DailyItem>();

    void Start()
    {
        Setup();

        Refresh();

        TransitionIn();

        Events.Subscribe(EventEnum.QuestUpdate,     OnQuestUpdate);
        Events.Subscribe(EventEnum.QuestResetDaily, OnQuestReset);
        Events.Subscribe(EventEnum.QuestRedeem,     OnQuestRedeem);
    }

    void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("Daily");
    }

    public void OnButtonBack()
    {
        Remove();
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


    void Setup()
    {
        int firstNotDone = -1;
        int alreadyDone  = -1;
        int index        = 0;

        foreach (DataStructure.QuestProgress log in LocalQuests.list)
        {
            // Reuses the existing item at this index, or adds a new panel to the wheel once the
            // list runs past the existing ones.
            DailyItem item = index < mItems.Count ? mItems[index] : wheel.AddPanel().GetComponent<DailyItem>();

            // A reused item has its reward grid emptied before Setup runs on it again.
            if (index < mItems.Count) item.rewardGrid.transform.DestroyChildren();
            item.Setup(log);

            int meta = log.mMeta;
            int req  = log.mData.mRequirement;

            // Focus prefers the first quest that is complete but not yet redeemed, then the first
            // unredeemed one, then panel 0. For example, status 1, then status 0 at 2/5, then
            // status 0 at 5/5 gives focus 2; an empty list gives focus 0.
            if (log.mStatus == 0 && firstNotDone < 0)   firstNotDone = index;
            if (log.mStatus == 0 && meta >= req && alreadyDone < 0)     alreadyDone = index;

            if (index >= mItems.Count) mItems.Add(item);
            index++;
        }

        if (alreadyDone >= 0)
        {
            wheel.SetFocus(alreadyDone);
        }
        else if (firstNotDone >= 0)
        {
            wheel.SetFocus(firstNotDone);
        }
        else
        {
            wheel.SetFocus(0);
        }
    }

    void Refresh()
    {
        foreach (DailyItem item in mItems)
        {
            item.Refresh();
        }
    }

    protected override void TransitionIn()
    {
        UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, mask.alpha);
    }

    protected override void TransitionOut()
    {
        UIAnimation.FadeOutIfNecessary(mask.gameObject, false, 0.2f);

        // Looping is switched off before the focus moves, and the object is destroyed after 0.2
        // seconds, the same length as the mask fade.
        wheel.looping = false;
        wheel.SetFocus(-3);

        gameObject.DelayedDestroy(0.2f);
    }

    public static void Show()
    {
        SceneManager.LoadScene("Daily", LoadSceneMode.Additive);
    }
}
