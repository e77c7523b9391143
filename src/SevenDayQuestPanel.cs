/*
 * Drives the seven-day quest panel, which is loaded additively as the "SevenDayQuest" scene.
 * SevenDayQuestPanel.Start sets up SDQAllDayQuests, which sets up pDays and pQuests, then the
 * final-reward block and the help popup, and it then updates a countdown every frame. SDQQuests
 * lists the daily quests for the chosen day as SDQQuestItem rows, grouped as redeemable, then in
 * progress, then redeemed, and it reorders them when quest events arrive. Day numbers are whole
 * days counted from the account's creation time, starting at 1. Static counters let other UI show
 * waiting rewards without opening the panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using DataStructure;

public class SDQQuestItem : MonoBehaviour
{
	public GameObject rewardIconTemplate;
	public UILabel title;
	public UILabel goal;
	public UIGrid rewardGrid;
	public UIButton2 redeemBtn;
	public UIButton2 gotoBtn;
	public UIButton2 undoBtn;
	public UISprite finished;
	private QuestProgress mLog;
	/// <summary>
	/// For these conditions a row in progress offers the goto button; for any other condition it
	/// shows the undo button instead.
	/// </summary>
	private QuestGoal[] mQuestGoals1 = new QuestGoal[] {QuestGoal.Battle, QuestGoal.Competitive, QuestGoal.MVP,
		QuestGoal.GoldMedal, QuestGoal.WinStreak, QuestGoal.Kills, QuestGoal.TripleKill};
	/// <summary>
	/// Colour codes placed inside bracket tags in the label text: entry 0 is passed into the title
	/// format, entry 1 colours the goal and entry 2 colours the progress.
	/// </summary>
	private string[] mColorDefine = new string[] {"80C9FFFF", "FFFFFFFF", "F1B20CFF", "9195983A"};

	/// <summary>
	/// The goal label joins the goal description, formatted with the requirement, and a localized
	/// "meta of requirement" progress text. At most one of the redeem, goto and undo buttons is
	/// visible. Redeem shows when the status is 0 and progress has met the requirement. Goto or
	/// undo shows when the status is 0 and progress is short. Status 1 shows the finished sprite.
	/// When unlock is false, redeem and goto are disabled.
	/// </summary>
	public void Setup(QuestProgress log, bool unlock)
	{
		mLog = log;
		title.text = string.Format(Localization2.Get("quest_" + log.mKind), mColorDefine[0]);
		goal.text = "[b][" + mColorDefine[1] + "]" + string.Format(GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData), log.mData.mRequirement) +
			"[-][" + mColorDefine[2] + "]" + string.Format(Localization2.Get("quest_progress"), log.mMeta, log.mData.mRequirement) + "[-]";
		undoBtn.isEnabled = false;

		short status = mLog.mStatus;
		redeemBtn.gameObject.SetActive(status == 0 && mLog.mMeta >= log.mData.mRequirement);
		gotoBtn.gameObject.SetActive(HasQuestGoal(mLog.mData.mCondition) && status == 0 && mLog.mMeta < log.mData.mRequirement);
		undoBtn.gameObject.SetActive(!HasQuestGoal(mLog.mData.mCondition) && status == 0 && mLog.mMeta < log.mData.mRequirement);
		finished.gameObject.SetActive(status == 1);

		redeemBtn.isEnabled = unlock;
		gotoBtn.isEnabled = unlock;

		// Reward icons are only created here, and Refresh does not rebuild them.
		foreach (Reward it in log.mData.mRewards)
		{
			GameObject icon = GameObject.Instantiate(rewardIconTemplate) as GameObject;
			icon.transform.SetParent(rewardGrid.transform, false);

			RewardItem ri = icon.GetComponent<RewardItem>();
			ri.SetMailReward(it);
		}
	}

	/// <summary>
	/// Repeats Setup's text and button rules using mLog's current fields, then returns the quest's
	/// status.
	/// </summary>
	public short Refresh(bool unlock)
	{
		goal.text = "[b][" + mColorDefine[1] + "]" + string.Format(GameUtility.QuestGoalString(mLog.mData.mCondition, mLog.mData.mConditionData), mLog.mData.mRequirement) +
			"[-][" + mColorDefine[2] + "]" + string.Format(Localization2.Get("quest_progress"), mLog.mMeta, mLog.mData.mRequirement) + "[-]";

		short status = mLog.mStatus;
		redeemBtn.gameObject.SetActive(status == 0 && mLog.mMeta >= mLog.mData.mRequirement);
		gotoBtn.gameObject.SetActive(HasQuestGoal(mLog.mData.mCondition) && status == 0 && mLog.mMeta < mLog.mData.mRequirement);
		undoBtn.gameObject.SetActive(!HasQuestGoal(mLog.mData.mCondition) && status == 0 && mLog.mMeta < mLog.mData.mRequirement);
		finished.gameObject.SetActive(status == 1);

		redeemBtn.isEnabled = unlock;
		gotoBtn.isEnabled = unlock;

		return mLog.mStatus;
	}

	public QuestProgress GetQuestPorgress()
	{
		return mLog;
	}

	private bool HasQuestGoal(QuestGoal goal)
	{
		return mQuestGoals1.Contains(goal);
	}

	public void OnButtonRedeemClicked()
	{
		if (mLog != null)
		{
			ServerUtils.QuestRewardRedeem(mLog.mKind);
			// Disabled right away so a second click does not send the request again; button
			// visibility changes later, when Refresh runs.
			redeemBtn.isEnabled = false;
		}
	}

	public void OnButtonGotoClicked()
	{
		if (mLog != null && SevenDayQuestPanel.instance)
		{
			// Closes the panel first, then queues ModeSelection.Show under
			// LobbyStartupEvent.QueueUp.
			SevenDayQuestPanel.instance.OnButtonCloseClicked();
			if (mQuestGoals1.Contains(mLog.mData.mCondition))
			{
				LobbyFlow.QueueEvent(Queueup, LobbyStartupEvent.QueueUp);
			}
		}
	}

	private void Queueup()
	{
		ModeSelection.Show();
	}
}

public class SDQQuests : MonoBehaviour
{
	public GameObject itemTemplate;
	public UIScrollView scrollview;
	public UIGrid grid;
	private SDQAllDayQuests mManmager;
	private List<SDQQuestItem> mItems = new List<SDQQuestItem>();
	private float gridStartX;
	private float gridStartY;
	private float gridHeight;
	private int mItemIndex;
	/// <summary>
	/// mCurrentDay is the day whose quests are listed, and mToday is the last real day number this
	/// component accepted.
	/// </summary>
	private short mCurrentDay;
	private short mToday;

	/// <summary>
	/// When the real day number changes to the day being shown, the rows refresh so that day's
	/// buttons unlock, because unlock means mCurrentDay &lt;= mToday.
	/// </summary>
	void Update()
	{
		short today = SDQAllDayQuests.Today();
		if (today != mToday)
		{
			if (today == mCurrentDay)
			{
				mToday = today;
				Refresh();
			}
		}
	}

	public void Setup(SDQAllDayQuests mgr)
	{
		mManmager = mgr;
		mCurrentDay = mToday = SDQAllDayQuests.Today();
		// After day 7 the last day stays selected. For example, Today() of 9 gives mCurrentDay 7
		// and mToday 9.
		if (mCurrentDay > SDQAllDayQuests.DaysLimite)
		{
			mCurrentDay = SDQAllDayQuests.DaysLimite;
		}
		Events.Subscribe(EventEnum.QuestResetDaily, OnQuestReset);
		Events.Subscribe(EventEnum.QuestUpdate, OnQuestUpdate);
		Events.Subscribe(EventEnum.QuestRedeem, OnQuestRedeem);
		Reset();
	}

	public void Refresh(short day)
	{
		// Choosing the day already shown does nothing; any other day rebuilds the list.
		if (mCurrentDay == day)
		{
			return;
		}
		mCurrentDay = day;
		Reset();
	}

	/// <summary>
	/// Destroys all rows and rebuilds them in three passes, so the order is redeemable (status 0,
	/// requirement met), then in progress (status 0, short), then status 1. Each row goes one
	/// cellHeight below the previous one, starting at the grid's y.
	/// </summary>
	private void Reset()
	{
		gridStartX = 0f;
		gridStartY = grid.transform.localPosition.y;
		gridHeight = grid.cellHeight;
		foreach (SDQQuestItem it in mItems)
		{
			UnityEngine.Object.DestroyImmediate(it.gameObject);
		}
		mItems.Clear();
		mItemIndex = 0;

		DisplayDailyQuestItem(0, true);
		DisplayDailyQuestItem(0, false);
		DisplayDailyQuestItem(1, false);

		scrollview.ResetPosition();

		Refresh();
	}

	private void DisplayDailyQuestItem(short status, bool reedemable = false)
	{
		foreach (var it in LocalQuests.list)
		{
			if (it.mData.mType != (int)QuestType.Daily)
				continue;

			if (status == 0)
			{
				if (reedemable && it.mMeta < it.mData.mRequirement)
					continue;

				if (!reedemable && it.mMeta >= it.mData.mRequirement)
					continue;
			}

			// A quest's day comes from its start time in whole days plus 1, so a start time under
			// one day belongs to day 1.
			short day = (short)(it.mData.mStartTime / Timer.SEC_OF_DAY + 1);
			if (day != mCurrentDay)
				continue;
			// The seven-day completion quest is left out here because SDQFinalReward shows it.
			if (it.mData.mCondition == QuestGoal.SevenDayQuestFinished)
				continue;

			if (it.mStatus == status)
			{
				GameObject go = GameObject.Instantiate(itemTemplate) as GameObject;
				go.transform.SetParent(grid.transform, false);
				go.transform.localPosition = new Vector3(gridStartX, gridStartY - gridHeight * mItemIndex, 0f);
				SDQQuestItem script = go.GetComponent<SDQQuestItem>();
				script.Setup(it, mCurrentDay <= mToday);
				mItems.Add(script);
				mItemIndex++;
			}
		}
	}

	/// <summary>
	/// Moves the existing rows with OscillatePosition into the same three-group order, so a row
	/// whose progress or status changed moves to its new group. Refresh adds no rows; new quests
	/// appear only through Reset. The scroll view is fitted after 0.3 seconds, once the moves have
	/// begun.
	/// </summary>
	private void Refresh()
	{
		mItemIndex = 0;

		RefreshItemPosition(0, true);
		RefreshItemPosition(0, false);
		RefreshItemPosition(1, false);
		
		gameObject.DelayedExecute(0.3f, ScrollviewFit);
	}

	private void RefreshItemPosition(short status, bool reedemable = false)
	{
		foreach (var it in mItems)
		{
			QuestProgress quest = it.GetQuestPorgress();
			if (status == 0)
			{			
				if (reedemable && quest.mMeta < quest.mData.mRequirement)
					continue;

				if (!reedemable && quest.mMeta >= quest.mData.mRequirement)
					continue;
			}

			if (quest.mStatus == status)
			{
				it.Refresh(mCurrentDay <= mToday);
				Vector3 pos = new Vector3(gridStartX, gridStartY - gridHeight * mItemIndex, 0f);
				OscillatePosition.Begin(it.gameObject, pos, Vector3.zero);
				mItemIndex++;
			}
		}
	}

	private void ScrollviewFit()
	{
		scrollview.InvalidateBounds();
		scrollview.RestrictWithinBounds(false, false, true);
	}

	private void OnQuestReset()
	{
		Reset();
	}

	private void OnQuestUpdate()
	{
		Refresh();
	}

	private void OnQuestRedeem()
	{
		Refresh();
	}
}

public class SDQAllDayQuests : MonoBehaviour
{
	public SDQDays pDays;
	public SDQQuests pQuests;
	public const short DaysLimite = 7;

	public void Setup()
	{
		pDays.Setup(this);
		pQuests.Setup(this);
	}

	/// <summary>
	/// Uses the account creation time as the start only if at least one daily quest exists;
	/// otherwise the start is 0. If SEC_OF_DAY is 86400, then 90000 elapsed seconds give 90000 /
	/// 86400 + 1 = 2.
	/// </summary>
	public static short Today()
	{
		long start = 0L;
		foreach (QuestProgress it in LocalQuests.list)
		{
			if (it.mData.mType == (int)QuestType.Daily)
			{
				start = LocalAccount.Data.mCreateTime;
				break;
			}
		}
		long now = Timer.sysTime;
		short today = (short)((now - start) / Timer.SEC_OF_DAY + 1);

		return today;
	}

	/// <summary>
	/// Counts daily quests from every day up to today, not only the day shown, that are still
	/// status 0 with the requirement met, and leaves out the seven-day completion quest.
	/// </summary>
	public static int RedeemableCount()
	{
		short today = Today();
		int count = 0;
		foreach (var it in LocalQuests.list)
		{
			if (it.mData.mType != (int)QuestType.Daily)
				continue;

			short day = (short)(it.mData.mStartTime / Timer.SEC_OF_DAY + 1);
			if (day > today)
				continue;

			if (it.mStatus != 0 || it.mMeta < it.mData.mRequirement)
				continue;
			if (it.mData.mCondition == QuestGoal.SevenDayQuestFinished)
				continue;

			count++;
		}
		return count;
	}

	public void OnButtonDaysClicked(short day)
	{
		pQuests.Refresh(day);
	}
}

public class SDQFinalReward : MonoBehaviour
{
	public UILabel pProgress;
	public UIButton2 pRedeemButton;
	public UILabel pRedeem;
	public UILabel pRedeemed;
	public UIButton2 pHintButton;
	public UIPanel pHintPanel;
	private QuestProgress mLog;
	private int mQuestCount;

	/// <summary>
	/// Keeps the last daily quest whose condition is SevenDayQuestFinished; its requirement is the
	/// number of finished daily quests needed. Setup needs such a quest to be in the list, since
	/// mLog.mData is read right after the search.
	/// </summary>
	public void Setup()
	{
		Events.Subscribe(EventEnum.QuestRedeem, OnQuestRedeem);
		Events.Subscribe(EventEnum.QuestSevenDayFinished, OnQuestSevenDayFinished);
		mLog = null;
		foreach (var it in LocalQuests.list)
		{
			if (it.mData.mType == (int)QuestType.Daily && it.mData.mCondition == QuestGoal.SevenDayQuestFinished)
			{
				mLog = it;
			}
		}
		mQuestCount = mLog.mData.mRequirement;

		pHintPanel.gameObject.SetActive(false);
		RefreshState();
	}

	private void RefreshState()
	{
		// Shows the finished daily quests against the goal, for example "3/10". The hint button
		// stays visible while the reward is unclaimed and the count is below the goal.
		pProgress.text = string.Format("{0}/{1}", Progress(), mQuestCount);
		pRedeemButton.isEnabled = mLog.mStatus != 1;

		pRedeem.gameObject.SetActive(mLog.mStatus != 1);
		pRedeemed.gameObject.SetActive(mLog.mStatus == 1);
		pHintButton.gameObject.SetActive(mLog.mStatus != 1 && Progress() < mQuestCount);
	}

	private int Progress()
	{
		int progress = 0;
		foreach (var it in LocalQuests.list)
		{
			// Counts daily quests at status 1, other than the completion quest itself.
			if (it.mData.mType == (int)QuestType.Daily && it.mData.mCondition != QuestGoal.SevenDayQuestFinished && it.mStatus == 1)
			{
				progress += 1;
			}
		}
		return progress;
	}

	private void OnQuestRedeem()
	{
		RefreshState();
	}

	private void OnQuestSevenDayFinished()
	{
		RefreshState();
	}

	/// <summary>
	/// Repeats Setup's search and Progress's count as a static check for use without the panel. It
	/// returns true when the completion quest is not at status 1 and enough daily quests are
	/// finished.
	/// </summary>
	public static bool IsRedeemable()
	{
		QuestProgress target = null;
		foreach (var it in LocalQuests.list)
		{
			if (it.mData.mType == (int)QuestType.Daily && it.mData.mCondition == QuestGoal.SevenDayQuestFinished)
			{
				target = it;
			}
		}

		int progress = 0;
		foreach (var it in LocalQuests.list)
		{
			if (it.mData.mType == (int)QuestType.Daily && it.mData.mCondition != QuestGoal.SevenDayQuestFinished && it.mStatus == 1)
			{
				progress += 1;
			}
		}

		return target.mStatus != 1 && progress >= target.mData.mRequirement;
	}

	public void OnButtonRedeemClicked()
	{
		if (mLog != null)
		{
			// Sends the completion quest's mKind; the display changes only when a QuestRedeem or
			// QuestSevenDayFinished event later calls RefreshState.
			NetPacket packet = NetPacket.Create(UserMessage.QuestSevenDayFinished, false);
			packet.Push(mLog.mKind);
			Servers.Forward.Send(packet, false);
		}
	}

	public void OnButtonHintClicked()
	{
		pHintPanel.gameObject.SetActive(true);
	}

	public void OnButtonCloseHintClicked()
	{
		pHintPanel.gameObject.SetActive(false);
	}
}

/// <summary>
/// Keeps the help content hidden until its button is pressed, and hides it again on close.
/// </summary>
public class SDQHelpFile : MonoBehaviour
{
	public UIWidget pContent;

	public void Setup()
	{
		pContent.gameObject.SetActive(false);
	}

	public void OnButtonHelpClicked()
	{
		pContent.gameObject.SetActive(true);
	}

	public void OnButtonCloseClicked()
	{
		pContent.gameObject.SetActive(false);
	}
}

public class SevenDayQuestPanel : UISystem
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy; SDQQuestItem uses it to close the panel before going
	/// to mode selection.
	/// </summary>
	static private SevenDayQuestPanel mInstance;
	static public SevenDayQuestPanel instance
	{
		get { return mInstance; }
	}

	public UILabel pTimeCouting;
	public SDQAllDayQuests pAllDayQuests;
	public SDQFinalReward pFinalReward;
	public SDQHelpFile pHelpFile;

	long mStartTime;

	static public void Show()
	{
		SceneManager.LoadScene("SevenDayQuest", LoadSceneMode.Additive);
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.SecondaryContent, false);
	}

	protected override void TransitionOut()
	{
		UIHider.Hide(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		// Destroying the object triggers OnDestroy, which clears the instance and unloads the
		// scene.
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		mInstance = null;
		SceneManager.UnloadSceneAsync("SevenDayQuest");
	}

	void Start()
	{
		mInstance = this;

		pAllDayQuests.Setup();
		pFinalReward.Setup();
		pHelpFile.Setup();

		// Finds the start time the same way as SDQAllDayQuests.Today, so the countdown and the day
		// numbers agree.
		foreach (var it in LocalQuests.list)
		{
			if (it.mData.mType == (int)QuestType.Daily)
			{
				mStartTime = LocalAccount.Data.mCreateTime;
				break;
			}
		}

		TransitionIn();
	}

	void Update()
	{
		// Time left is twice DaysLimite, which is 14 days or 1,209,600 seconds, minus the time
		// elapsed since the start. After 100,000 seconds, 1,109,600 remain, shown as 12 days 20
		// hours 13 minutes 20 seconds.
		System.TimeSpan timeSpan = new System.TimeSpan((2 * SDQAllDayQuests.DaysLimite * 86400L - (Timer.sysTime - mStartTime)) * System.TimeSpan.TicksPerSecond);
		string timeStr = timeSpan.Days.ToString("00") + Localization2.Get("days_abbrev") + " " +
			timeSpan.Hours.ToString("00") + Localization2.Get("hours_abbrev") + " " +
			timeSpan.Minutes.ToString("00") + Localization2.Get("minutes_abbrev") + " " +
			timeSpan.Seconds.ToString("00") + Localization2.Get("seconds_abbrev");
		pTimeCouting.text = string.Format(Localization2.Get("sevendayquest_timecouting"), timeStr);
	}

	static public bool IsEnd()
	{
		// The event ends after day 14, twice the seven listed days.
		return SDQAllDayQuests.Today() > 2 * SDQAllDayQuests.DaysLimite;
	}

	static public int RedeemableCount()
	{
		int count = SDQAllDayQuests.RedeemableCount();
		// The completion reward adds one to the count when it can be claimed.
		if (SDQFinalReward.IsRedeemable())
		{
			count += 1;
		}
		return count;
	}

	public void OnButtonCloseClicked()
	{
		Remove();
	}
}
