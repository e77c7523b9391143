/*
 * Lists the ladder-point leaderboard and pins the local player's row in localRankItem. Start
 * requests the board, subscribes to its load event and draws whatever LeaderboardManager already
 * holds. Update requests the board again every 300 seconds, and each load event redraws. Refresh
 * sizes a list of pooled scroll proxies to the entry count and passes them to ScrollItemHelper,
 * which also runs on every momentum move.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Parameters;

public class LadderRankPage : MonoBehaviour 
{
	public GameObject 			template;
	public UIScrollView 		scrollview;	
	public LadderRankItem	localRankItem;
	
	/// <summary>
	/// Holds proxies released when the board shrinks, for reuse when it grows.
	/// </summary>
	ObjectPool<ScrollItemProxy<LadderRankItem>> mTargetPool = new ObjectPool<ScrollItemProxy<LadderRankItem>> (0);

	List<ScrollItemProxy<LadderRankItem>> mTargets = new List<ScrollItemProxy<LadderRankItem>> ();
	
	readonly Vector2 mTargetItemSize = new Vector2(814.0f, 160.0f);
	ScrollItemHelper<LadderRankItem> updateHelper;
	
	const int mCol = 1 ;
	const int mRow = 8;
	
	/// <summary>
	/// Seconds between leaderboard reloads.
	/// </summary>
	float updateInterval = 300.0f;
	float ticks = 0.0f;
	
	void Start(){
		LadderRankItem.SetTemplate (template);
		
		updateHelper = new ScrollItemHelper<LadderRankItem>(scrollview);
		scrollview.onMomentumMove = OnScrollViewMomentumMove;
		
		ServerUtils.LeaderboardLoad (LeaderboardType.LadderPoint);
		
		Events.Subscribe (EventEnum.LeaderboardLoad, OnLeaderboardLoad);

		Refresh ();
	}

	void Update(){
		ticks += Time.deltaTime;
		if (ticks > updateInterval) {
			ticks = 0.0f;
			ServerUtils.LeaderboardLoad (LeaderboardType.LadderPoint);
		}
	}

	void Refresh()
	{
		Leaderboard list = LeaderboardManager.Get(LeaderboardType.LadderPoint);
		
		List<LeaderBoardEntry> 		EntryList = new List<LeaderBoardEntry>(list.EntryList);
		
		LeaderBoardEntry entryData = null;
		
		// There is no break, so if the account appears more than once, the last match wins.
		for(int i = 0; i < EntryList.Count; i++)
		{
			if(EntryList [i].mAccountID == LocalAccount.Data.mAccountID)
			{
				entryData = EntryList [i];
			}
		}
    
		// When the player is not on the board, builds an unranked entry from local data and packs
		// the score the way LadderRankItem reads it. Point 7 with rounddown and no grand packs to
		// 30.
		if(entryData == null)
		{
			entryData = new LeaderBoardEntry ();
			entryData.mAccountID = LocalAccount.Data.mAccountID;
			entryData.mName = LocalAccount.Data.mName;
			entryData.mRank = 0;
			entryData.mLevel = LocalAccount.Data.mLevel;
			entryData.mAvatar = LocalAccount.Data.mAvatar;

			entryData.mScore = ((LocalLadder.Data.mPoint << 2) | ((LocalLadder.Data.mRoundDown == true) ? 1 : 0) << 1 | ((LocalLadder.Data.mGrand == true) ? 1 : 0));

			entryData.mBlueVip = LocalAccount.Data.mBluevip;
		}
		
		localRankItem.SetData(entryData);
		

		// A positive delta allocates proxies; a negative one releases them from the front until
		// the counts match.
		int delta = EntryList.Count - mTargets.Count;
		
		for(int i = 0; i < delta; ++i)
		{
			var target = mTargetPool.Allocate();
			target.Parent = scrollview.transform;
			mTargets.Add(target);
		}
		
		if(delta < 0)
		{
			for(int i = 0; i < -delta; ++i)
			{
				mTargets[0].Reset();
				mTargetPool.Release(mTargets[0]);
				mTargets.RemoveAt(0);
			}
		}

		for (int i = 0; i < mTargets.Count; i++)
		{
			mTargets [i].Data = EntryList [i];
		}

		updateHelper.Update(mTargets, mTargetItemSize, mRow, mCol, true, true, true);
	}
	
	void OnScrollViewMomentumMove()
	{
		updateHelper.Update(mTargets, mTargetItemSize, mRow, mCol, false, false, false);
	}
	
	void OnLeaderboardLoad()
	{
		Refresh();
	}
}
