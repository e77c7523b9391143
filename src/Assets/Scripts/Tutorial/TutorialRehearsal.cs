/*
 * Drives the rehearsal match. Spot status is blocked for the controlled player and for every
 * player as it spawns. Process plays audio 13 and then 14, waits 4 s and unblocks every player in
 * Player.map. After GameEnd sets mGameEnded, it shows the completion effect for 3.5 s before
 * returning to the lobby with false.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;

public class TutorialRehearsal : MonoBehaviour {
	public AudioSource audioSrc;
	bool mGameEnded;

	void Start () {
		Coroutines.Append(gameObject, Process(), "Process");

		Events.Subscribe(EventEnum.Kickoff, OnKickoff);
		Events.Subscribe<Player, GameObject>(EventEnum.PlayerSpawn, OnPlayerSpawn);
		Events.Subscribe(EventEnum.GameEnd, OnGameEnd);

		Endgame.blocked = true;
		PlayerTag.visible = true;
	}

	/// <summary>
	/// Runs the rehearsal script: the intro audio, the spot release, then waiting for the end of
	/// the game.
	/// </summary>
	IEnumerable Process()
	{
		Player.controlled.BlockSpotStatus(true);
		LevelLoader.Remove();
				
		yield return 0;
		
		// Intro
		audioSrc.PlayOneShot(TutorialAudio.Get(13));

		while(audioSrc.isPlaying)
			yield return 0;

		yield return CoroutineUtils.Wait(0.5f);

		audioSrc.PlayOneShot(TutorialAudio.Get(14));
		
		while(audioSrc.isPlaying)
			yield return 0;
		
		yield return CoroutineUtils.Wait(4.0f);

		// Unblocks every player registered at this moment.
		foreach(Player player in Player.map.Values)
			player.BlockSpotStatus(false);
		
		while(!mGameEnded)
			yield return 0;
		
		GameObject effectGO = UIEffect.Play("tutorial_completed", false, true);
		effectGO.transform.localPosition = Vector3.zero;
		
		yield return CoroutineUtils.Wait(3.5f);

		GameUtility.LoadLobbyLevelGameEnd(false);
	}

	void OnKickoff()
	{
		GameHandles.Show(1);
	}
	
	/// <summary>
	/// Runs on every spawn, including spawns after the intro has unblocked the others.
	/// </summary>
	void OnPlayerSpawn(Player player, GameObject tag)
	{
		player.BlockSpotStatus(true);
	}

	void OnGameEnd()
	{
		mGameEnded = true;
	}
}
