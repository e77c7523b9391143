/*
 * Shows the local player's death panel. If the player still has a vehicle, it runs a 10-second
 * respawn countdown; otherwise it shows a KO mark. The panel hides again on respawn, and for good
 * once the game ends. Update counts mTimer down in real time and restamps the label each time its
 * whole second changes. Prev/next buttons move the camera focus through a lazily built list of
 * teammates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//using Events = Networked.Events;


public class DeadPlayerHandles : MonoBehaviour 
{
	public const	float	respawnDuration = 10f;

	public GameObject	root;
	public Transform	countdownRoot;
	public UILabel		countdown;
	public GameObject	ko;

	List<Player>	mTeamCache = null;
	int		mViewIndex = 0;
	float		mTimer = 0;
	/// <summary>
	/// Whole second last shown on the label.
	/// </summary>
	int		mTimerOnPaper = 0;
	bool		mGameEnded = false;

	void Start()
	{
		root.SetActive(false);

		Events.Subscribe<Player>(EventEnum.Death, OnDeath);
		Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);
		Events.Subscribe(EventEnum.GameEnd, OnGameEnd);
	}

	void Update()
	{
		mTimer -= RealTime.deltaTime;

		// Once the timer passes zero the countdown is hidden.
		if (mTimerOnPaper >= 0 && mTimer < 0)
		{
			countdownRoot.gameObject.SetActive(false);
			mTimerOnPaper = (int)mTimer;
		}
		else
		{
			int	sec = (int)mTimer;
			// e.g. 10 dropping to 9.98 truncates to 9, so "9" is shown and stamped.
			if (sec != mTimerOnPaper)
			{
				countdown.text = GameUtility.Bold(sec.ToString());
				mTimerOnPaper = sec;

				TimerStampEffect();
			}
		}
	}

	void OnDeath(Player player)
	{
		if (player.isLocalPlayer && !mGameEnded)
		{
			root.SetActive(true);
			if (player.HasVehicleAvailable())
			{
				countdownRoot.gameObject.SetActive(true);
				ko.SetActive(false);

				mTimer = respawnDuration;
				mTimerOnPaper = (int)mTimer;
				countdown.text = GameUtility.Bold(mTimerOnPaper.ToString());

				TimerStampEffect();
			}
			else
			{
				countdownRoot.gameObject.SetActive(false);
				ko.SetActive(true);
			}
		}
	}

	void OnRespawn(Player player)
	{
		if (player.isLocalPlayer)
		{
			root.SetActive(false);
		}
	}

	void OnGameEnd()
	{
		mGameEnded = true;
		root.SetActive(false);
	}

	public void OnButtonViewPrevPlayer()
	{
		ViewPlayerOffset(-1);
	}

	public void OnButtonViewNextPlayer()
	{
		ViewPlayerOffset(1);
	}

	void TimerStampEffect()
	{
		// Scales the label to 5 and lets OscillateScale settle it back to 1.
		countdown.transform.localScale = Vector3.one * 5.0f;
		OscillateScale.Begin(countdown.gameObject, Vector3.one, Vector3.zero).strength = 1080f;
	}

	void ViewPlayerOffset(int offset)
	{
		// The team list is built once, with the index starting at the local player.
		if (mTeamCache == null)
		{
			mTeamCache = new List<Player>();
			short	team = Player.controlled.generalInfo.mTeam;
			foreach (var p in Player.map.Values)
			{
				if (p.generalInfo.mTeam == team)
				{
					mTeamCache.Add(p);
				}
				if (p == Player.controlled)
				{
					mViewIndex = mTeamCache.Count - 1;
				}
			}
		}

		if (offset > 0)
		{
			while (offset > 0)
			{
				--offset;
				// Steps with wrap-around past dead teammates; the local player is never skipped,
				// so the loop stops at it.
				do
				{
					++mViewIndex;
					mViewIndex %= mTeamCache.Count;
				}
				while (!mTeamCache[mViewIndex].alive && !mTeamCache[mViewIndex].isLocalPlayer);
			}
		}
		if (offset < 0)
		{
			while (offset < 0)
			{
				++offset;
				do
				{
					--mViewIndex;
					if (mViewIndex < 0)
					{
						mViewIndex = mTeamCache.Count - 1;
					}
				}
				while (!mTeamCache[mViewIndex].alive && !mTeamCache[mViewIndex].isLocalPlayer);
			}
		}

		CameraController.focus = mTeamCache[mViewIndex].transform;
	}
}
