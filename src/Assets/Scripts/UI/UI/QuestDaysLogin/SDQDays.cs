/*
 * Day tab strip for the seven-day quests. Setup subscribes to quest update and redeem events,
 * numbers the grid children from 1 upward and selects today. Every quest event or change of
 * SDQAllDayQuests.Today() refreshes all tabs. A tab click changes the selection and forwards the
 * day to the manager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SDQDays : MonoBehaviour 
{
	public UIGrid pGrid;
	
	SDQAllDayQuests mManmager;
	short mToday;
	short mSelectDay;

    /// <summary>
    /// Polls Today() each frame so the tabs update when the day rolls over.
    /// </summary>
    void Update()
    {
        if(SDQAllDayQuests.Today() != mToday)
        {
            mToday = SDQAllDayQuests.Today();
            Refresh();
        }
    }

    public void Setup(SDQAllDayQuests mgr)
    {
        Events.Subscribe(EventEnum.QuestUpdate, OnQuestUpdate);
        Events.Subscribe(EventEnum.QuestRedeem, OnQuestRedeem);
		
		mManmager = mgr;
		mSelectDay = mToday = SDQAllDayQuests.Today();

        List<Transform> items = pGrid.GetChildList();
        {
            short day = 1;
            foreach(Transform item in items)
            {
				// After day 7, the seventh tab stays highlighted as the default.
				item.GetComponent<SDQDayItem>().Setup(day, mToday, day == 7 && mToday > 7);
                ++day;
            }
        }
    }

    void Refresh()
	{
        List<Transform> items = pGrid.GetChildList();
        foreach(Transform item in items)
        {
            item.GetComponent<SDQDayItem>().Refresh(mToday);
        }
    }

    void OnQuestUpdate()
    {
        Refresh();
    }

    void OnQuestRedeem()
    {
        Refresh();
    }

	public void OnButtonDaysClicked()
	{
		// Falls back to the current selection, so a click matching no tab changes nothing.
		short day = mSelectDay;
		List<Transform> items = pGrid.GetChildList();
        foreach(Transform item in items)
        {
			if(item.GetComponent<UIButton2>() == UIButton2.current)
			{
				day = item.GetComponent<SDQDayItem>().GetDay();
			}
        }
		if(day != mSelectDay)
		{
			mSelectDay = day;
	        foreach(Transform item in items)
	        {
	            item.GetComponent<SDQDayItem>().ResetSelectState(day);
	        }
			mManmager.OnButtonDaysClicked(day);
		}
	}
}
