/*
 * Mirrors Deathmatch.score into two remaining-count labels and fill bars, one for the local side
 * and one for the opponent. Update polls the scores each frame and refreshes on any change, and
 * kickoff forces a refresh. Bloom textures turn on once a bar is over 0.69 full and are turned off
 * at game end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//using Events = Networked.Events;


public class DeathmatchUI : MonoBehaviour 
{
	const float	effectCutoff0 = 0.51f;
	const float	effectCutoff1 = 0.79f;
	const float	effectBorder = 25;
	const int	numRemainToWarn = 3;

	public UILabel		ownLabel;
	public UILabel		oppoLabel;

	public Transform	ownProgressRoot;
	public Transform	oppoProgressRoot;

	public UISprite		ownProgress;
	public UISprite		oppoProgress;
	public UISprite		ownProgress2;
	public UISprite		oppoProgress2;
	public UITexture	ownBloom;
	public UITexture	oppoBloom;

	/// <summary>
	/// Score index of the local side, resolved on the first refresh from team number minus one
	/// (team 1 gives 0), or 0 without a controlled player.
	/// </summary>
	int		mTeam = -1;
	int[]		mScore = new int[2];

	void Start()
	{
		ownProgress2.GetComponent<UIWidget>().alpha = 0;
		oppoProgress2.GetComponent<UIWidget>().alpha = 0;

		Events.Subscribe(EventEnum.Kickoff, OnKickoff);
		Events.Subscribe(EventEnum.GameEnd, OnGameEnd);

		ownBloom.enabled = false;
		oppoBloom.enabled = false;

		if (LocalGuide.Instance.CheckGuide("DeathMatch"))
		{
			LocalGuide.Instance.BeginGuide();
		}
	}

	void Update()
	{
		if (Deathmatch.score[0] != mScore[0] || Deathmatch.score[1] != mScore[1])
		{
			RefreshScore();
		}
	}

	void OnKickoff()
	{
		RefreshScore();
	}

	void OnGameEnd()
	{
		ownBloom.enabled = false;
		oppoBloom.enabled = false;
	}

	public void OnButtonScoreboard()
	{
		if (Defines.TouchControl)
		{
			Scoreboard.Show(false);
		}
	}

	void RefreshScore()
	{
		if (mTeam == -1)
		{
			if (Player.controlled != null)
			{
				mTeam = Player.controlled.generalInfo.mTeam - 1;
			}
			else
			{
				mTeam = 0;
			}
		}

		for (int i = 0; i < 2; ++i)
		{
			// Plays once when a side's value falls from above 3 to 3 or less: "winning" for the
			// other side's index, "losing" for the local one.
			if (mScore[i] > numRemainToWarn && Deathmatch.score[i] <= numRemainToWarn)
			{
				SoundEffect.Play(SfxLibrary.Get( i != mTeam ? "winning" : "losing" ), Player.controlled.playerID);
			}
		}
		mScore[0] = Deathmatch.score[0];
		mScore[1] = Deathmatch.score[1];
		// Each side's remaining count is the maximum minus the other side's score; e.g. max 30 and
		// opponent score 12 give own 18/30 and a fill of 0.6.
		int	ownRemain = Deathmatch.maxScore - mScore[1 - mTeam];
		int	oppoRemain = Deathmatch.maxScore - mScore[mTeam];
		float	ownData = Mathf.Clamp01((float)ownRemain / (float)Deathmatch.maxScore);
		float	oppoData = Mathf.Clamp01((float)oppoRemain / (float)Deathmatch.maxScore);

		// Labels floor at 0, while the fill is clamped separately.
		ownLabel.text = GameUtility.Bold(Mathf.Max(0, ownRemain).ToString() + "/" + Deathmatch.maxScore.ToString());
		oppoLabel.text = GameUtility.Bold(Mathf.Max(0, oppoRemain).ToString() + "/" + Deathmatch.maxScore.ToString());

		ownProgress.fillAmount = ownData;
		oppoProgress.fillAmount = oppoData;
		if (ownData > 0.69f)
		{
			ownBloom.enabled = true;
		}
		if (oppoData > 0.69f)
		{
			oppoBloom.enabled = true;
		}

		// Bloom width is its two borders, less 2 × 25, plus the filled part of the bar's width.
		ownBloom.width = (int)(ownBloom.border.x + ownBloom.border.z - effectBorder * 2 + ownData * (float)ownProgress.width);
		oppoBloom.width = (int)(oppoBloom.border.x + oppoBloom.border.z - effectBorder * 2 + oppoData * (float)oppoProgress.width);
	}

	IEnumerable	TakeDamageEffect(Transform root, UISprite progress1, UISprite progress2)
	{
		progress2.fillAmount = progress1.fillAmount;
		progress2.GetComponent<UIWidget>().alpha = 1;

		yield return CoroutineUtils.Wait(0.3f);

		TweenAlpha.Begin(progress2.gameObject, 0.3f, 0.0f);
	}
}
