/*
 * Links a skill preview button to an Android video plugin. Awake subscribes three handlers to
 * static end-of-video events and stores itself in the static instance. Outside the editor, Awake
 * also fetches the plugin singleton and hands it this GameObject's name. OnSkillClick plays the
 * video named by the frame sprite, adds a skip button and disables the colliders of the skill tips
 * and nearby UI. VideoDonePlaying later maps a message string to one of the three events, and
 * every handler re-enables those colliders. Each plugin call is skipped in the editor, where jo
 * stays null.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class WRPVideoPlayerBinding : MonoBehaviour {
	public UISprite frame;
	public UISprite icon;

	/// <summary>
	/// Static, so every instance of this component shares one plugin handle, and the last Awake to
	/// run sets which object name the plugin holds.
	/// </summary>
	static AndroidJavaObject jo;
	static AndroidJavaClass jc;

	/// <summary>
	/// OnSkillClick plays through this static reference rather than through this, so with several
	/// components present the most recently awakened one starts the video.
	/// </summary>
	public static WRPVideoPlayerBinding instance;
	public System.Action<WRPVideoPlayerBinding> onItemClick;

	void Awake() {
		Debug.Log("WRPSampleListener Awake");
		// When video playback is off, OnSkillClick returns at once, so the icon is hidden to
		// match.
		if (icon != null &&Defines.PlayVideo == false )
			icon.gameObject.SetActive (false);
		onVideoPlaybackCompleteEvent += VideoPlayBackCompletedNormally;
		onVideoEndBySkipEvent += VideoPlaybackEndedBySkipButton;
		onVideoEndByMinimizeEvent += onVideoEndByMinimizing;
		instance = this;
		if (gameObject != null && gameObject.name != null && Application.isEditor == false) {
			jc = new AndroidJavaClass ("com.werplay.videoplayerpluginprowithstream.VideoPluginActivity");
			jo = jc.CallStatic<AndroidJavaObject> ("getInstance");
			jo.Call ("setObjectName", gameObject.name);
		}
	}

	public void SetData(Instance.Vehicle vehicle, AbilityBase ability)
	{
		// The sprite name takes the form "ability_<vehicle kind>_<ability kind>". OnSkillClick
		// later passes that same string to PlayVideo as the file name, so each sprite and its
		// video must share a name.
		frame.spriteName = "ability_" + vehicle.mKind + "_" + ability.kind;
	}

	/// <summary>
	/// All three end handlers do the same work: they undo the collider changes that OnSkillClick
	/// made. Whether the video finished, was skipped or was minimized does not change the restored
	/// UI.
	/// </summary>
	private void VideoPlayBackCompletedNormally(){
		Debug.Log("Video playback complete");
		GameObject.Find ("tank_skill_tips").GetComponent<BoxCollider>().enabled = true;
		SetSkillItemSetActive (true);
	}
	private void VideoPlaybackEndedBySkipButton(){
		Debug.Log("Video playback ended by Skip Button");
		GameObject.Find ("tank_skill_tips").GetComponent<BoxCollider>().enabled = true;
		SetSkillItemSetActive (true);
	}	
	private void onVideoEndByMinimizing(){
		Debug.Log("Video playback ended by minimizing");
		GameObject.Find ("tank_skill_tips").GetComponent<BoxCollider>().enabled = true;
		SetSkillItemSetActive (true);
	}	
		
	public void OnSkillClick(){
		if (Defines.PlayVideo == false)
			return;
		Debug.Log ("OnSkillClick video_test");
		if (!Application.isEditor) {
			// The skip button goes at (0, 0). Colliders are disabled only after the play call, so
			// in the editor nothing is locked and nothing needs restoring.
			instance.PlayVideo (frame.spriteName);
			Debug.Log ("playVideo");
			instance.addSkipButton (0, 0);
			GameObject.Find ("tank_skill_tips").GetComponent<BoxCollider>().enabled = false;
			SetSkillItemSetActive (false);		
		}
	}

	/// <summary>
	/// Each branch matches the case where exactly one of the three skill items is in its "Clicked"
	/// form, and it toggles that item together with the other two plain ones. If no clicked item is
	/// found, or more than one, no branch runs and the skill item colliders stay as they were.
	/// ButtonTips, 3DButton, Gold and Diamond are looked up with no null check, so they must exist
	/// whenever this runs.
	/// </summary>
	public void SetSkillItemSetActive(bool enable){  
		if( GameObject.Find("ClickedTankSkillItem(Clone)1") != null && GameObject.Find("ClickedTankSkillItem(Clone)2") == null && GameObject.Find("ClickedTankSkillItem(Clone)3") == null)
		{
			GameObject.Find("ClickedTankSkillItem(Clone)1").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("TankSkillItem(Clone)2").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("TankSkillItem(Clone)3").GetComponent<BoxCollider>().enabled = enable;
	  	}
		else if(GameObject.Find("ClickedTankSkillItem(Clone)1") == null && GameObject.Find("ClickedTankSkillItem(Clone)2") != null && GameObject.Find("ClickedTankSkillItem(Clone)3") == null )
		{
			GameObject.Find("TankSkillItem(Clone)1").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("ClickedTankSkillItem(Clone)2").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("TankSkillItem(Clone)3").GetComponent<BoxCollider>().enabled = enable;
	  	}
		else if(GameObject.Find("ClickedTankSkillItem(Clone)1") == null && GameObject.Find("ClickedTankSkillItem(Clone)2") == null && GameObject.Find("ClickedTankSkillItem(Clone)3") != null )
		{
			GameObject.Find("TankSkillItem(Clone)1").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("TankSkillItem(Clone)2").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("ClickedTankSkillItem(Clone)3").GetComponent<BoxCollider>().enabled = enable;
	  	}

		GameObject.Find("ButtonTips").GetComponent<BoxCollider>().enabled = enable;
		GameObject.Find("3DButton").GetComponent<BoxCollider>().enabled = enable;
		GameObject.Find("Gold").GetComponent<BoxCollider>().enabled = enable;
		GameObject.Find("Diamond").GetComponent<BoxCollider>().enabled = enable;

		// Only GearSlot is tested here, so GearSlot1 and GearSlot2 must exist whenever GearSlot
		// does.
		if(GameObject.Find("GearSlot") != null)
		{
			GameObject.Find("GearSlot").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("GearSlot1").GetComponent<BoxCollider>().enabled = enable;
			GameObject.Find("GearSlot2").GetComponent<BoxCollider>().enabled = enable;
		}
	}

	#region Methods
	/// <summary>
	/// An empty name is logged and never sent to the plugin. A null name is not handled, because
	/// Length is read first.
	/// </summary>
	public void PlayVideo(string name){
		Debug.Log ("playVideo");
		if (!Application.isEditor) {
			if (name.Length > 0) {
				jo.Call ("playVideo",name);
			} else {
				Debug.Log ("Error: invalid file name");
			}
		}
	}
	
	/// <summary>
	/// Unlike PlayVideo, this treats null and empty alike and logs instead of calling.
	/// </summary>
	public void PlayVideoStream(string URL){
		Debug.Log ("playVideo");
		if (!Application.isEditor) {
			if (!string.IsNullOrEmpty (URL)) {
				jo.Call ("playVideoStream", URL);
			} else {
				Debug.Log("Error: invalid URL");
			}
		}
	}

	/// <summary>
	/// This and the other add and remove methods forward their arguments unchanged to the plugin
	/// method of the same name, and do nothing in the editor.
	/// </summary>
	public void addPlayPauseButton(float x, float y) {
		Debug.Log ("Add Play Pause Button");
		if (!Application.isEditor)
			jo.Call ("addPlayPauseButton", x, y);
	}


	public void removePlayPauseButton() {
		Debug.Log ("remove Play Pause Button");
		if (!Application.isEditor)
			jo.Call ("removePlayPauseButton");
	}
	
	public void addStopButton(float x, float y) {
		Debug.Log ("addStopButton");
		if (!Application.isEditor)
			jo.Call ("addStopButton", x, y);
	}

	public void removeStopButton() {
		Debug.Log ("removeStopButton");
		if (!Application.isEditor)
			jo.Call ("removeStopButton");
	}
	
	public void addSkipButton(float x, float y) {
		Debug.Log ("addSkipButton");
		if (!Application.isEditor)
			jo.Call ("addSkipButton", x, y);
		
	}
	
	public void removeSkipButton() {
		Debug.Log ("removeSkipButton");
		if (!Application.isEditor)
			jo.Call ("removeSkipButton");
	}
	
	/// <summary>
	/// The plugin receives the arguments in the order x, y, width, height.
	/// </summary>
	public void addSeekingBar(float x, float y, int widthOfSeekBar, int heightOfSeekBar) {
		Debug.Log ("addSeekingBar");
		if (!Application.isEditor)
			jo.Call ("addSeekingBar", x,y,widthOfSeekBar,heightOfSeekBar);
	}
	
	public void removeSeekingBar(){
		Debug.Log ("removeSeekingBar");
		if (!Application.isEditor)
			jo.Call ("removeSeekingBar");
	}
	
	/// <summary>
	/// Each remove method also checks for the editor, so this outer check only saves the four calls
	/// and their log lines.
	/// </summary>
	public void removeAllButtons() {
		if (!Application.isEditor) {
			removePlayPauseButton ();
			removeSkipButton ();
			removeStopButton ();
			removeSeekingBar ();
		}
	}
	#endregion

	//Mark: Events
	public static event System.Action onVideoPlaybackCompleteEvent;

	public static event System.Action onVideoEndBySkipEvent;

	public static event System.Action onVideoEndByMinimizeEvent;

	// End of video callback from Android
	public void VideoDonePlaying(string msg) {
		// Matching is exact and case-sensitive. Any message other than "Done", "Skip" or
		// "Minimize" is only logged. Each event is null-checked because a static event with no
		// subscribers is null.
		Debug.Log (msg+"  VideoDonePlaying");
		if (msg == "Done") {
			if (onVideoPlaybackCompleteEvent != null)
				onVideoPlaybackCompleteEvent();
		} else if (msg =="Skip") {
			if (onVideoEndBySkipEvent != null)
				onVideoEndBySkipEvent ();
		} else if (msg =="Minimize") {
			if (onVideoEndByMinimizeEvent != null)
				onVideoEndByMinimizeEvent();
		}
	}
}

/// <summary>
/// Values fall into separate blocks: 1001–1010, 2001–2035, 3001–3042 and 4001–4049. Last is 4050,
/// one past the final member of the 4000 block, so it bounds only that block. BarrelBoost is -1 and
/// lies below Nothing.
/// </summary>
internal enum AbilityEnum {
	Nothing = 0,
	Obtainable = 1,
	Scope = 1001,
	ActiveReload = 1002,
	ScopeVisor = 1003,
	ChargeTD = 1004,
	WeaponShotgun = 1005,
	WeaponBouncing = 1006,
	WeaponParticleCannon = 1007,
	WeaponFlameThrower = 1008,
	WeaponBulletShower = 1009,
	WeaponChain = 1010,
	Barrage = 2001,
	Deadeye = 2002,
	SuperChargeTD = 2003,
	EnergyStorm = 2004,
	Incinerate = 2005,
	ThornArmor = 2006,
	EndlessAmmo = 2007,
	Shelter = 2008,
	ZeroMovement = 2009,
	LowSpeedField = 2010,
	LightningChain = 2011,
	MultiSlowShot = 2012,
	SureHit = 2013,
	MultiBomb = 2014,
	ShootAll = 2015,
	Useless_0 = 2016,
	TriAssault = 2017,
	ConeBarrage = 2018,
	TransformIce = 2019,
	TransformLightning = 2020,
	TrueGuard = 2021,
	BuffAll = 2022,
	TurretMode = 2023,
	TransformShotgun = 2024,
	HarassMissile = 2025,
	Laser = 2026,
	HealingCircle = 2027,
	DroneAttack = 2028,
	TimedBomb = 2029,
	ImmunityCircle = 2030,
	WhirlpoolUlt = 2031,
	SlaughterZone = 2032,
	Kamikaze = 2033,
	Bind = 2034,
	VenomBlast = 2035,
	SpeedBoost = 3001,
	EmittedShield = 3002,
	Blink = 3003,
	Reversal = 3004,
	Prey = 3005,
	BurnOnHit = 3006,
	SlowOnHit = 3007,
	LeechOnHit = 3008,
	DeflectOnHitTaken = 3009,
	ReductionOnHitTaken = 3010,
	ReloadSpeedOnHitTaken = 3011,
	ChargeEnhance = 3012,
	Merciless = 3013,
	LuckyNumber = 3014,
	SteadyFighter = 3015,
	ClutchFighter = 3016,
	Miracle = 3017,
	PreyOnAilment = 3018,
	ErodeOnHit = 3019,
	Assassinate = 3020,
	Sniper = 3021,
	ReloadOnKill = 3022,
	BuffOnKill = 3023,
	BuffOnHit = 3024,
	StockpileOnHit = 3025,
	StockpileOnKill = 3026,
	HitStreak = 3027,
	PierceOnPartition = 3028,
	WeaknessProtection = 3029,
	ChargeOnAbilityActivation = 3030,
	SelfHeal = 3031,
	ChainAttack = 3032,
	Vengeance = 3033,
	BuffOnRangedHit = 3034,
	BuffOnHitTakenWithTeam = 3035,
	BuffOnHitWithoutTeam = 3036,
	BuffOnStackedTeamKill = 3037,
	BuffOnStackedHit = 3038,
	BuffOnHitPart = 3039,
	BuffOnHitTakenPart = 3040,
	ImmuneOnHitTaken = 3041,
	VenomBoost = 3042,
	Sprint = 4001,
	SlowShot = 4002,
	DoubleShot = 4003,
	Shield = 4004,
	Firebomb = 4005,
	HomingShell = 4006,
	MultiAttack = 4007,
	PiercingShell = 4008,
	Erosion = 4009,
	Leech = 4010,
	Hammer = 4011,
	Invisibility = 4012,
	StatBoost = 4013,
	ForgeArmor = 4014,
	TriAttack = 4015,
	StickyBomb = 4016,
	MultiSlowShotMinor = 4017,
	RandomEffectShot = 4018,
	Harass = 4019,
	MultiHomingMissile = 4020,
	BurnDown = 4021,
	Repair = 4022,
	Invulnerability = 4023,
	HarassShot = 4024,
	MineLauncher = 4025,
	EnergyBarrier = 4026,
	MistForm = 4027,
	WraithForm = 4028,
	HasteCircle = 4029,
	Discord = 4030,
	ProjectedBarrier = 4031,
	HeavenLight = 4032,
	Whirlpool = 4033,
	TaggedShot = 4034,
	ReloadBuff = 4035,
	SureHitMinor = 4036,
	SlowingLaser = 4037,
	Shotgun = 4038,
	AimBuff = 4039,
	SlowingAura = 4040,
	ParticleScreen = 4041,
	DefenseBuff = 4042,
	ErodeGrenade = 4043,
	AtkDefBuff = 4044,
	ThornArmorMinor = 4045,
	DoubleHomingMissile = 4046,
	DragonRise = 4047,
	VenomStrike = 4048,
	VenomTrail = 4049,
	Last = 4050,
	BarrelBoost = -1,
}
