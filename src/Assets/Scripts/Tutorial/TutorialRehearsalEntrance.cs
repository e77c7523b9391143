/*
 * Entry screen for the rehearsal. Start unloads a Login scene if the active scene's name contains
 * Login and enables the listener; otherwise it disables the clear camera and the listener. Process
 * shows tip 12, waits for a screen tap, flies the tip out and sends the Tutorial request. The
 * GameAssigned reply loads Game with false.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialRehearsalEntrance : MonoBehaviour
{
	public AudioSource audioSrc;
	public GameObject tipWindowTemplate;
	public Transform uiRoot;
	public Camera clearCamera;
	public AudioListener listener;

	bool mScreenTapped;

	void Start()
	{
		string sceneName = SceneManager.GetActiveScene().name;

		if(sceneName.Contains("Login"))
		{
            SceneManager.UnloadSceneAsync("Login");
			listener.enabled = true;
		}
		else {
			clearCamera.enabled = false;
			listener.enabled = false;
		}
    

		Coroutines.Append(gameObject, Process(), "Process");
		Servers.Forward.Subscribe(UserMessage.GameAssigned, OnMsgGameAssigned);
	}
	
	IEnumerable Process()
	{
		GameObject tipWindowGO = (GameObject)Instantiate(tipWindowTemplate);
		tipWindowGO.transform.SetParent(uiRoot, false);

		TutorialTip tipWindow = tipWindowGO.GetComponent<TutorialTip>();
		tipWindowGO.SetActive(false);

		yield return 0;

		tipWindow.Set(12, audioSrc);
		tipWindow.FlyIn(Tutorials.TipWindowPosition, Tutorials.TipWindowDelta);

		// Reset so that only a tap after tip 12 appears counts.
		mScreenTapped = false;

		while(!mScreenTapped)
			yield return 0;

		tipWindow.FlyOut(new Vector2(-2048.0f, 0.0f));

		NetPacket pack = NetPacket.Create(UserMessage.Tutorial);
		Servers.Forward.Send(pack);
	}

	public void OnScreenTapped()
	{
		mScreenTapped = true;
	}

	/// <summary>
	/// Same reply layout as the controls entrance minus the server time: a skipped 16-bit value,
	/// the deadline, then the matchup.
	/// </summary>
	void OnMsgGameAssigned(BinaryReader br)
	{
		br.ReadInt16();
		
		Pregame.deadline = br.ReadSingle();
		
		Matchup.Load(br);
		
		LevelLoader.Load("Game", false);
		Pregame.done = true;
	}
}
