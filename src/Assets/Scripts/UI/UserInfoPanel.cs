/*
 * Runs a player info popup for any account, loaded additively as the UserInfo scene. Show stores
 * the tab and account ID in statics that Start reads. For the local account every section fills at
 * once from local data. For another account Start sends four requests, and each section fills when
 * its load event arrives. The refresh methods pick local or other-player sources through self, and
 * ModeStats formats one game mode's numbers. Destroying the panel unloads the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UserInfoPanel : UISystem
{
	public enum Merchandise
	{
		GeneralSituation,
		BattleRecord,
	}
	private static Merchandise mTab = Merchandise.GeneralSituation;
	private static int mAccountID;

	[System.Serializable]
	public class ModeStats
	{
		public UILabel battles;
		public UILabel winRate;
		public UILabel mvps;
		public UILabel kills;
		public UILabel hitRate;
		public UILabel damage;

		/// <summary>
		/// With zero battles or shots the rates are 0. With 3 wins in 4 battles the win rate passed
		/// on is 0.75. Damage is the average per battle, so 12000 over 4 battles shows 3000.
		/// </summary>
		public void Set(DataStructure.AccountStats s)
		{
			battles.text = s.mBattles.ToString();
			winRate.text = GameUtility.PercentageString(s.mBattles > 0 ? (float)s.mVictories / s.mBattles : 0f, "0.0");
			mvps.text = s.mMVPs.ToString();
			kills.text = s.mKills.ToString();
			hitRate.text = GameUtility.PercentageString(s.mShots > 0 ? (float)s.mHits / s.mShots : 0f, "0.0");
			damage.text = (s.mBattles > 0 ? s.mTotalOutput / s.mBattles : 0).ToString();
		}
	}

	public UIWidget mask;
	public UIWidget window;
	public UITab tabPanel;
	public GameObject generalPage;
	public GameObject recordPage;
	public UILabel playerName;
	public UILabel level;
	public UIProgressBar expProgress;
	public UISprite headIcon;
	public UISprite blueVIPIcon;
	public RankIcon rankIcon;
	public LadderRankIconMini ladderRank;
	public ModeStats deathmatch;
	public ModeStats competitive;
	public UIScrollView recordScroll;
	public UIGrid recordGrid;
	public BattleRecordItem recordTemplate;
	public GameObject recordEmpty;

	private List<BattleRecordItem> mRecords = new List<BattleRecordItem>();

	/// <summary>
	/// True when the shown account is the logged-in one; it decides every data source below.
	/// </summary>
	private bool self { get { return mAccountID == LocalAccount.Data.mAccountID; } }

	private void Awake()
	{
		// a popup over the lobby or the game report: leaves the panel beneath open
		exclusive = false;
	}

	private void Start()
	{
		recordTemplate.gameObject.SetActive(false);

		// Subscribed before the requests go out, so replies that arrive later still fill the
		// panel.
		Events.Subscribe(EventEnum.OtherPlayerAccountLoad, this.RefreshAccount);
		Events.Subscribe(EventEnum.OtherPlayerStatsLoad, this.RefreshStats);
		Events.Subscribe(EventEnum.OtherPlayerLadderLoad, this.RefreshLadder);
		Events.Subscribe(EventEnum.OtherPlayerBattleHistoryLoad, this.RefreshRecords);

		if(self)
		{
			RefreshAccount();
			RefreshStats();
			RefreshLadder();
			RefreshRecords();
		}
		else
		{
			LocalAccount.RequestOtherPlayerAccount(mAccountID);
			LocalStatistics.RequestOtherPlayerStats(mAccountID);
			LocalLadder.RequestOtherPlayerLadder(mAccountID);
			LocalBattleHistory.RequestOtherPlayerBattleHistory(mAccountID);
		}

		tabPanel.SetTab((int)mTab);
		OnChangeTab((int)mTab);

		TransitionIn();
	}

	private void OnDestroy()
	{
		SceneManager.UnloadSceneAsync("UserInfo");
	}

	public void OnChangeTab(int index)
	{
		mTab = (Merchandise)index;
		generalPage.SetActive(mTab == Merchandise.GeneralSituation);
		recordPage.SetActive(mTab == Merchandise.BattleRecord);
	}

	public void OnButtonBack()
	{
		Remove();
	}

	private void RefreshAccount()
	{
		string name;
		short lv, avatar;
		long exp;
		DataStructure.BlueVipInfo vip;
		if(self)
		{
			var account = LocalAccount.Data;
			name = account.mName;
			lv = account.mLevel;
			avatar = account.mAvatar;
			exp = account.mExperience;
			vip = LocalQQHall.Instance.BlueVIPInfo;
		}
		else
		{
			var account = LocalAccount.OtherPlayerAccount;
			// The other-player slot is shared, so a reply for any other account than the one shown
			// is ignored.
			if(account.mAccountId != mAccountID)
				return;
			name = account.mName;
			lv = account.mLevel;
			avatar = account.mAvatar;
			exp = account.mExperience;
			vip = account.mBluevip;
		}

		playerName.text = GameUtility.Bold(name);
		level.text = "LV." + lv;
		headIcon.spriteName = avatar.ToString();
		UserUpgradeTable.Data levelData = UserUpgradeTable.Get(lv);
		// The bar is experience over the level's requirement, so 300 of 1200 gives 0.25. An
		// unknown level leaves the bar empty.
		expProgress.value = levelData != null ? Mathf.Clamp01((float)exp / levelData.mExp) : 0f;

		blueVIPIcon.spriteName = GameUtility.GetBlueVipSprite(vip);
		// Without valid VIP the icon's width is set to 0 so it takes no space; otherwise it takes
		// its sprite's native size.
		if(vip.IsVipValid())
			blueVIPIcon.MakePixelPerfect();
		else
			blueVIPIcon.width = 0;
	}

	private void RefreshStats()
	{
		var list = self ? LocalStatistics.AccountStats : LocalStatistics.OtherPlayerAccountStats;
		var standard = GetMode(list, GameMode.Deathmatch);
		deathmatch.Set(standard);
		competitive.Set(GetMode(list, GameMode.Competitive));
		// For another player, the rank is derived from deathmatch victories through
		// RankTable.GetRank.
		rankIcon.Set(self ? LocalStatistics.rank : RankTable.GetRank(standard.mVictories));
	}

	private void RefreshLadder()
	{
		var info = self ? LocalLadder.Data : LocalLadder.OtherPlayerData;
		// The ladder badge is hidden when there is no ladder data.
		ladderRank.gameObject.SetActive(info != null);
		if(info != null)
			ladderRank.SetPoint(info.mPoint, info.mRoundDown, info.mGrand);
	}

	private void RefreshRecords()
	{
		foreach(var item in mRecords)
			DestroyImmediate(item.gameObject);
		mRecords.Clear();

		// Sorting a copy leaves the source list's order alone; newest start time comes first.
		var list = new List<DataStructure.BattleHistory>(self ? LocalBattleHistory.BattleHistoryList : LocalBattleHistory.OtherPlayerBattleHistoryList);
		list.Sort((a, b) => b.mStartTime.CompareTo(a.mStartTime));
		foreach(var record in list)
		{
			var gobj = Instantiate(recordTemplate.gameObject) as GameObject;
			gobj.transform.SetParent(recordGrid.transform, false);
			gobj.SetActive(true);
			var item = gobj.GetComponent<BattleRecordItem>();
			item.Setup(record);
			mRecords.Add(item);
		}
		// The empty notice shows only when there are no records.
		recordEmpty.SetActive(list.Count == 0);
		recordGrid.Reposition();
		recordScroll.ResetPosition();
	}

	/// <summary>
	/// A mode missing from the list yields a new stats object, so callers never get null.
	/// </summary>
	private static DataStructure.AccountStats GetMode(List<DataStructure.AccountStats> list, GameMode mode)
	{
		foreach(var stat in list)
		{
			if(stat.mMode == mode)
				return stat;
		}
		return new DataStructure.AccountStats();
	}

	protected override void TransitionIn()
	{
		UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, 0.7f);
		UIAnimation.DropIn(window.gameObject);
	}

	protected override void TransitionOut()
	{
		UIAnimation.FadeOutIfNecessary(mask.gameObject, false, 0.2f);
		UIAnimation.DropOut(window.gameObject);
		// The destroy delay of 0.2 seconds matches the mask fade-out.
		gameObject.DelayedDestroy(0.2f);
	}

	public static void Show(Merchandise tab, int accountID)
	{
		mTab = tab;
		mAccountID = accountID;
		SceneManager.LoadScene("UserInfo", LoadSceneMode.Additive);
	}
}
