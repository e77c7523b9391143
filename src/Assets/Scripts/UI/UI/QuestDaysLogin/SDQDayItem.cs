/*
 * One day tab of the seven-day quest list. Setup stores the day number and label. Refresh switches
 * between the normal and today look, shows the anchor for days up to today, and places a badge
 * there with the count of redeemable quests for that day. ResetSelectState highlights the tab for
 * the selected day or forces it selected.
 */
using UnityEngine;

public class SDQDayItem : MonoBehaviour 
{
    public GameObject pInteractableTemplate;
    public Transform pAnchor;
	[Header("select")]
    public UISprite pUnselectBg;
    public UISprite pSelectBg;
	[Header("day")]
    public UIWidget pDay;
    public UILabel pDayNum;
	[Header("today")]
    public UIWidget pToday;
	short mDay;
	GameObject mAnchorEffect;

    public short GetDay()
    {
		return mDay;
	}

	public void Setup(short day, short today, bool defalutSelected)
	{
		mDay = day;
		pDayNum.text = GameUtility.BoldItalic(mDay.ToString());
		Refresh(today);
		ResetSelectState(today, defalutSelected);
	}
	
	public void Refresh(short today)
	{	
		pDay.gameObject.SetActive(mDay != today);
		pToday.gameObject.SetActive(mDay == today);
		// Future days hide the anchor, and the badge, parented to it, goes with it.
		pAnchor.gameObject.SetActive(mDay <= today);
		
		int hasRedeemable = HasRedeemable();
		mAnchorEffect = RefreshInteractableNotification(mAnchorEffect, pAnchor, hasRedeemable > 0, hasRedeemable.ToString());
	}

    public void ResetSelectState(short currentDay, bool defalutSelected = false)
    {
        if(defalutSelected)
        {
            pUnselectBg.gameObject.SetActive(false);
            pSelectBg.gameObject.SetActive(true);
        }
		else
		{
            pUnselectBg.gameObject.SetActive(mDay != currentDay);
            pSelectBg.gameObject.SetActive(mDay == currentDay);
		}
    }

    int HasRedeemable()
    {
		int ret = 0;
		foreach(DataStructure.QuestProgress progress in LocalQuests.list)
		{
			if(progress.mData.mType != QuestType.SevenDaysQuest)
			{
				continue;
			}
			// A quest's day comes from its start offset: mStartTime 0 gives day 1, and one full
			// Timer.SEC_OF_DAY gives day 2.
			short day = (short)((progress.mData.mStartTime / Timer.SEC_OF_DAY) + 1);
			if(day != mDay)
			{
				continue;
			}
            // The quest whose goal is finishing the seven-day set is not counted in a day's badge.
            if(progress.mData.mCondition == QuestGoal.SevenDayQuestFinished)
            {
                continue;
            }
			// Counted only when unredeemed and progress meets the requirement.
			if(progress.mStatus == QuestStatus.NotRedeemed && progress.mMeta >= progress.mData.mRequirement)
			{
				++ret;
			}
		}
        return ret;
    }

    GameObject RefreshInteractableNotification(GameObject effect, Transform anchor, bool active, string text = "")
    {
        // Creates the badge lazily, only the first time it must be active, parented to the anchor
        // at its origin.
        if(effect == null)
        {
            if(active)
            {
                effect = Instantiate(pInteractableTemplate);
                effect.transform.SetParent(anchor, false);
                effect.transform.localPosition = Vector3.zero;

                if(text != string.Empty)
                {
                    UILabel label = effect.GetComponentInChildren<UILabel>();
                    if(label)
                    {
                        label.text = text;
                    }
                }
            }
        }
        if(effect != null)
        {
            if(active != effect.activeSelf)
            {
                effect.SetActive(active);
            }

            // An empty text leaves the label as it was.
            if(text != string.Empty)
            {
                UILabel label = effect.GetComponentInChildren<UILabel>();
                if(label)
                {
                    label.text = text;
                }
            }
        }
        return effect;
    }
}
