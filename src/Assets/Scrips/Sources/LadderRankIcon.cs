/*
 * Renders a ladder rank badge and animates its move from one point total to another. SetPoint or
 * SetLevel draws a static state: the segment sprite, a grade sprite below level 20 and the
 * localized name. SetPoint also calls SetStar, which shows either one of three star rows or a
 * single top star with a count. Changing clears earlier effects and queues ChangingState, which
 * twinkles the lit stars and then walks the points one step at a time with promote, demote,
 * star-gain or star-loss effects. SetStar leaves mStars and mStarCount for Twinkle and
 * ChangingState to read, so SetPoint is called before Changing, as LadderSettlement does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
public class LadderRankIcon : MonoBehaviour
{
	public UISprite Icon	;
	public UISprite Grade	;
	public UISprite StarTop	;
	public UISprite[] Star3 = new UISprite[3];
	public UISprite[] Star4 = new UISprite[4];
	public UISprite[] Star5 = new UISprite[5];
	public UILabel TopStarNum	;
	public UILabel RankName		;
	
	/// <summary>
	/// Effect objects spawned by Twinkle and ChangingState; Changing and RemoveEffect destroy them
	/// and clear the list.
	/// </summary>
	List<GameObject> mEffects = new List <GameObject>();
	
	int 		mPoint		;
	bool		mRounddown	;
	LadderTable.Data mLadderData;

	/// <summary>
	/// Points above the current level's requirement, which is the number of lit stars; set by
	/// SetStar.
	/// </summary>
	int			mStarCount;
	/// <summary>
	/// The star row (Star3, Star4 or Star5) picked by the last SetStar call below level 20.
	/// </summary>
	UISprite[]	mStars;

	/// <summary>
	/// Draws the badge for a point total. With grand set and the total at level 20, the icon and
	/// name come from level 21, while the grade stays hidden and the stars still follow level 20.
	/// </summary>
	public void SetPoint(int point, bool rounddown, bool grand)
	{
		mPoint 		= point;
		mRounddown	= rounddown;

		mLadderData = LadderTable.GetWithPoints(mPoint, mRounddown);
		
		SetStar(mPoint, mRounddown);

		// Levels from 20 up carry no grade sprite.
		if (mLadderData.mLevel < 20)
		{
			Grade.gameObject.SetActive(true);
			Grade.spriteName = mLadderData.mGrade.ToString();
		}
		else
		{
			Grade.gameObject.SetActive(false);
		}

		// support for show the grand icon
		if (grand && mLadderData.mLevel == 20)
		{
			var ladderData = LadderTable.Get(21);
			Icon.spriteName = "segment_" + ladderData.mSegment;
			RankName.text = Localization2.GetBold("ladder_" + ladderData.mLevel);
		}
		else
		{
			Icon.spriteName = "segment_" + mLadderData.mSegment;
			RankName.text = Localization2.GetBold("ladder_" + mLadderData.mLevel);
		}
	}
	
	/// <summary>
	/// Lights stars for a point total. Below level 20 the row size is the gap to the next level's
	/// requirement. With requirements 10 and 14 and point 12, the gap is 4, so the Star4 row shows
	/// with its first two stars lit. Any gap other than 3 or 4 uses the Star5 row. From level 20 up
	/// the rows hide and the top star shows the surplus as text, e.g. "X 7".
	/// </summary>
	void SetStar(int point, bool rounddown)
	{
		var ladderData1 = LadderTable.GetWithPoints(point, rounddown);
		mStarCount = point - ladderData1.mRequirement;

		if (ladderData1.mLevel < 20)
		{
			var ladderData2 	= LadderTable.Get(ladderData1.mLevel + 1);
			int numStarForLv	= ladderData2.mRequirement - ladderData1.mRequirement;

			Star3[0].transform.parent.gameObject.SetActive(numStarForLv == 3);
			Star4[0].transform.parent.gameObject.SetActive(numStarForLv == 4);
			Star5[0].transform.parent.gameObject.SetActive(numStarForLv == 5);
			StarTop.transform.parent.gameObject.SetActive(false);
			TopStarNum.gameObject.SetActive(false);
			
			if (numStarForLv == 3)
			{
				mStars = Star3;
			}
			else if (numStarForLv == 4)
			{
				mStars = Star4;
			}
			else
			{
				mStars = Star5;
			}

			for(int i = 0; i < mStars.Length; ++ i)
			{
				mStars[i].gameObject.SetActive(i < mStarCount);
			}
		}
		else
		{
			Star3[0].transform.parent.gameObject.SetActive(false);
			Star4[0].transform.parent.gameObject.SetActive(false);
			Star5[0].transform.parent.gameObject.SetActive(false);

			StarTop.transform.parent.gameObject.SetActive(true);
			TopStarNum.gameObject.SetActive(true);

			TopStarNum.text = "X " + mStarCount;
		}
	}
	
	/// <summary>
	/// Plays a twinkle on each lit star, 0.3 s apart, then waits 0.2 s. When the top star is
	/// showing, only the final wait runs.
	/// </summary>
	public IEnumerable Twinkle()
	{
		if (StarTop.transform.parent.gameObject.activeSelf == false)
		{
			for(int i = 0; i < mStarCount && i < mStars.Length; ++ i)
			{
				var effectTwinkle = UIEffect.Play("ladder_star_twinkle", false, true);
				// Converts the star's world position into Icon's local space.
				effectTwinkle.transform.localPosition = Icon.transform.InverseTransformPoint(mStars[i].transform.position);
				mEffects.Add(effectTwinkle);
				
				yield return CoroutineUtils.Wait(0.3f);
			}
		}
		yield return CoroutineUtils.Wait(0.2f);
	}

	/// <summary>
	/// Destroys effects left from earlier runs before queuing the animation on this object under
	/// the name "Changing".
	/// </summary>
	public void Changing(int newPoint, bool newRounddown)
	{
		foreach(var effect in mEffects)
		{
			GameObject.DestroyImmediate(effect);
		}
		mEffects.Clear();
		Coroutines.Append(gameObject, ChangingState(newPoint, newRounddown), "Changing", 0);
	}
	
	/// <summary>
	/// Starts from mPoint and mRounddown as set by SetPoint. The loop ends when point equals
	/// newPoint, so an equal target skips it.
	/// </summary>
	public IEnumerable ChangingState(int newPoint, bool newRounddown)
	{
		// Twinkle before changing
		yield return Twinkle();
		
		// Clamps the step to one point. From 5 to 8, delta is 1 and the loop visits 6, 7 and 8;
		// from 5 to 3, delta is -1.
		int delta = newPoint - mPoint;
		if (delta > 1)
		{
			delta = 1;
		}
		else if (delta < -1)
		{
			delta = -1;
		}

		bool rounddown = mRounddown;
		for( int point = mPoint; point != newPoint; )
		{
			var ladderData1 = LadderTable.GetWithPoints(point, rounddown);

			point += delta;
			// After the first step the rounddown flag follows the direction: true when rising,
			// false when falling.
			rounddown = (delta > 0) ? true : false;

			var ladderData2 = LadderTable.GetWithPoints(point, rounddown);
			
			// level changed
			if (ladderData2.mLevel > ladderData1.mLevel)
			{
				// Shrinks the icon for 0.3 s so the sprite swap happens while it is small.
				TweenScale.Begin(Icon.gameObject, 0.3f, Vector3.one * 0.1f);
				
				yield return CoroutineUtils.Wait(0.3f);
				
				// promote effect
				var effectPromote = UIEffect.Play("ladder_promote", false, true);
				// This is Icon's own origin, so the effect sits at the icon's origin.
				effectPromote.transform.localPosition =  Icon.transform.InverseTransformPoint(Icon.transform.position);
				mEffects.Add(effectPromote);
				
				Icon.spriteName = "segment_" + ladderData2.mSegment;
				RankName.text = Localization2.GetBold(ladderData2.mNameKey);

				if (ladderData2.mLevel < 20)
				{
					Grade.gameObject.SetActive(true);
					Grade.spriteName = ladderData2.mGrade.ToString();
				}
				else
				{
					Grade.gameObject.SetActive(false);
				}

				// Redraws the stars for the point before this step, with the flag inverted. The
				// direction branch below then animates the star change from this state and
				// refreshes again.
				SetStar(point - delta, !rounddown);

				// Pops the icon from 1.3x back to normal scale.
				Icon.transform.localScale = Vector3.one * 1.3f;
				TweenScale.Begin(Icon.gameObject, 0.3f, Vector3.one);
				
				yield return CoroutineUtils.Wait(0.4f);
			}
			// level changed
			else if (ladderData2.mLevel < ladderData1.mLevel)
			{
				// Fades the icon to alpha 0.1 during the 1.5 s demote effect; its colour is set
				// back to white after the swap.
				TweenAlpha.Begin(Icon.gameObject, 0.5f, 0.1f);

				// demote effect
				var effectDemote = UIEffect.Play("ladder_demote", false, true);
				effectDemote.transform.localPosition =  Icon.transform.InverseTransformPoint(Icon.transform.position);
				mEffects.Add(effectDemote);

				yield return CoroutineUtils.Wait(1.5f);

				Icon.spriteName = "segment_" + ladderData2.mSegment;
				RankName.text 	= Localization2.GetBold(ladderData2.mNameKey);

				if (ladderData2.mLevel < 20)
				{
					Grade.gameObject.SetActive(true);
					Grade.spriteName = ladderData2.mGrade.ToString();
				}
				else
				{
					Grade.gameObject.SetActive(false);
				}

				SetStar(point - delta, !rounddown);

				Icon.GetComponent<UIWidget>().color = Color.white;

				Icon.transform.localScale = Vector3.one * 1.3f;
				TweenScale.Begin(Icon.gameObject, 0.3f, Vector3.one);

				yield return CoroutineUtils.Wait(0.4f);

				// Replays the twinkle on the redrawn stars.
				yield return Twinkle();
			}

			if (delta > 0)
			{
				// Refreshes first so that mStarCount - 1 indexes the star just gained.
				SetStar(point, rounddown); 

				if (ladderData2.mLevel < 20)
				{
					// Below level 20 the new star pops from 2.5x scale; at level 20 and up the top
					// star does instead.
					mStars[mStarCount - 1].transform.localScale = Vector3.one * 2.5f;
					TweenScale.Begin(mStars[mStarCount - 1].gameObject, 0.2f, Vector3.one);

					var effectMagic = UIEffect.Play("ladder_star_add", false, true);
					effectMagic.transform.localPosition =  Icon.transform.InverseTransformPoint(mStars[mStarCount - 1].transform.position);
					mEffects.Add(effectMagic);
				}
				else
				{
					StarTop.transform.localScale = Vector3.one * 2.5f;
					TweenScale.Begin(StarTop.gameObject, 0.4f, Vector3.one);
					
					var effectMagic = UIEffect.Play("ladder_star_add", false, true);
					effectMagic.transform.localPosition =  Icon.transform.InverseTransformPoint(StarTop.transform.position);
					mEffects.Add(effectMagic);
				}
                
				yield return CoroutineUtils.Wait(0.5f);
			}
			else
			{
                // Star effect when the star losts
				if (ladderData2.mLevel < 20)		
				{
					var effectLose = UIEffect.Play("ladder_star_lose", false, true);
					// mStarCount still holds the count from before this step, so this targets the
					// star about to go out.
					effectLose.transform.localPosition =  Icon.transform.InverseTransformPoint(mStars[mStarCount - 1].transform.position);
					mEffects.Add(effectLose);

					// hide one star in case of the next point has one star more than the current point
					{
						TweenAlpha.Begin(mStars[mStarCount - 1].gameObject, 0.3f, 0.1f);
					}

					yield return CoroutineUtils.Wait(0.3f);

					// Restores full colour after the fade; the SetStar call below then decides
					// which stars stay visible.
					mStars[mStarCount - 1].GetComponent<UIWidget>().color = Color.white;
				}
				else
				{
					var effectLose = UIEffect.Play("ladder_star_lose", false, true);
					effectLose.transform.localPosition =  Icon.transform.InverseTransformPoint(StarTop.transform.position);
					mEffects.Add(effectLose);

					// hide one star in case of the next point has one star more than the current point
					{
						TweenAlpha.Begin(StarTop.gameObject, 0.3f, 0.1f);
					}
					
					yield return CoroutineUtils.Wait(0.3f);

					StarTop.GetComponent<UIWidget>().color = Color.white;
				}

				// refresh again after the star lost or gain effect is finished
				SetStar(point, rounddown);
			}
		}

		yield return 0;
	}

	/// <summary>
	/// Draws the icon, grade and name straight from a level number, leaving the stars and stored
	/// points untouched.
	/// </summary>
	public void SetLevel(short level)
	{
		mLadderData = LadderTable.Get(level);

		if (mLadderData.mLevel < 20)
		{
			Grade.gameObject.SetActive(true);
			Grade.spriteName = mLadderData.mGrade.ToString();
		}
		else
		{
			Grade.gameObject.SetActive(false);
		}

		Icon.spriteName = "segment_" + mLadderData.mSegment;
		RankName.text = Localization2.GetBold("ladder_" + mLadderData.mLevel);
	}

	/// <summary>
	/// Destroys any spawned effects; LadderSettlement calls this before removing itself.
	/// </summary>
	public void RemoveEffect()
	{
		foreach(var effect in mEffects)
		{
			GameObject.DestroyImmediate(effect);
		}
		mEffects.Clear();
	}
}
