/*
 * Renders one row of a company event log. Given a CompanyEvent, it shows the event time and a
 * localized sentence built by GetEventStr. Given an Int64 timestamp, it instead shows a date
 * header with an icon. Rows are cloned by GetNew from a static template, so SetTemplate must be
 * called first.
 */
using System;
using UnityEngine;

public class CompanyEventItem : ScrollItem
{
	public static readonly Vector2 Size = new Vector2(1344, 50);
	[SerializeField]
	UISprite mIcon;
	[SerializeField]
	UILabel mDate;
	[SerializeField]
	UILabel mTime;
	[SerializeField]
	UILabel mEvent;

	private static GameObject mTemplate;

	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	public static CompanyEventItem GetNew()
	{
		GameObject Go = GameObject.Instantiate(mTemplate) as GameObject;
		return Go.GetComponent<CompanyEventItem>();
	}

	public override void SetData(object data)
	{
		// mData is stored before the type checks, so data of any other type is kept but leaves the
		// widgets unchanged.
		mData = data;
		if( data is DataStructure.CompanyEvent)
		{
			DataStructure.CompanyEvent evnt = mData as DataStructure.CompanyEvent;
			mTime.gameObject.SetActive(true);
			mEvent.gameObject.SetActive(true);
			mIcon.gameObject.SetActive(false);
			mDate.gameObject.SetActive(false);
			// The event's mTime is converted by GameUtility.GetDateTime and shown as a 24-hour
			// clock time.
			mTime.text = GameUtility.GetDateTime(evnt.mTime).ToString("HH:mm:ss");
			mEvent.text = GetEventStr(evnt);
		}
		else if (data is Int64)
		{
			Int64 time = (Int64)data;
			mTime.gameObject.SetActive(false);
			mEvent.gameObject.SetActive(false);
			mIcon.gameObject.SetActive(true);
			mDate.gameObject.SetActive(true);
			mDate.text = GameUtility.GetDateTime(time).ToString("yyyy-MM-dd");
		}
	}

	private string GetEventStr(DataStructure.CompanyEvent evnt)
	{
		if (evnt == null)
		{
			return string.Empty;
		}

		// Each mType selects the key company_event_N; an unknown type yields an empty string.
		if (evnt.mType == 0)
		{//member join
			return string.Format(Localization2.Get("company_event_0"), evnt.mMemberName);
		}
		else if (evnt.mType == 1)
		{//member leave
			return string.Format(Localization2.Get("company_event_1"), evnt.mMemberName);
		}
		else if (evnt.mType == 2)
		{//member kick
			return string.Format(Localization2.Get("company_event_2"), evnt.mMemberName);
		}
		else if (evnt.mType == 3)
		{//member change position. param0:position
			// The position number selects its name key, e.g. mParam0 1 looks up
			// company_position_1.
			return string.Format(Localization2.Get("company_event_3"), evnt.mMemberName, Localization2.Get("company_position_" + evnt.mParam0));
		}
		else if (evnt.mType == 4)
		{//member ladder, param0:point, param1:isPoints, param2:isTitleable
			// A nonzero mParam1 tells GetWithPoints to read mParam0 as points.
			bool point = evnt.mParam1 != 0;
			bool isTitleable = evnt.mParam2 != 0;
			LadderTable.Data tableData = LadderTable.GetWithPoints(evnt.mParam0, point);
			string _tag = string.Empty;
			// When the event is titleable and the ladder level is 20, the label for level 21 is
			// shown instead.
			if (isTitleable && tableData.mLevel == 20)
			{
                LadderTable.Data wantData = LadderTable.Get(21);
                _tag = Localization2.GetBold("ladder_"+wantData.mLevel);
			}
			else
			{
                _tag = Localization2.GetBold("ladder_" + tableData.mLevel);
			}
			
			return string.Format(Localization2.Get("company_event_4"), evnt.mMemberName, _tag);
		}
		else if (evnt.mType == 5)
		{
			//donation. param0:RewardType.RewardID, param1:int, param2:long
			DataStructure.Reward reward = new DataStructure.Reward();
			// The three params rebuild a Reward so that its ToString supplies the donated item
			// text.
			reward.mType = (RewardType)evnt.mParam0;
			reward.mShortParam = evnt.mParam1;
			reward.mLongParam = evnt.mParam2;
			return string.Format(Localization2.Get("company_event_5"), evnt.mMemberName, reward.ToString());
		}
		else if (evnt.mType == 6)
		{
			//org donation. param0:RewardType.RewardID, param1:int, param2:long
			DataStructure.Reward reward = new DataStructure.Reward();
			reward.mType = (RewardType)evnt.mParam0;
			reward.mShortParam = evnt.mParam1;
			reward.mLongParam = evnt.mParam2;
			return string.Format(Localization2.Get("company_event_6"), evnt.mMemberName, reward.ToString());
		}
		else if (evnt.mType == 7)
		{//become level x
			// mParam0 is shown plus one, e.g. 2 displays as level 3.
			return string.Format(Localization2.Get("company_event_7"), evnt.mMemberName, evnt.mParam0 + 1);
		}
		return string.Empty;
	}
}
