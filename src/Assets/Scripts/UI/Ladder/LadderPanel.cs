/*
 * Drives the ladder screen: it registers its child pages and shows the rank icon, a season
 * countdown refreshed each second, the daily win chest and the next rank reward. It also starts
 * solo or team matches. Start subscribes to ladder and leaderboard events, each of which reruns
 * the matching refresh, and requests leaderboard seasons when none are loaded. Match buttons are
 * allowed only inside the server-time opening hours and while a season is current. Redeem buttons
 * check local ladder data before asking the server. Show loads the scene additively and OnDestroy
 * unloads it.
 */
using System;
using System.Collections.Generic;

using DataStructure;

using UnityEngine;
using UnityEngine.SceneManagement;


public class LadderPanel : UISystem
{
	#region override
	public override bool CheckHandbook{ get { return true; } }
	#endregion

	static LadderPanel mInstance;

	public static LadderPanel Instance
	{
		get { return mInstance; }
	}

	public Transform	buttonRank;
	public UILabel		leftTime;

	public UILabel		openTime;

	public LadderRankIcon rankIcon;

	#region DailyBonus
	[Header ("DailyBonus")]
	public UITexture	dailyBonusRoot;
	public Transform	dailyBonusRedeemed;
	public UILabel		dailyBonusProgress;
	#endregion

	#region RankBonus
	[Header ("RankBonus")]
	public UITexture	rankBonusRoot;
	public Transform	rankBonusRedeemable;
	public Transform	rankBonusRedeemed;
	public UILabel		rankBonusName;
	public RewardItem	rankBonusReward;
	#endregion

	#region Panels
	public Transform	bonusPage;
	public Transform	rulePanel;
	public LadderRankPage rankPage;
	#endregion

	float ticks = 0;
	float interval = 1;

	LadderTable.Data	rankBonusLadderData;

	#region Monobehaviour
	void Awake()
	{
		mInstance = this;

		// Includes inactive children; the registry is cleared first so only this scene's pages are
		// in it.
		LadderPage[] pages = transform.GetComponentsInChildren<LadderPage>(true);
		LadderPage.Clear ();
		LadderPage.AddPages (pages);
	}
	void Update()
	{
		// Refreshes the countdown about once a second; subtracting the interval keeps the
		// overshoot, so 1.02 accumulated seconds trigger a refresh and leave 0.02.
		ticks += Time.deltaTime;
		if (ticks > interval) 
		{
			ticks -= interval;
			RefreshLeftTime ();
		}
	}

	void Start()
	{
		TransitionIn();

		Events.Subscribe(EventEnum.LeaderboardSeasonLoad, OnLeaderboardSeasonLoad);
		Events.Subscribe(EventEnum.PlatoonCreate, this.OnTeamPrepareDone);

		Events.Subscribe(EventEnum.LadderRedeemDailyBonus, OnRedeemDailyBonus);
		Events.Subscribe(EventEnum.LadderLoad, OnLadderLoad);

		Events.Subscribe (EventEnum.LadderRedeemRankBonus, OnRedeemRankBonus);
		Events.Subscribe (EventEnum.LadderTimeUpdate, OnLadderTimeUpdate);

		LadderPage.Show_Internal (typeof(LadderEntrancePage));
		
		Refresh ();
		RefreshLeftTime ();

		Leaderboard leaderboard = LeaderboardManager.Get(LeaderboardType.LadderPoint);
		// Until seasons arrive the countdown shows its fallback text; the LeaderboardSeasonLoad
		// event redraws it.
		if (null == leaderboard.Seasons)
			leaderboard.RequestSeasons ();


		LadderPage.Show_Internal (typeof(LadderEntrancePage));
		
		RefreshDailyBonus();
		RefreshRankBonus ();

		// Hours are printed with two digits, so 9 becomes 09.
		openTime.text = string.Format (Localization2.GetBold("ladder_open_time"), LocalLadder.StartHour.ToString("00"), LocalLadder.EndHour.ToString("00"));
	}

	void OnDestroy()
	{
		mInstance = null;
		SceneManager.UnloadSceneAsync("Ladder");
	}
	#endregion

	void Refresh()
	{
		rankIcon.SetPoint (LocalLadder.Data.mPoint, LocalLadder.Data.mRoundDown, LocalLadder.Data.mGrand);
	}

	public void Return()
	{
		Remove ();
	}

	public void OnButtonRuleClick()
	{
		rulePanel.gameObject.SetActive (true);
	}

	public void OnButtonBonusClick()
	{
		bonusPage.gameObject.SetActive (true);
	}

	public void OnButtonRankClick()
	{
		rankPage.gameObject.SetActive (true);
		buttonRank.gameObject.SetActive (false);
	}

	#region api
	protected override void TransitionIn()
	{
		UIHider.Hide (UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false); // single set layers
        UIHider.Show(UIHider.Layer.SecondaryContent1, false); // single
    }

	protected override void TransitionOut()
	{
		// Hidden at once and destroyed 0.2 seconds later.
		this.gameObject.SetActive (false);
        UIHider.Hide(UIHider.Layer.SecondaryContent1, false);

        UIHider.Show (UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		UnityEngine.Object.Destroy(this.gameObject, 0.2f);
    }
	#endregion


	#region static_function
	static public void Show()
	{
		SceneManager.LoadScene ("Ladder", LoadSceneMode.Additive);
    }
	#endregion
    
    #region button_click
    public void OnButtonBackClick()
	{
		// Back closes the topmost open sub-view in this priority order, restoring the rank button
		// along with the rank page, and closes the panel only when none is open.
		if (rankPage.gameObject.activeSelf) {
			rankPage.gameObject.SetActive (false);
			buttonRank.gameObject.SetActive (true);
		} else if (bonusPage.gameObject.activeSelf) {
			bonusPage.gameObject.SetActive (false);
		} else if (rulePanel.gameObject.activeSelf) {
			rulePanel.gameObject.SetActive (false);
		} else {
			Return ();
		}
	}

	bool OpenTimeCheck()
	{
		// ladder open time
		int start_hour = LocalLadder.StartHour;
		int end_hour = LocalLadder.EndHour;

		var time = Timer.ServerTime;
		// Open from StartHour inclusive to EndHour exclusive on server time; with 10 and 22, 21:59
		// is open and 22:00 is closed.
		if (time.Hour < start_hour || time.Hour >= end_hour)
			return false;
		return true;
	}

	public void ButtonFightingClick()
	{
		if (OpenTimeCheck() == false) {
			Popup.Show (Localization2.Get ("ladder_not_open_hour"));
			return;
		}

		if (Leaderboard.Instance.CurrentSeason () == null) {
			Popup.Show (Localization2.Get ("ladder_not_open"));
			return;
		}
		Queueing.QueueUp(ModeSelection.CurrentMode);
	}

	public void ButtonTeamFightingClick()
	{
		if (OpenTimeCheck () == false) {
            Popup.Show (Localization2.Get("ladder_not_open_hour"));
			return;
		}

		if (Leaderboard.Instance.CurrentSeason () == null) {
            Popup.Show(Localization2.Get("ladder_not_open"));
			return;
		}
		ServerUtils.PlatoonCreate (GameMode.Competitive);
	}

	public void OnDailyBonusRedeem()
	{
		// The server is asked only once the day's wins reach the target and the bonus is
		// unclaimed; otherwise the click is ignored.
		if (LocalLadder.Data.mDailyVictories < Defines.LadderDailyBonusVectories || LocalLadder.Data.mDailyBonus)
			return;

		ServerUtils.RedeemLadderDailyBonus ();
	}

	public void OnRankBonusRedeem()
	{
		// Relies on the row chosen by the last RefreshRankBonus; that level's bit in the claimed
		// mask must be clear.
		if (LocalLadder.Data.mPoint >= rankBonusLadderData.mRequirement && false == IsRankBonusFetched(rankBonusLadderData.mLevel)) {
			ServerUtils.RedeemLadderRankBonus (rankBonusLadderData.mLevel);
		}
	}
	#endregion


	#region LeftTime_UI
	void OnLeaderboardSeasonLoad()
	{
		RefreshLeftTime ();
	}
	void RefreshLeftTime()
	{
		Leaderboard leaderboard = LeaderboardManager.Get(LeaderboardType.LadderPoint);
		if (null == leaderboard || null == leaderboard.Seasons) {
			leftTime.text = string.Format (Localization2.GetBold ("ladder_season_left_time_4"));
			return;
		}

		LeaderboardSeason season = leaderboard.CurrentSeason ();
		if( null == season ) {
			leftTime.text = string.Format (Localization2.GetBold ("ladder_season_left_time_4"));
			return;
		}

		// Deadline and system time are in seconds; multiplying by 10,000,000 converts them to
		// TimeSpan ticks of 100 nanoseconds.
		TimeSpan timeLeft = new TimeSpan( (season.mDeadline - Timer.sysTime) * 10000000L );
		long leftSeconds = (long)timeLeft.TotalSeconds;

		if (timeLeft.TotalSeconds > 0) 
		{
			string leftTimeString = string.Empty;
			// Shows the largest unit whose threshold is strictly exceeded, floored: 90000 seconds
			// give 1 day, exactly 86400 give 24 hours, 61 give 1 minute. With no time left the
			// label keeps its previous text.
			if (leftSeconds > 86400)	// 1*24*60*60 = 86400
			{
				leftTimeString =  string.Format (Localization2.Get ("ladder_season_left_time_0"), Mathf.FloorToInt ((float)timeLeft.TotalDays));
			}
			else if (leftSeconds > 3600)	// 60*60 = 3600
			{
				leftTimeString = string.Format (Localization2.Get ("ladder_season_left_time_1"), Mathf.FloorToInt ((float)timeLeft.TotalHours));
			}
			else if (leftSeconds > 60)	//60
			{
				leftTimeString = string.Format (Localization2.Get ("ladder_season_left_time_2"), Mathf.FloorToInt ((float)timeLeft.TotalMinutes));
			}
			else
			{
				leftTimeString = string.Format (Localization2.Get ("ladder_season_left_time_3"), Mathf.FloorToInt ((float)timeLeft.TotalSeconds));
			}

			leftTime.text = string.Format (Localization2.GetBold("ladder_season_left_time"), leftTimeString);
		}
	}
	#endregion
	
	#region LadderBonus_UI
	void OnTeamPrepareDone()
	{
		BattlePreparation.Show ();
	}

	void OnLadderLoad()
	{
		// The bonus widgets become visible only once ladder data has loaded.
		dailyBonusRoot.gameObject.SetActive (true);
		rankBonusRoot.gameObject.SetActive (true);

		RefreshDailyBonus ();
		RefreshRankBonus ();
	}

	void OnRedeemDailyBonus()
	{
		RefreshDailyBonus ();
	}

	void RefreshDailyBonus()
	{
		// Claimed shows full progress with the plain chest, reaching the win target shows the
		// claimable chest, otherwise wins so far out of the target are shown.
		if (LocalLadder.Data.mDailyBonus) {
			dailyBonusRedeemed.gameObject.SetActive (true);
			dailyBonusProgress.text = string.Format (Localization2.GetBold("ladder_chest_progress"), Defines.LadderDailyBonusVectories, Defines.LadderDailyBonusVectories);
			ABM.Bind ("ui/textures", "ladder_daily_chest_bg_0", dailyBonusRoot);
		} else {
			dailyBonusRedeemed.gameObject.SetActive (false);

			if (LocalLadder.Data.mDailyVictories >= Defines.LadderDailyBonusVectories) {
				dailyBonusProgress.text = Localization2.GetBold("ladder_chest_fetchable");
				ABM.Bind ("ui/textures", "ladder_daily_chest_bg_1", dailyBonusRoot);
			} else {
				dailyBonusProgress.text = string.Format (Localization2.GetBold("ladder_chest_progress"), LocalLadder.Data.mDailyVictories, Defines.LadderDailyBonusVectories);
				ABM.Bind ("ui/textures", "ladder_daily_chest_bg_0", dailyBonusRoot);
			}
		}
	}

	void OnRedeemRankBonus()
	{
		RefreshRankBonus ();
	}

	void OnLadderTimeUpdate()
	{
		openTime.text = string.Format (Localization2.GetBold("ladder_open_time"), LocalLadder.StartHour.ToString("00"), LocalLadder.EndHour.ToString("00"));
	}

	static public bool IsRankBonusFetched(short rank)
	{	
		// Bit n of mLevelBonus marks level n claimed, so level 3 counts as fetched when bit value
		// 8 is set.
		return (0 != ((LocalLadder.Data.mLevelBonus & (1 << rank)))) ;
	}

	void RefreshRankBonus()
	{	
		// 所有阶位的奖励
		List<LadderTable.Data> all = LadderTable.GetAll ();

		// Walks reward rows in GetAll order and stops at an unclaimed row the player has reached
		// (redeemable) or the first row above the current level (neither flag). Reached rows that
		// are already claimed are passed with redeemed set, so if all are claimed the last is
		// shown as redeemed. Example: level 4, reward rows 2, 4, 6, only 2 claimed, shows 4
		// redeemable; with 2 and 4 claimed it shows 6.
		rankBonusLadderData = null;

		bool redeemable = false;
		bool redeemed = false;

		LadderTable.Data current = LadderTable.GetWithPoints (LocalLadder.Data.mPoint, LocalLadder.Data.mRoundDown);

		foreach (var item in all) 
		{
			if (item.mRewardCount == 0)
				continue;

			rankBonusLadderData = item;
			
			if(current.mLevel >= item.mLevel)
			{
				redeemable = !IsRankBonusFetched(item.mLevel);

				if( redeemable )
				{
					redeemed = !redeemable;
					break;
				}
				else
				{
					redeemed = true;
				}
			}
			else
			{
				redeemed = false;
				break;
			}
		}

		if( redeemable )
			ABM.Bind ("ui/textures", "ladder_daily_chest_bg_1", rankBonusRoot);
		else
			ABM.Bind ("ui/textures", "ladder_daily_chest_bg_0", rankBonusRoot);

		rankBonusRedeemable.gameObject.SetActive (redeemable);
		rankBonusRedeemed.gameObject.SetActive (redeemed);

		// Only the first reward of the chosen row is displayed.
		rankBonusName.text = Localization2.Get ("ladder_" + rankBonusLadderData.mLevel);

		if (0 < rankBonusLadderData.mRewardCount) {
			rankBonusReward.SetMailReward (rankBonusLadderData.mRewards [0]);
		} else {
			rankBonusReward.SetMailReward (null);
		}
	}

	#endregion

}	// end of class
