/*
 * Shows the end-of-match report in a scene loaded additively. Awake takes the pending report from
 * GameReport.Peek and destroys the panel if there is none. Otherwise it works out the win, lose or
 * draw result, the local player, that player's team, and the level and experience figures, then
 * publishes itself as instance so child panels can read these properties. Start shows the matching
 * title and the honor panel first. The honor panel's continue button switches to the reward panel,
 * and the reward panel's button removes the report. Destroying the panel clears instance and
 * unloads the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using DataStructure;
using UnityEngine.SceneManagement;
using Protocol = GameProtocol.GameReportInfoProtocol;

public class ReportPanel3 : UISystem
{
	public enum BattleResultType
	{
		Win,
		Lose,
		Draw
	}
	
	
	public UILabel[] pBattleResultTitle;
	
	public RP3HornorPanel pHornorPanel;
	public RP3RewardPanel2 pRewardPanel2;
	
	GameReport.Spreadsheet mReport;
	ReportPanel3.BattleResultType mBattleResult;
	GameReport.Spreadsheet.Player mLocalPlayer;
	List<GameReport.Spreadsheet.Player> mTeamMembers = new List<GameReport.Spreadsheet.Player>();
	
	short mPlayerOrginLevel;
	long mPlayerOrginExp;
    short mPlayerCurrentLevel;
    long mPlayerCurrentExp;
	
	long mOrginLeftPlayerExp;
	long mCurrentLeftPlayerExp;
	
	public GameReport.Spreadsheet GameReportData { get { return mReport; } }
	public ReportPanel3.BattleResultType BattleResult { get { return mBattleResult; } }
	public GameReport.Spreadsheet.Player LocalPlayer { get { return mLocalPlayer; } }
	public List<GameReport.Spreadsheet.Player> TeamMembers { get { return mTeamMembers; } }
	
	public short PlayerOrginLevel { get { return mPlayerOrginLevel; } }
	public long PlayerOrginExp { get { return mPlayerOrginExp; } }
	public short PlayerCurrentLevel { get { return mPlayerCurrentLevel; } }
	public long PlayerCurrentExp { get { return mPlayerCurrentExp; } }
	
	public long OrginLeftPlayerExp { get { return mOrginLeftPlayerExp; } }
	public long CurrentLeftPlayerExp { get { return mCurrentLeftPlayerExp; } }
	
	protected override void TransitionIn ()
	{
		Bokeh.SetIn();
		UIHider.Hide(UIHider.Layer.BottomBar, true);
	}
	
	protected override void TransitionOut ()
	{
		Bokeh.Lift();
		UIHider.Show(UIHider.Layer.BottomBar, true);
		UIHider.Hide(UIHider.Layer.SecondaryContent, false);
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Hide(UIHider.Layer.SecondaryContent2, false);
		// Destroys the panel after 0.2 seconds, which runs OnDestroy and unloads the scene.
		Destroy(gameObject, 0.2f);
	}
	
	public static void Show()
	{
		SceneManager.LoadScene( "GameReport3", LoadSceneMode.Additive );
	}
	
	void InitAllData()
	{
		GameReport.Spreadsheet data = GameReport.Peek();
		if (data != null)
		{
			Debug.Log("ReportPanel3.InitAllData, Report Found");
			mReport = data;
		}
		else
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		
		InitBattleResult();
		InitLocalPlayerData();
		InitTeamMemberPlayerData();
		InitPlayerLevelData();
	}	
	
	void InitBattleResult()
	{
		// A winner of 0 means a draw; otherwise the winner is compared with the local account's
		// team. If the account is not among the players, the result keeps the field's default
		// value, Win.
		if (mReport.mWinner == 0)
		{
			mBattleResult = ReportPanel3.BattleResultType.Draw;
		}
		else 
		{
			short localTeam = -1;
			foreach (GameReport.Spreadsheet.Player player in mReport.mPlayers)
				if (player.mAccountID == LocalAccount.Data.mAccountID)
					localTeam = player.mTeam;
			if (localTeam != -1)
			{
				if (mReport.mWinner == localTeam)
					mBattleResult = ReportPanel3.BattleResultType.Win;
				else
					mBattleResult = ReportPanel3.BattleResultType.Lose;
			}
		}
	}

	void InitLocalPlayerData()
	{
		mLocalPlayer = null;
		// Stays null when the account is absent. If the account appears more than once, the last
		// entry wins.
		foreach (GameReport.Spreadsheet.Player player in mReport.mPlayers)
			if (player.mAccountID == LocalAccount.Data.mAccountID)
				mLocalPlayer = player;
	}
	
	/// <summary>
	/// The list includes the local player. It is only ever appended to, so it relies on this method
	/// being called once, from Awake.
	/// </summary>
	void InitTeamMemberPlayerData()
	{
		short localTeam = -1;
		foreach (GameReport.Spreadsheet.Player player in mReport.mPlayers)
			if (player.mAccountID == LocalAccount.Data.mAccountID)
				localTeam = player.mTeam;
		if (localTeam != -1)
		{
			foreach (GameReport.Spreadsheet.Player player in mReport.mPlayers)
			{
				if (player.mTeam == localTeam)
					mTeamMembers.Add(player);
			}
		}
	}

	void InitPlayerLevelData()
	{
		mPlayerOrginLevel = Matchup.pregameLevel;
		mPlayerOrginExp = Matchup.pregameExperience;
		mPlayerCurrentLevel = LocalAccount.Data.mLevel;
		mPlayerCurrentExp = LocalAccount.Data.mExperience;
		
		// Example: a daily cap of 1000 with 300 gained today gives 700 left now. Adding this
		// match's report experience of 100 gives 800 left before the match.
		mCurrentLeftPlayerExp = Defines.MaxExperienceDaily - LocalAccount.Data.mGainExperience;
		mOrginLeftPlayerExp = mCurrentLeftPlayerExp + mReport.mExperience;
	}

	public static ReportPanel3 instance;

	void Awake ()
	{
		// Runs in Awake so the data exists before child panels read it through instance in their
		// Start.
		InitAllData();
		instance = this;
	}

	// Use this for initialization
	void Start () {
		TransitionIn();
		ShowResultTitle();
		ShowHonorPanel();
	}

	void OnDestroy ()
	{
		instance = null;
        // Unloads the additive scene that Show loaded.
        SceneManager.UnloadSceneAsync( "GameReport3" );
	}
	
	void ShowResultTitle()
	{
		// Titles are indexed Win 0, Lose 1 and Draw 2, so the array needs at least three labels.
		foreach(UILabel l in pBattleResultTitle)
			l.gameObject.SetActive(false);
		if (mBattleResult == ReportPanel3.BattleResultType.Win)
			pBattleResultTitle[0].gameObject.SetActive(true);
		else if (mBattleResult == ReportPanel3.BattleResultType.Lose)
			pBattleResultTitle[1].gameObject.SetActive(true);
		else if (mBattleResult == ReportPanel3.BattleResultType.Draw)
			pBattleResultTitle[2].gameObject.SetActive(true);
	}
	
	void ShowHonorPanel()
	{
		pRewardPanel2.gameObject.SetActive(false);
		pHornorPanel.gameObject.SetActive(true);
	}
	
	void ShowRewardPanel()
	{
		pRewardPanel2.gameObject.SetActive(true);
		pHornorPanel.gameObject.SetActive(false);
	}
	
	
	void PanelTransitionAnimation(GameObject obj)
	{
		UIAnimation.FlyIn(obj, Vector3.zero, new Vector3(300, 0, 0));
	}
	
	/// <summary>
	/// Swaps to the reward panel and animates it in with a 300-unit horizontal offset.
	/// </summary>
	public void OnHonorPanelGoOnButtonClicked()
	{
		ShowRewardPanel();
		PanelTransitionAnimation(pRewardPanel2.gameObject);
	}
	
	public void OnRewardPanelGoOnButtonClicked()
	{
        Remove();
	}
}
