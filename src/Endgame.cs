/*
 * Plays the end-of-match sequence as one coroutine. It fades in the background and pops in a
 * victory, draw or defeat banner with sound. If the game report names an MVP, it slides in that
 * player's name and tank. It then loads the lobby and clears the platoon. The waits between steps
 * come from the inspector fields, and an input blocker stays up throughout. Setting blocked before
 * Start keeps the sequence from starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//using Events = Networked.Events;


public class Endgame : MonoBehaviour 
{
	/// <summary>
	/// When true at Start, the sequence is not queued.
	/// </summary>
	public static bool blocked = false;

	public GameObject	inputBlocker;

	[Header("background")]
	public float		backgroundWait;
	public UISprite		background;
	public float		backgroundWaitPost;

	[Header("banner")]
	public GameObject	bannerSection;
	public UILabel		bannerText;
	public GameObject	victoryDecor;
	public GameObject	drawDecor;
	public float		bannerWaitPost;
	public GameObject	defeatEffectTemplate;
	public float	ta;
	public float	tb;

	[Header("mvp")]
	public GameObject	mvpSection;
	public UILabel		mvpTitle;
	public UILabel		mvpTankName;
	public TankShowcasing	showcasing;
	public GameObject	mvpForeground;
	public UILabel		mvpCount;
	public float		mvpForegroundWait;
	public float		mvpWaitPost;
	public UISprite		mvpBg;

	void Start()
	{
		background.gameObject.SetActive(false);
		bannerSection.SetActive(false);
		mvpSection.SetActive(false);
		showcasing.Setup();

		// The gameplay camera controller is switched off for the whole end screen.
		CameraController.main.enabled = false;
		if (!blocked)
		{
			Coroutines.Append(gameObject, Process(), "Process", Coroutines.Option.canIterate);
		}
	}

	void Update()
	{
		if(blocked){ return; }

	}

	IEnumerable	Process()
	{
		inputBlocker.SetActive(true);

		bannerSection.SetActive(false);
		mvpSection.SetActive(false);
		background.gameObject.SetActive(true);
		// Remembers the inspector alpha, starts from 0, and tweens back to it over 0.5 s.
		float		oldAlpha = background.alpha;
		background.alpha = 0f;

		yield return CoroutineUtils.Wait(backgroundWait);
		TweenAlpha.Begin(background.gameObject, 0.5f, oldAlpha);
		yield return CoroutineUtils.Wait(backgroundWaitPost);

		bannerSection.SetActive(true);

		GameObject	effect = null;
		{
			// A missing report counts as winner 0, a draw; a missing controlled player counts as
			// team 1.
			short	winner = GameReport.Peek() != null ? GameReport.Peek().mWinner : (short)0;
			short	localTeam = Player.controlled != null ? Player.controlled.generalInfo.mTeam : (short)1;
			AudioClip	clip = null;
			// Victory plays a named UI effect, defeat instantiates its own template beside the
			// banner; either one is destroyed after bannerWaitPost.
			if (winner == localTeam)
			{
				effect = UIEffect.Play( "game_end_victory" );
				bannerText.text = Localization2.GetBoldAndItalic("userinfo_win");
				victoryDecor.SetActive( true );
				drawDecor.SetActive( false );

				clip = SfxLibrary.Get("result_victory");
			}
			else if (winner == 0)
			{
				bannerText.text = Localization2.GetBoldAndItalic("userinfo_draw");
				victoryDecor.SetActive( false );
				drawDecor.SetActive( true );

				clip = SfxLibrary.Get("result_defeat");
			}
			else
			{
				effect = Instantiate(defeatEffectTemplate) as GameObject;
				effect.transform.SetParent(bannerSection.transform.parent, false);
				bannerText.text = Localization2.GetBoldAndItalic("userinfo_lose");
				victoryDecor.SetActive( false );
				drawDecor.SetActive( false );

				clip = SfxLibrary.Get("result_defeat");
			}

			bannerSection.transform.localScale = Vector3.one * 5.0f;
			OscillateScale.Begin(bannerSection, Vector3.one, Vector3.zero);

			if (clip != null)
			{
				SoundEffect.Play(clip);
			}

			// Over 0.2 s the oscillation strength ramps from ta to tb, one step per frame.
			OscillateScale	oscillator = bannerSection.GetComponent<OscillateScale>();
			float	duration = 0f;
			while (duration < 0.2f)
			{
				duration += Time.deltaTime;
				float	t = duration / 0.2f;
				float	strength = Mathf.Lerp(ta, tb, t);
				oscillator.strength = strength;
				yield return 0;
			}
		}

		yield return CoroutineUtils.Wait(bannerWaitPost);

		if (effect != null)
		{
			Destroy(effect);
		}

		GameReport.Spreadsheet	sheet = GameReport.Peek();
		GameReport.Spreadsheet.Player mvpPlayer = null;
		if (sheet != null)
		{
			// Finds the report entry whose player ID equals sheet.mMvp; with several matches the
			// last one wins.
			foreach (GameReport.Spreadsheet.Player player in sheet.mPlayers)
			{
				if (player.mPlayerID == sheet.mMvp)
				{
					mvpPlayer = player;
				}
			}
		}
		if (mvpPlayer != null)
		{
			bannerSection.SetActive(false);
			mvpSection.SetActive(true);
			mvpForeground.SetActive(false);
			// The MVP background sprite is chosen by language.
			if (Localization2.language == "Chinese")
			{
				mvpBg.spriteName = "mvp底版";
			}
			else
			{
				mvpBg.spriteName = "mvp底版01";
			}

			short	tankKind = 21;
			short	exteriorKind = 0;

			if (mvpPlayer != null)
			{
				// For the local account the title shows its MVP count for the current mode in
				// green; account ID 0 takes a bot name by player ID.
				if (mvpPlayer.mAccountID == LocalAccount.Data.mAccountID)
				{
					mvpTitle.text = Localization2.GetBold("endgame_mvp_self");
					mvpCount.text = Localization2.GetBold("endgame_mvp_count").Replace("{0}", GameUtility.ColoredString(LocalStatistics.GetMode(Matchup.mode).mMVPs.ToString(), Color.green));
				}
				else
				{
					mvpTitle.text = mvpPlayer.mName;
					if (mvpPlayer.mAccountID == 0)
					{
						mvpTitle.text = BotName.Get(mvpPlayer.mPlayerID);
					}
					mvpCount.text = Localization2.GetBold("endgame_mvp_other");
				}

				Player	data = Player.Get(mvpPlayer.mPlayerID);

				// The showcased tank is the MVP's last vehicle and exterior kind.
				tankKind = data.lastVehicleKind;
				exteriorKind = data.lastExteriorKind;

				TankTable.Data tankData = TankTable.Get( tankKind );
				if( tankData != null )
				{
					mvpTankName.text = Localization2.GetBold( tankData.mNameKey );
				}
			}

			showcasing.RefreshByKind( tankKind, exteriorKind );

			// The title starts 2048 units to the left and springs back; the showcase starts 2048
			// units to the right.
			Vector3	local = mvpTitle.transform.localPosition;
			Vector3	right = local;
			right.x -= 2048f;
			mvpTitle.transform.localPosition = right;
			SpringPosition.Begin(mvpTitle.gameObject, local, 10);

			Vector3	oldShowcasingPos = showcasing.transform.localPosition;
			Vector3	leftPos = oldShowcasingPos;
			leftPos.x += 2048f;
			showcasing.transform.localPosition = leftPos;
			SpringPosition.Begin(showcasing.gameObject, oldShowcasingPos, 10);

			yield return CoroutineUtils.Wait(mvpForegroundWait);

			mvpForeground.SetActive(true);
			mvpForeground.transform.localScale = Vector3.one * 5.0f;
			OscillateScale.Begin(mvpForeground.gameObject, Vector3.one, Vector3.zero);

			yield return CoroutineUtils.Wait(mvpWaitPost);
		}

		// Leaves for the lobby and clears the local platoon once the sequence ends.
		Debug.Log("Match End");
		GameUtility.LoadLobbyLevelGameEnd( false );
		LocalPlatoon.Clear();
	}
}
