/*
 * Drives the personal half of the post-match report: the local player's eight statistics, up to
 * four medals earned against teammates, and animations of the experience bar and the
 * remaining-experience label. Start copies level and experience values from ReportPanel3.instance
 * into fields, fills the labels and queues the medal effects. The first Update then queues the two
 * experience coroutines, and every Update advances the medal pop-in timers. On a level-up the
 * buttons stay disabled until the bar animation finishes. OnDisable cuts the medal pop-ins short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RP3Personal : MonoBehaviour
{
	/// <summary>
	/// Per-medal pop-in state. mTimeDelay counts down each frame, and mBegan flips once when it
	/// reaches zero; after that, DoMedalSpriteAnimation leaves the item alone.
	/// </summary>
	public class MedalAnimationItem
	{
		public bool mBegan;
		public float mTimeDelay;
		
		public GameObject mEffect;
		public UISprite mMedalSpr;
	}
	
	//Controls
	public UILabel pPlayerNameLabel;
	public UILabel[] pAttributeValues;
	/// <summary>
	/// Only the first four slots receive medals (Eliminations, Kills, Output, Hits), matching the
	/// four calls in SetAllMedals; each medal has a gold highlight at the same index.
	/// </summary>
	public UISprite[] pMedalSprites;
	public UISprite[] pGoldMedalHighlights;
	public UILabel pCurrentLvLabel;
	public UILabel pNextLvLabel;
	public UILabel pExpLabel;
	public UISprite pExpProgressBg;
	public UISprite pExpProgerssFg;
	public UILabel pExpLeftLabel;
	public UIButton2 pSwitchBtn;
	public UIButton2 pGoOnBtn;
	
	//Animation
	private bool mAnimationExcuted = false;

	/// <summary>
	/// Origin values are the level and experience before the match, current values after it;
	/// comparing the two levels picks the level-up or level-stay animation.
	/// </summary>
	private short mPlayerOrginLevel;
	private long mPlayerOrginExp;
	private short mPlayerCurrentLevel;
	private long mPlayerCurrentExp;
	
	/// <summary>
	/// Either entry may be null when UserUpgradeTable has no row for that level; the animations
	/// then show a full bar instead of progress toward a next threshold.
	/// </summary>
	private UserUpgradeTable.Data mPlayerOriginLvData;
	private UserUpgradeTable.Data mPlayerCurrentLvData;
	
	//Medal animation
	private bool mMedalAnimated = false;
	/// <summary>
	/// One item per awarded medal; both DoMedalSpriteAnimation and ForceEndMedalAnimation walk this
	/// list.
	/// </summary>
	private List<MedalAnimationItem> mMAItems = new List<MedalAnimationItem>();
	
	//Constant
	private const float mProgressDuration = 2.7f;
	
	void Start()
	{
		Init();
		
		SetAttributeValues();
		
		SetAllMedals();
		
		// Buttons start enabled only when the level is unchanged; on a level-up, LevelUp enables
		// them after its animation, so they stay off for its whole length.
		SetAllButtonsEnable(mPlayerCurrentLevel == mPlayerOrginLevel);
	}
	
	void Update()
	{
		//Excute animation once
		if(mAnimationExcuted == false)
		{
			// The flag is set before appending, so the two coroutines are queued just once, on the
			// first frame after Start.
			mAnimationExcuted = true;
			
			//Play player exp animation
			Coroutines.Append(gameObject, PlayerExpRewardAnimation(), "PlayerExpRewardAnimation", 1);
			Coroutines.Append(gameObject, ExpLeftProgress(), "ExpLeftProgress", 2);
		}
		
		// Runs every frame but returns at once after all medal items have begun or
		// ForceEndMedalAnimation has run.
		DoMedalSpriteAnimation();
	}
	
	void OnDisable()
	{
		// Switching to the team view deactivates this container and lands here, restoring medal
		// scales and destroying effects. Start does not run again on re-activation, so the pop-ins
		// are not replayed.
		ForceEndMedalAnimation();
	}
	
	private void Init()
	{
		pPlayerNameLabel.text = ReportPanel3.instance.LocalPlayer.mName;
		
		//Animation
		mAnimationExcuted = false;
		mMedalAnimated = false;
		
		mPlayerOrginLevel = ReportPanel3.instance.PlayerOrginLevel;
		mPlayerOrginExp = ReportPanel3.instance.PlayerOrginExp;
		
		mPlayerCurrentLevel = ReportPanel3.instance.PlayerCurrentLevel;
		mPlayerCurrentExp = ReportPanel3.instance.PlayerCurrentExp;
		
		mPlayerOriginLvData = UserUpgradeTable.Get(mPlayerOrginLevel);
		mPlayerCurrentLvData = UserUpgradeTable.Get(mPlayerCurrentLevel);
	}
	
	private void SetAllButtonsEnable(bool enable)
	{
		pSwitchBtn.isEnabled = enable;
		pGoOnBtn.isEnabled = enable;
	}
	
	private void SetAttributeValues()
	{
		GameReport.Spreadsheet.Player player = ReportPanel3.instance.LocalPlayer;
		
		if(player != null)
		{
			short mEliminations = player.mEliminations;
			pAttributeValues[0].text = mEliminations.ToString();
			
			short mKills = player.mKills;
			pAttributeValues[1].text = mKills.ToString();
			
			int mOutput = player.mOutput;
			pAttributeValues[2].text = mOutput.ToString();
			
			short mHits = player.mHits;
			short mShots = player.mShots;
			pAttributeValues[3].text = mHits.ToString();
			// Slot 4 shows accuracy; zero shots would divide by zero, so it shows 0%. For example,
			// 7 hits of 20 shots gives 0.35 * 100 = 35, shown as 35%. The int cast truncates, so 2
			// of 3 shows 66%.
			if (mShots == 0)
			{
				pAttributeValues[4].text = "0%";
			}
			else
			{
				pAttributeValues[4].text = ((int)(((float)mHits / mShots) * 100)).ToString() + "%";
			}
			
			int mTaken = player.mTaken;
			pAttributeValues[5].text = mTaken.ToString();
			
			short mAlive = player.mAlive;
			pAttributeValues[6].text = mAlive.ToString();
			
			short mUltimateKills = player.mUltimateKills;
			pAttributeValues[7].text = mUltimateKills.ToString();
		}
	}
	
	private void SetAllMedals()
	{
		// Only these four attributes earn medals; the other four values are shown without one.
		RP3HornorPanel.MedalCategories type = GetMedalCategorieOfAttribute(RP3HornorPanel.AttributeType.Eliminations);
		SetOneMedal(0, type);
		
		type = GetMedalCategorieOfAttribute(RP3HornorPanel.AttributeType.Kills);
		SetOneMedal(1, type);
		
		type = GetMedalCategorieOfAttribute(RP3HornorPanel.AttributeType.Output);
		SetOneMedal(2, type);
		
		type = GetMedalCategorieOfAttribute(RP3HornorPanel.AttributeType.Hits);
		SetOneMedal(3, type);
	}
	
	private RP3HornorPanel.MedalCategories GetMedalCategorieOfAttribute(RP3HornorPanel.AttributeType type)
	{
		// Requires at least one team member, since the top value is read from index 0 of the
		// descending list.
		List<RP3HornorPanel.AttrPlayer> sortPlayers = RP3HornorPanel.SortTeamMembersByAttribute(type);
		int topAttributeValue = sortPlayers[0].mCurrentAttribute;
		
		int curAttributeValue = 0;
		foreach(RP3HornorPanel.AttrPlayer ap in sortPlayers)
		{
			// If the local player is not in the team list, the value stays 0 and the result is
			// None.
			if(ap.mPlayer.mAccountID == ReportPanel3.instance.LocalPlayer.mAccountID)
			{
				curAttributeValue = ap.mCurrentAttribute;
				break;
			}
		}
		
		// Matching the top value wins gold even when shared, but a top value of 0 never does, so a
		// team where everyone has 0 gets no medal.
		if(curAttributeValue == topAttributeValue && topAttributeValue != 0)
		{
			return RP3HornorPanel.MedalCategories.Gold;
		}
		
		if(curAttributeValue == 0)
		{
			return RP3HornorPanel.MedalCategories.None;
		}
		
		// Dense ranking: rank starts at 1 and grows once for each distinct value above the
		// player's, with temp holding the last counted value so tied values above count once. For
		// example, sorted values 9, 9, 7, 5, 5 with the player at 5 count 9 and then 7, giving
		// rank 3 and Bronze. The loop stops once rank passes 3.
		int rank = 1;
		int temp = curAttributeValue;
		foreach(RP3HornorPanel.AttrPlayer ap in sortPlayers)
		{
			if(ap.mCurrentAttribute > curAttributeValue && ap.mCurrentAttribute != temp)
			{
				temp = ap.mCurrentAttribute;
				rank ++;
			}
			
			if(rank > 3)
				break;
		}
		
		if(rank == 1)
		{
			return RP3HornorPanel.MedalCategories.Gold;
		}
		else if(rank == 2)
		{
			return RP3HornorPanel.MedalCategories.Silver;
		}
		else if(rank == 3)
		{
			return RP3HornorPanel.MedalCategories.Bronze;
		}
		
		return RP3HornorPanel.MedalCategories.None;
	}
	
	private void SetOneMedal(int index, RP3HornorPanel.MedalCategories medalType)
	{
		pMedalSprites[index].spriteName = RP3HornorPanel.GetSpriteNameByMedalCategorie(medalType);
		// The highlight is shown for gold and hidden for every other category.
		pGoldMedalHighlights[index].gameObject.SetActive(medalType == RP3HornorPanel.MedalCategories.Gold);
		
		//Play Animation
		GameObject medalEffect = null;
		if(medalType == RP3HornorPanel.MedalCategories.Gold)
		{
			medalEffect = UIEffect.Play("game_stats_rank_2", true, true);
		}
		if(medalType == RP3HornorPanel.MedalCategories.Silver)
		{
			medalEffect = UIEffect.Play("game_stats_rank_1", true, true);
		}
		if(medalType == RP3HornorPanel.MedalCategories.Bronze)
		{
			medalEffect = UIEffect.Play("game_stats_rank_0", true, true);
		}
		
		if(medalEffect != null)
		{
			// Converts the medal sprite's world position into this panel's local space and uses it
			// as the effect's local position.
			medalEffect.transform.localPosition = transform.InverseTransformPoint(pMedalSprites[index].transform.position);
			
			// The 8-second destroy is scheduled whether or not the pop-in has begun;
			// ForceEndMedalAnimation can destroy the effect sooner.
			Destroy(medalEffect, 8.0f);
			
			MedalAnimationItem mai = new MedalAnimationItem();
			mai.mBegan = false;
			// Staggers pop-ins by slot: slot 0 starts after 0.5 s and slot 3 after 2.0 s. A None
			// medal creates no effect, so it gets no item.
			mai.mTimeDelay = (index + 1) * 0.5f;
			
			mai.mEffect = medalEffect;
			mai.mMedalSpr = pMedalSprites[index];
			
			mMAItems.Add(mai);
		}
	}
	
	private void DoMedalSpriteAnimation()
	{
		if(mMedalAnimated == true)
			return;
		
		// The all-begun check runs before this frame's countdowns, so mMedalAnimated turns true
		// one frame after the last item starts; with no items, it is true on the first call.
		bool flag = true;
		foreach(MedalAnimationItem mai in mMAItems)
		{
			flag &= mai.mBegan;
		}
		mMedalAnimated = flag;
		
		foreach(MedalAnimationItem mai in mMAItems)
		{
			if(mai.mBegan == false)
			{
				// Counts down with RealTime.deltaTime, whereas the experience coroutines advance
				// with Time.deltaTime.
				mai.mTimeDelay -= RealTime.deltaTime;
				if(mai.mTimeDelay <= 0)
				{
					SoundEffect.Play(SfxLibrary.Get("gold_medal"));
					
					mai.mBegan = true;
					// The sprite jumps to ten times its size before OscillateScale.Begin is given
					// Vector3.one and Vector3.zero; the effect becomes active in the same frame.
					mai.mMedalSpr.transform.localScale = Vector3.one * 10;
					OscillateScale.Begin(mai.mMedalSpr.gameObject, Vector3.one, Vector3.zero);
					
					mai.mEffect.SetActive(true);
				}
			}
		}
	}
	
	private void ForceEndMedalAnimation()
	{
		mMedalAnimated = true;
		foreach(MedalAnimationItem mai in mMAItems)
		{
			mai.mMedalSpr.transform.localScale = Vector3.one;
			// Destroys each effect immediately instead of waiting for its pending 8-second
			// Destroy.
			DestroyImmediate(mai.mEffect);
		}
	}
	
	private IEnumerable PlayerExpRewardAnimation()
	{
		// Starts from the pre-match bar and labels and switches off the TweenAlpha blink before
		// any animation runs.
		SetOrginLvState();
		
		SoundEffect.Play(SfxLibrary.Get("exp_gain"));
		
		// The two level comparisons choose which bar animation is played.
		if(mPlayerCurrentLevel > mPlayerOrginLevel)
		{
			yield return LevelUp();
		}
		
		if(mPlayerCurrentLevel == mPlayerOrginLevel)
		{
			yield return LevelStay();
		}
		
		yield return 0;
	}
	
	private void SetOrginLvState()
	{
		pCurrentLvLabel.text = string.Format(Localization2.Get("report_current_lv"), mPlayerOrginLevel);
		if(mPlayerOriginLvData != null)
		{
			pNextLvLabel.text = string.Format(Localization2.Get("report_next_lv"), mPlayerOrginLevel + 1);
			pExpLabel.text = string.Format("{0}/{1}", mPlayerOrginExp, mPlayerOriginLvData.mExp);
			
			int maxWidth = pExpProgressBg.width;
			// For example, 300 of 1000 experience on a 400-wide background gives a 120-wide fill.
			float percent = (float)mPlayerOrginExp / (float)mPlayerOriginLvData.mExp;
				
			pExpProgerssFg.width = (int)(maxWidth * percent);
		}
		else
		{
			// With no table row for the origin level there is no next threshold, so the bar is
			// drawn full and both texts are left empty.
			pNextLvLabel.text = string.Empty;
			pExpLabel.text = string.Empty;
			pExpProgerssFg.width = pExpProgressBg.width;
		}
		
		pExpProgressBg.GetComponent<TweenAlpha>().enabled = false;
	}
	
	private IEnumerable LevelUp()
	{
		// Null data for the new level: the old bar fills to full over the whole duration and stays
		// full, and both level labels show the new level.
		if(mPlayerCurrentLvData == null)
		{
			float oldPercent = (float)mPlayerOrginExp / (float)mPlayerOriginLvData.mExp;
			
			float curPercent = 1;
			float duration = 0;
			// Each bar loop runs for mProgressDuration seconds or a share of it. Mathf.Lerp clamps
			// t to 0..1, so an overshooting last frame stops at the target, and the lines after
			// the loop set the exact final values.
			while(duration < mProgressDuration)
			{
				duration += Time.deltaTime;
				float t = duration / mProgressDuration;
				
				float percent = Mathf.Lerp(oldPercent, curPercent, t);
				
				pExpProgerssFg.width = (int)(pExpProgressBg.width * percent);
				pExpLabel.text = string.Format("{0}/{1}", (long)(percent * mPlayerOriginLvData.mExp), mPlayerOriginLvData.mExp);
				
				yield return 0;
			}
			pExpProgerssFg.width = (int)(pExpProgressBg.width * curPercent);
			
			pExpLabel.text = string.Format("{0}/{1}", mPlayerOriginLvData.mExp, mPlayerOriginLvData.mExp);
			
			//Play Animation
			pExpProgressBg.GetComponent<TweenAlpha>().enabled = true;
			// The alpha blink runs for 0.4 s, then is disabled and the alpha reset.
			yield return CoroutineUtils.Wait(0.4f);
			
			pExpProgressBg.GetComponent<TweenAlpha>().enabled = false;
			pExpProgressBg.alpha = 255;
			
			pExpLabel.text = string.Format("{0}/{1}", mPlayerOriginLvData.mExp, mPlayerOriginLvData.mExp);
			pCurrentLvLabel.text = string.Format(Localization2.Get("report_current_lv"), mPlayerCurrentLevel);
			pNextLvLabel.text = string.Format(Localization2.Get("report_next_lv"), mPlayerCurrentLevel);
			pExpProgerssFg.width = pExpProgressBg.width;
			
			LevelUpRewardPanel.Show();
			
			SetAllButtonsEnable(true);

		}
		else
		{
			// Splits mProgressDuration in proportion to the experience in each phase. For example,
			// if the origin level needs 1000 and origin exp is 600 with new exp 200, the 400
			// remaining of a 600 total gives 400 * 2.7 / 600 = 1.8 s for the old bar and 200 * 2.7
			// / 600 = 0.9 s for the new one.
			float partProgressDuration = (mPlayerOriginLvData.mExp - mPlayerOrginExp) * mProgressDuration / (mPlayerOriginLvData.mExp - mPlayerOrginExp + mPlayerCurrentExp);
			
			float oldPercent = (float)mPlayerOrginExp / (float)mPlayerOriginLvData.mExp;
			
			float curPercent = 1;
			float duration = 0;
			while(duration < partProgressDuration)
			{
				duration += Time.deltaTime;
				float t = duration / partProgressDuration;
				
				float percent = Mathf.Lerp(oldPercent, curPercent, t);
				
				pExpProgerssFg.width = (int)(pExpProgressBg.width * percent);
				pExpLabel.text = string.Format("{0}/{1}", (long)(percent * mPlayerOriginLvData.mExp), mPlayerOriginLvData.mExp);
				
				yield return 0;
			}
			pExpProgerssFg.width = (int)(pExpProgressBg.width * curPercent);
			
			pExpLabel.text = string.Format("{0}/{1}", mPlayerOriginLvData.mExp, mPlayerOriginLvData.mExp);
			
			//Play Animation
			SoundEffect.Play(SfxLibrary.Get("player_level_up"));
			pExpProgressBg.GetComponent<TweenAlpha>().enabled = true;
			yield return CoroutineUtils.Wait(0.4f);
			
			pExpProgressBg.GetComponent<TweenAlpha>().enabled = false;
			pExpProgressBg.alpha = 255;
			
			// The bar resets to empty at the new level and then grows from 0 toward
			// mPlayerCurrentExp. Only the origin level's remainder and the current level's
			// progress are animated.
			pExpLabel.text = string.Format("{0}/{1}", 0, mPlayerCurrentLvData.mExp);
			pCurrentLvLabel.text = string.Format(Localization2.Get("report_current_lv"), mPlayerCurrentLevel);
			pNextLvLabel.text = string.Format(Localization2.Get("report_next_lv"), mPlayerCurrentLevel + 1);
			pExpProgerssFg.width = 0;
			
			oldPercent = 0;
			curPercent = (float)mPlayerCurrentExp / (float)mPlayerCurrentLvData.mExp;
			duration = 0;
			float curDuration = mPlayerCurrentExp * mProgressDuration / (mPlayerOriginLvData.mExp - mPlayerOrginExp + mPlayerCurrentExp);
			while(duration < curDuration)
			{
				duration += Time.deltaTime;
				float t = duration / curDuration;
				
				float percent = Mathf.Lerp(oldPercent, curPercent, t);
				
				pExpProgerssFg.width = (int)(pExpProgressBg.width * percent);
				pExpLabel.text = string.Format("{0}/{1}", (long)(percent * mPlayerCurrentLvData.mExp), mPlayerCurrentLvData.mExp);
				
				yield return 0;
			}
			pExpProgerssFg.width = (int)(pExpProgressBg.width * curPercent);
			pExpLabel.text = string.Format("{0}/{1}", mPlayerCurrentExp, mPlayerCurrentLvData.mExp);
			
			// The reward panel opens and the buttons are enabled only after both bar phases end.
			LevelUpRewardPanel.Show();
			
			SetAllButtonsEnable(true);
		}

		yield return 0;
	}
	
	private IEnumerable LevelStay()
	{
		// With no table row for this level, the bar is shown full and the label shows the previous
		// level's threshold as both numbers, so level minus one must have a row.
		if(mPlayerCurrentLvData == null)
		{
			//Keep level
			pCurrentLvLabel.text = string.Format(Localization2.Get("report_current_lv"), mPlayerCurrentLevel);
			pNextLvLabel.text = string.Format(Localization2.Get("report_next_lv"), mPlayerCurrentLevel);
			pExpProgerssFg.width = pExpProgressBg.width;
			
			long previousExp = UserUpgradeTable.Get((short)(mPlayerCurrentLevel - 1)).mExp;
			pExpLabel.text = string.Format("{0}/{1}", previousExp, previousExp);
		}
		else
		{
			//Keep level
			
			float oldPercent = (float)mPlayerOrginExp / (float)mPlayerCurrentLvData.mExp;
			// Both ends use the current level's threshold because the level did not change. For
			// example, 200 to 500 of 1000 animates the fill from 20% to 50%.
			float curPercent = (float)mPlayerCurrentExp / (float)mPlayerCurrentLvData.mExp;
			float duration = 0;
			while(duration < mProgressDuration)
			{
				duration += Time.deltaTime;
				float t = duration / mProgressDuration;
				
				float percent = Mathf.Lerp(oldPercent, curPercent, t);
				
				pExpProgerssFg.width = (int)(pExpProgressBg.width * percent);
				pExpLabel.text = string.Format("{0}/{1}", (long)(percent * mPlayerCurrentLvData.mExp), mPlayerCurrentLvData.mExp);
				
				yield return 0;
			}
			pExpProgerssFg.width = (int)(pExpProgressBg.width * curPercent);
			
			pExpLabel.text = string.Format("{0}/{1}", mPlayerCurrentExp, mPlayerCurrentLvData.mExp);
		}
		
		yield return 0;
	}
	
	private IEnumerable ExpLeftProgress()
	{
		// Queued as its own coroutine beside the bar animation. It counts the label from the
		// pre-match remaining experience to the post-match value over the same 2.7 s, casting the
		// float Lerp back to long for display.
		long orginExpLeft = ReportPanel3.instance.OrginLeftPlayerExp;
		long currentExpLeft = ReportPanel3.instance.CurrentLeftPlayerExp;
		
		pExpLeftLabel.text = string.Format(Localization2.Get("report_playerleftexp"), orginExpLeft);
		
		float duration = 0;
		while(duration < mProgressDuration)
		{
			duration += Time.deltaTime;
			float t = duration / mProgressDuration;
			
			float expLeft = Mathf.Lerp(orginExpLeft, currentExpLeft, t);
			pExpLeftLabel.text = string.Format(Localization2.Get("report_playerleftexp"), (long)expLeft);
			
			yield return 0;
		}
		// Sets the exact final value, since the last in-loop value came from a float.
		pExpLeftLabel.text = string.Format(Localization2.Get("report_playerleftexp"), currentExpLeft);
		
		yield return 0;
	}
}
