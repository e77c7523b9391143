/*
 * Runs the scripted controls tutorial. Start hides most of the HUD, zeroes camera yaw and pitch
 * and subscribes to spawn, kickoff and respawn events. Update starts the Process coroutine once
 * the server reports Playing. Process then steps through movement, aiming, firing, lock-on and the
 * ultimate. Each step shows a numbered tip through TutorialTip and polls game state every frame
 * until the player finishes it. Spawned players are kept in mNPCs with their tags hidden, and
 * Process reveals each tag as that enemy is introduced. Camera and aiming values saved in Start or
 * partway through Process are written back later in Process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialControls : MonoBehaviour {
	private const float ReloadTimeOverride = 1.8f;

	public GameObject			tipWindowTemplate;
	public GameObject			tipFrameTemplate;
	public GameObject			background;
	public Transform			uiRoot;
	public GameObject			screenTapExpla;
	public BoxCollider			screenTapCollider;
	public UIWidget				crosshairHighlight;
	public UISpriteAnimation	cameraGesture;
	public UISpriteAnimation	movementGesture;
	public Transform			cameraGestureCenter;
	public ExplanationLink		link;
	public AudioSource			audioSrc;
	public GameObject			graphicCameraTip;
	public GameObject			graphicMovementTip;
	public GameObject			reloadLabel;
	
	/// <summary>
	/// Ground point the player must drive to. The spot arrow is placed here, and the distance test
	/// in Process ignores height when measuring against it.
	/// </summary>
	readonly Vector3 targetArea1	= new Vector3(33.0f, -6.14f, -49.2f);
	readonly Vector3 arrowPosition	= new Vector3(63.4f, -0.1f, -49.2f);
	/// <summary>
	/// Position and yaw the controlled player is snapped to when Process begins.
	/// </summary>
	readonly Vector3 startPosition	= new Vector3(77.0f, 1.1f, -49.2f);
	readonly float startRotation	= 270.0f;

	/// <summary>
	/// Set by OnScreenTapped and polled by the wait helpers. Each helper resets it before waiting,
	/// so a tap made earlier doesn't count.
	/// </summary>
	bool mScreenTapped;
	/// <summary>
	/// Makes Update append Process at most once.
	/// </summary>
	bool mProcessStarted;
	
	/// <summary>
	/// Touch-mode arrow and button effects and the keyboard fire hint. MakeSureCorrectTipIsOnScreen
	/// creates them lazily, and ClearGraphicTips only hides them, so they are reused.
	/// </summary>
	GameObject mArrowEffect;
	GameObject mButtonEffect;
	GameObject mKeyboardFireTip;

	/// <summary>
	/// Camera and aiming values captured before the tutorial overrides them, so that Process can
	/// restore them.
	/// </summary>
	float mYawCoeff;
	float mManualSpring;
	float mLockOnThreshold;

	/// <summary>
	/// Every player seen by OnPlayerSpawn, mapped to their tag object.
	/// </summary>
	Dictionary<Player, GameObject> mNPCs = new Dictionary<Player, GameObject>();

	void Start () {
		Endgame.blocked = true;
		LevelLoader.Remove();

		screenTapExpla.SetActive(false);
		link.TurnOff();

		movementGesture.gameObject.SetActive(false);
		cameraGesture.gameObject.SetActive(false);
		
		crosshairHighlight.alpha 	= 0.0f;
		graphicCameraTip.SetActive(false);
		graphicMovementTip.SetActive(false);
		reloadLabel.SetActive(false);
		LockOnControls.instance.SetActive(false);

		Events.Subscribe<Player, GameObject>(EventEnum.PlayerSpawn, OnPlayerSpawn);
		Events.Subscribe(EventEnum.Kickoff, OnKickoff);
		Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);

		GameObject.Destroy(Minimap.instance);
		GameObject.Destroy(GameHelperButtons.instance);

		AnalogStick.instance.SetActive(false);
		for(int i = 0; i < 2; ++i)
		{
			if(WeaponControl.buttons[i] != null)
				WeaponControl.buttons[i].SetActive(false);
		}
		AbilityControl.Get(1).SetActive(false);
		AbilityControl.Get(2).SetActive(false);
		AbilityControl.Get(100).SetActive(false);

		PlayerTag.visible = true;
		AimingController.autoLockOn = false;
		
		// YawCoeff is saved before being zeroed and is restored at the lock-on step of Process.
		mYawCoeff = CameraController.main.YawCoeff;
		CameraController.main.YawCoeff = 0.0f;
		CameraController.main.PitchCoeff = 0.0f;
		
		mManualSpring = CameraController.main.ManualSpring;

		AnalogStick.instance.GetComponent<AnalogStick>().inputLimit = new Vector2(0.0f, 1.0f);
	}
	
	void Update()
	{
		// Process starts on the first frame the server state is Playing, and the flag keeps later
		// frames from appending it again.
		if(!mProcessStarted && GameFlow.serverState == GameFlow.ServerState.Playing)
		{
			mProcessStarted = true;
			Coroutines.Append(gameObject, Process(), "Process");
		}
		
		// Removing from mNPCs inside the foreach would invalidate the enumerator, so the loop
		// stops after one removal and any other dead NPC is handled on a later frame. The player
		// object is destroyed after 0.7 s, while the tag goes at once.
		foreach(KeyValuePair<Player, GameObject> pair in mNPCs)
		{
			if(!pair.Key.alive && pair.Key.hasSubstance)
			{
				Destroy(pair.Key.gameObject, 0.7f);
				Destroy(pair.Value.gameObject);
				mNPCs.Remove(pair.Key);
				break;
			}
		}
	}
	
	void OnKickoff()
	{
		GameHandles.Show(0);
		GameHandles.Show(1);
	}
	
	/// <summary>
	/// Tags start hidden, and Process shows them one enemy at a time through mNPCs. Dictionary.Add
	/// throws if the same player spawns twice without having been removed by Update.
	/// </summary>
	void OnPlayerSpawn(Player player, GameObject tag)
	{
		tag.gameObject.SetActive(false);
		player.tank.SetInvincibleEffect(1.3f);
		player.SetSpottedAtServer(true);
		mNPCs.Add(player, tag);
	}

	public void OnScreenTapped()
	{
		mScreenTapped = true;
	}

	/// <summary>
	/// Runs the whole lesson as one sequence of waits. Each step sets a tip (the index selects both
	/// localized text and audio), makes a control visible or changes camera and aim settings, then
	/// yields every frame until a game condition holds. The waits on Player.map.Count gate the
	/// later Player.Get calls for each new enemy group.
	/// </summary>
	IEnumerable Process() {
		SoundEffect.MuteAllChannel();
		
		GameObject kbmTips = null;
		
		Player player = Player.controlled;
		InterpolateTransform interpolater = player.GetComponent<InterpolateTransform>();
		
		// Places the controlled player at the start pose, then fires Snap for that player.
		interpolater.Set(player, startPosition, startRotation, 0, 0);
		Events.Invoke(EventEnum.Snap, player);

		GameObject tipWindowGO = (GameObject)Instantiate(tipWindowTemplate);
		tipWindowGO.transform.SetParent(uiRoot, false);
		
		TutorialTip tipWindow = tipWindowGO.GetComponent<TutorialTip>();
		tipWindowGO.SetActive(false);
		
		GameObject tipFrameGO = (GameObject)Instantiate(tipFrameTemplate);
		tipFrameGO.transform.SetParent(uiRoot, false);
		
		TutorialTip tipFrame = tipFrameGO.GetComponent<TutorialTip>();
		tipFrameGO.SetActive(false);
		
		// Both links attach to the first child widget of the tip frame. link2 is a copy of link
		// parented beside it and starts switched off.
		UIWidget tipFrameWidget = tipFrameGO.transform.GetChild(0).GetComponent<UIWidget>();
		link.Setup(tipFrameWidget);
		
		ExplanationLink link2 = Instantiate(link).GetComponent<ExplanationLink>();
		link2.transform.SetParent(link.transform.parent, false);
		link2.Setup(tipFrameWidget);
		link2.TurnOff();

		// Intro
		SetInputBlock(true);
		tipWindow.Set(100, audioSrc);
		tipWindow.FlyIn(Tutorials.TipWindowPosition, Tutorials.TipWindowDelta);
		
		// Tip 100 stays up with input blocked until a screen tap flies it out.
		yield return WaitForTipWindowToEnd(tipWindow);

		ServerUtils.TutorialStep(1);
		
		CameraController.main.SetYaw(270.0f);
		// Waits until Player.map holds seven entries before input is unblocked.
		while(Player.map.Count < 7)
		{
			yield return 0;
		}

		SetInputBlock(false);
			
		GameObject arrowGO = Effects.Instantiate("UBRES_EFFECT_TH_GUIDE_SPOT_ARROW");
		if(arrowGO != null)
			arrowGO.transform.localPosition = targetArea1;

		GameObject arrowGO2 = Effects.Instantiate("UBRES_EFFECT_TH_GUIDE_ARROW");
		if (arrowGO2) {
			arrowGO2.transform.localPosition = arrowPosition;
			arrowGO2.transform.localRotation = Quaternion.AngleAxis(270, Vector3.up);
		}
		
		// Tip 101 appears only once at least one living enemy exists.
		while(Player.controlled.LivingEnemies() == 0)
		{
			yield return 0;
		}
		tipFrame.Set(101, audioSrc);
		tipFrame.FlyIn(new Vector3(0.0f, 400.0f), new Vector2(0.0f, 300.0f));
		
		// Movement
		UIAnimation.TurnOn(AnalogStick.instance, 0.0f);

		if(Defines.TouchControl)
			UIAnimation.SetActiveWithTransition(movementGesture.gameObject, 0.2f, 1.0f);
		else
		{
			kbmTips = (GameObject)Instantiate(ABM.Load<GameObject>("tutorials/pc", "PressW"));
			kbmTips.transform.SetParent(uiRoot, false);
			kbmTips.transform.localPosition = new Vector3(FixedScreen.FromRightBorder(300.0f), 420.0f, 0.0f);
		}

		// Starts at MaxValue so the loop runs at least once. It ends when the horizontal squared
		// distance is 25 or less, which is within 5 units. For example, a player at x 36, z -45.2
		// gives 3² + 4² = 25 and passes.
		float distanceSq = float.MaxValue;

		while(distanceSq > 25.0f)
		{
			yield return 0;

			Vector3 delta = Player.controlled.transform.position - targetArea1;
			delta.y = 0.0f;
			distanceSq = delta.sqrMagnitude;

			// Plays the PressW animation while the vertical axis is positive.
			if(kbmTips != null)
				kbmTips.GetComponent<Animator>().SetInteger("Pressed", UnityEngine.Input.GetAxis("Vertical") > 0.0f ? 1 : 0);
		}
		
		tipFrame.Set(102, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
		
		if(kbmTips != null)
			DestroyImmediate(kbmTips);
		kbmTips = null;
		
		UIAnimation.FadeOutIfNecessary(arrowGO, true, 0.2f);
		UIAnimation.FadeOutIfNecessary(arrowGO2, true, 0.2f);
		UIAnimation.FadeOutIfNecessary(AnalogStick.instance, true, 0.2f);
		UIAnimation.FadeOutIfNecessary(movementGesture.gameObject, true, 0.2f);
			
		Gestures.ReleaseAll();

		// Camera
		Reticle.instance.crosshair.SetActive(true);
		Reticle.instance.aimSupport.SetActive(true);

		// The default threshold is saved before lowering it to 0.7 for the first aiming steps, and
		// it is restored before the final wave.
		mLockOnThreshold = CameraController.main.GetComponent<AimingController>().LockOnThreshold;
		CameraController.main.GetComponent<AimingController>().LockOnThreshold = 0.7f;

		Player enemy1 = Player.Get(6);
		Player enemy2 = Player.Get(7);

		yield return CoroutineUtils.Wait(3.0f);
			
		tipFrame.Set(103, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
		// Reveals enemy1's tag.
		mNPCs[enemy1].gameObject.SetActive(true);
			
			AimingController.autoLockOn = true;
			CameraController.main.ManualSpring = 0.0f;
			
			// The turret turns at a tenth of its speed while the tip is shown, for example 90
			// becoming 9, until saveSpeed is restored after 2.5 s.
			float saveSpeed = Player.controlled.attributes.mTurretYawSpeed;
			Player.controlled.attributes.mTurretYawSpeed *= 0.1f;
			
			CameraController.main.ExternalTouchStrength = 0.0f;
			AimingController.externalTouchStrength = 0.0f;

		// Calls ToggleNearestTarget once per frame until the lock lands on enemy1.
		while(AimingController.lockon != enemy1)
		{
				AimingController.ToggleNearestTarget();
				yield return 0;
			}

		yield return CoroutineUtils.Wait(2.5f);

		tipFrame.Set(104, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
			Player.controlled.attributes.mTurretYawSpeed = saveSpeed;
			CameraController.main.ManualSpring = 2.0f;

		yield return CoroutineUtils.Wait(2.5f);

		tipFrame.Set(105, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
			UIAnimation.TurnOn(WeaponControl.buttons[0], 1.0f);

		// Keeps the fire hint positioned and shown or hidden every frame until enemy1 dies.
		while(enemy1.alive)
		{
			MakeSureCorrectTipIsOnScreen();

				yield return 0;
			}
			
		ClearGraphicTips();

		tipFrame.Set(103, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));

		mNPCs[enemy2].gameObject.SetActive(true);
			
			AimingController.autoLockOn = true;
			CameraController.main.ManualSpring = 0.0f;
			// Multiplies the speed already restored to saveSpeed, so the second enemy also gets 10
			// % turret speed.
			Player.controlled.attributes.mTurretYawSpeed *= 0.1f;
			// The fire button stays hidden until tip 106.
			WeaponControl.buttons[0].gameObject.SetActive(false);

			AimingController.ToggleNearestTarget();

		yield return CoroutineUtils.Wait(2.5f);

			Player.controlled.attributes.mTurretYawSpeed = saveSpeed;

		tipFrame.Set(104, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
			CameraController.main.ManualSpring = 2.0f;

		yield return CoroutineUtils.Wait(2.5f);

			tipFrame.Set(106, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
			UIAnimation.TurnOn(WeaponControl.buttons[0], 1.0f);

			while(enemy2.alive)
			{
			MakeSureCorrectTipIsOnScreen();

				yield return 0;
			}

		ClearGraphicTips();

		// The third enemy is fetched only once an eighth player is registered.
		while(Player.map.Count < 8)
		{
			yield return 0;
		}

		Player enemy3 = Player.Get(8);
		mNPCs[enemy3].gameObject.SetActive(true);
		
		tipFrame.Set(107, audioSrc);
		LockOnControls.instance.SetActive(true);
		
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), 108.0f, 0.0f), new Vector2(300.0f, 0.0f));
		
			CameraController.main.YawCoeff	= mYawCoeff;
			CameraController.main.ManualSpring = mManualSpring;
			
			WeaponControl.buttons[0].gameObject.SetActive(false);

		// A stricter threshold applies for the lock-on step. The value saved at the start of the
		// camera section is restored once enemy3 is dead.
		CameraController.main.GetComponent<AimingController>().LockOnThreshold = 0.992f;

			if (Defines.TouchControl == false)
			{
				kbmTips = (GameObject)Instantiate(ABM.Load<GameObject>("tutorials/pc", "CameraControlTips"));
				kbmTips.transform.SetParent(uiRoot, false);
				kbmTips.transform.localPosition = new Vector3(FixedScreen.FromRightBorder(300.0f), 420.0f, 0.0f);
			}

		// Continues only when something is locked on and ApproximateTarget is true.
		while(AimingController.lockon == null || !CameraController.main.ApproximateTarget())
		{
				yield return 0;
			}

			if(kbmTips != null)
				DestroyImmediate(kbmTips);
			kbmTips = null;

		tipFrame.Set(108, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
			UIAnimation.TurnOn(WeaponControl.buttons[0], 1.0f);
			UIAnimation.FadeOutIfNecessary(cameraGesture.gameObject, true, 0.2f);

		while(enemy3.alive)
		{
			MakeSureCorrectTipIsOnScreen();
			yield return 0;
		}

		ClearGraphicTips();

		// Waits for 13 registered players before revealing the last five enemies at once.
		while(Player.map.Count < 13)
		{
			yield return 0;
		}
		
		WeaponControl.buttons[0].gameObject.SetActive(false);
		LockOnControls.instance.SetActive(false);

		CameraController.main.GetComponent<AimingController>().LockOnThreshold = mLockOnThreshold;
			
		Player enemy4 = Player.Get(9);
		Player enemy5 = Player.Get(10);
		Player enemy6 = Player.Get(11);
		Player enemy7 = Player.Get(12);
		Player enemy8 = Player.Get(13);
		
		mNPCs[enemy4].gameObject.SetActive(true);
		mNPCs[enemy5].gameObject.SetActive(true);
		mNPCs[enemy6].gameObject.SetActive(true);
		mNPCs[enemy7].gameObject.SetActive(true);
		mNPCs[enemy8].gameObject.SetActive(true);

		tipFrame.Set(109, audioSrc);
		tipFrame.FlyIn(new Vector3(FixedScreen.FromRightBorder(344.0f), -108.0f, 0.0f), new Vector2(300.0f, 0.0f));
			
		yield return CoroutineUtils.Wait(4.0f);

		// Ultimate
		tipFrame.Set(110, audioSrc);
		tipFrame.FlyIn(new Vector3(0.0f, -108.0f), new Vector2(300.0f, 0.0f));
		
		AbilityControl.Get(100).SetActive(true);
		// The charge timer is set to 10000 here, while OnRespawn sets it to float.MinValue.
		Player.controlled.GetUltimate().cooldown.chargeTimer = 10000.0f;

		if (Defines.TouchControl == false)
		{
			kbmTips = (GameObject)Instantiate(ABM.Load<GameObject>("tutorials/pc", "PressF"));
			kbmTips.transform.SetParent(uiRoot, false);
			kbmTips.transform.localPosition = new Vector3(FixedScreen.FromRightBorder(130.0f), 120.0f, 0.0f);
		}

		// Runs until no enemy is left alive. The PressF hint is removed as soon as the Ability100
		// axis reads positive.
		while(Player.controlled.LivingEnemies() > 0)
		{
			if(kbmTips != null && UnityEngine.Input.GetAxis("Ability100") > 0.0f)
			{
				DestroyImmediate(kbmTips);
			    kbmTips = null;
			}

			MakeSureCorrectTipIsOnScreen();
			yield return 0;
		}
		
		if(kbmTips != null)
			DestroyImmediate(kbmTips);
		kbmTips = null;
		
		ClearGraphicTips();

		AbilityControl.Get(100).SetActive(false);
		link.TurnOff();

		// Moves the tip frame 2000 units up while it fades and deactivates.
		tipFrame.FlyOut(new Vector2(0.0f, 2000.0f));

		UIAnimation.FadeOutIfNecessary(Reticle.instance.crosshair, false, 0.2f);
		UIAnimation.FadeOutIfNecessary(Reticle.instance.aimSupport, true, 0.2f);
		
		PlayerTag.visible = false;

		// The closing tip 111 waits for the server state to reach Ended.
		while(GameFlow.serverState != GameFlow.ServerState.Ended)
			yield return 0;

		SetInputBlock(true);

		tipWindow.Set(111, audioSrc);
		tipWindow.FlyIn(Tutorials.TipWindowPosition, Tutorials.TipWindowDelta);

		yield return WaitForTipWindowToEnd(tipWindow);
		SetInputBlock(false);

		yield return CoroutineUtils.Wait(0.5f);
		
		GameObject effectGO = UIEffect.Play("tutorial_completed", false, true);
		effectGO.transform.localPosition = Vector3.zero;
		
		yield return CoroutineUtils.Wait(4.0f);

		Debug.Log("Tutorial End");

		GameUtility.LoadLobbyLevelGameEnd(true);
	}
	
	/// <summary>
	/// With tapToContinue, it shows the tap prompt after 0.3 s and waits for a tap. Otherwise it
	/// waits for audioSrc to stop, then one more second.
	/// </summary>
	IEnumerable WaitForAudioToEnd(bool tapToContinue = false)
	{
		if(tapToContinue)
		{
			mScreenTapped = false;

			yield return CoroutineUtils.Wait(0.3f);
			
			screenTapExpla.SetActive(true);
			UIAnimation.FadeInIfNecessary(screenTapExpla, 0.3f);
			
			while(!mScreenTapped)
				yield return 0;

			mScreenTapped = false;

			UIAnimation.FadeOutIfNecessary(screenTapExpla, false, 0.2f);
		}
		else
		{
			while(audioSrc.isPlaying)
				yield return 0;
			
			yield return CoroutineUtils.Wait(1.0f);
		}
	}

	/// <summary>
	/// Clears the flag first so only a tap made after the call dismisses the window. The window
	/// then slides 2048 units left.
	/// </summary>
	IEnumerable WaitForTipWindowToEnd(TutorialTip tipWindow)
	{
		mScreenTapped = false;

		while(!mScreenTapped)
			yield return 0;

		tipWindow.FlyOut(new Vector2(-2048.0f, 0.0f));
		mScreenTapped = false;
	}
	/// <summary>
	/// Called each frame during fire steps. On touch, both effects sit on fire button 0 while it is
	/// active and something is under the aim (onPlayer); otherwise they sit on ability 100 if that
	/// is active; otherwise they are hidden. With keyboard, the PressLMB hint shows only for the
	/// fire-button case.
	/// </summary>
	void MakeSureCorrectTipIsOnScreen()
	{
		if(Defines.TouchControl)
		{
			if(mArrowEffect == null)
				mArrowEffect = UIEffect.Play("tutorial_jiantou", false, true);
			
			if(mButtonEffect == null)
				mButtonEffect = UIEffect.Play("tutorial_anniu01", false, true);
			
			bool show = false;
			
			if(WeaponControl.buttons[0].gameObject.activeSelf)
			{
				if(AimingController.onPlayer != null)
				{
					mArrowEffect.transform.localPosition = mButtonEffect.transform.localPosition = WeaponControl.buttons[0].transform.localPosition;
					show = true;
				}
			}
			else if(AbilityControl.Get(100).gameObject.activeSelf)
			{
				mArrowEffect.transform.localPosition = mButtonEffect.transform.localPosition = AbilityControl.Get(100).transform.localPosition;
				show = true;
			}
			
			mArrowEffect.SetActive(show);
			mButtonEffect.SetActive(show);
		}
		else
		{
			if(mKeyboardFireTip == null)
			{
				mKeyboardFireTip = (GameObject)Instantiate(ABM.Load<GameObject>("tutorials/pc", "PressLMB"));
				mKeyboardFireTip.transform.SetParent(uiRoot, false);
				mKeyboardFireTip.transform.localPosition = new Vector3(FixedScreen.FromRightBorder(170.0f), 108.0f, 0.0f);
			}
			
			bool show = false;
			
			if(WeaponControl.buttons[0].gameObject.activeSelf && AimingController.onPlayer != null)
				show = true;
			
			mKeyboardFireTip.SetActive(show);
		}
	}
	void ClearGraphicTips()
	{
		if(mArrowEffect != null)
			mArrowEffect.SetActive(false);
		
		if(mButtonEffect != null)
			mButtonEffect.SetActive(false);
		
		if(mKeyboardFireTip != null)
			mKeyboardFireTip.SetActive(false);
	}

	/// <summary>
	/// The tap collider and the background are switched together, so blocking input also dims the
	/// screen and unblocking fades it out.
	/// </summary>
	void SetInputBlock(bool enabled)
	{
		screenTapCollider.enabled = enabled;
		
		if(enabled)
			UIAnimation.SetActiveWithTransition(background, 0.2f, 0.5f);
		else
			UIAnimation.FadeOutIfNecessary(background, true, 0.2f);	
	}
	
	/// <summary>
	/// Only the controlled player's respawn hides the reticle, lock-on and ability controls. Spawns
	/// of other players are ignored here.
	/// </summary>
	void OnRespawn(Player player)
	{
		if(player == Player.controlled)
		{
			Debug.Log("OnRespawn");
			
			Reticle.instance.crosshair.SetActive(false);
			Reticle.instance.aimSupport.SetActive(false);
			LockOnControls.instance.SetActive(false);
			AbilityControl.Get(1).SetActive(false);
			AbilityControl.Get(2).SetActive(false);
			AbilityControl.Get(100).SetActive(false);
			player.GetUltimate().cooldown.chargeTimer = float.MinValue;
		}
	}
}
