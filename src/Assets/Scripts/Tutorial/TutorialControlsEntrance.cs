/*
 * Front screen of the controls tutorial. On touch devices it plays audio 1 and lets Process
 * advance ControlTips each time audio stops, until the tips report Completed; it then shows the
 * ready button. Without touch control it sends the Tutorial request at once and hides the UI. In
 * both modes, the GameAssigned reply loads the Game level.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;

public class TutorialControlsEntrance : MonoBehaviour
{
	public GameObject ui;
	public ControlTips tips;
	public AudioSource audioSrc;
	public GameObject buttonReady;

	void Start()
	{
		if(Defines.TouchControl)
		{
			buttonReady.SetActive(false);
			audioSrc.PlayOneShot(TutorialAudio.Get(1));
			Coroutines.Append(gameObject, Process(), "Process");
		}
		else
		{
			NetPacket req = NetPacket.Create(UserMessage.Tutorial);
			Servers.Forward.Send(req);
			
			ui.SetActive(false);
		}
		
		Servers.Forward.Subscribe(UserMessage.GameAssigned, OnMsgGameAssigned);
	}
	
	void Update()
	{
		// The Q key does the same as pressing the ready button.
		if(Input.GetKeyUp(KeyCode.Q))
			OnButtonReady();
	}
	
	IEnumerable Process()
	{
		ControlTips.State state = ControlTips.State.Clean;
		
		while(state != ControlTips.State.Completed)
		{
			while(audioSrc.isPlaying)
				yield return 0;
			
			state = tips.Advance(audioSrc);
		}
		
		UIAnimation.SetActiveWithTransition(buttonReady, 0.2f, 1.0f);
	}
	
	/// <summary>
	/// Advances the tips once more. At Fire it shows the button and clears this object's
	/// coroutines, which stops Process from advancing on its own. At Completed it sends the
	/// Tutorial request and fades the button out.
	/// </summary>
	public void OnButtonReady()
	{
		ControlTips.State state = tips.Advance(audioSrc);
		
		switch(state)
		{
		case ControlTips.State.Fire:
			UIAnimation.SetActiveWithTransition(buttonReady, 0.2f, 1.0f);
			Coroutines.Clear(gameObject);
			break;
			
		case ControlTips.State.Completed:
			NetPacket pack = NetPacket.Create(UserMessage.Tutorial);
			Servers.Forward.Send(pack);
			
			UIAnimation.FadeOutIfNecessary(buttonReady, false, 0.2f);
			break;
		}
	}
	
	/// <summary>
	/// Reads the reply in order: a skipped 16-bit value, the pregame deadline, the game server
	/// time, then the matchup. It then loads Game with true.
	/// </summary>
	void OnMsgGameAssigned(BinaryReader br)
	{
		br.ReadInt16();
		
		Pregame.deadline = br.ReadSingle();
		Timer.SetGameServerTime(br.ReadSingle());
		
		Matchup.Load(br);
		
		LevelLoader.Load("Game", true);
		Pregame.done = true;
	}
}
