using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// In battle: a Deathmatch (or King of the Hill) match from the lobby, then the host's axis/key/call/click commands against the stand-in's match (its bots calm unless a test sets them going).
public class FightTests
{
	const float Long = 120f;

	static TestHost Start(bool touch = true, Action<State> more = null)
	{
		return new TestHost("Default", s => {
			s.battle.queueTime = 0.1f; s.battle.pickTime = 0.3f; s.battle.countdown = 0.2f; s.battle.duration = 600; s.battle.respawnTime = 0.5f; s.battle.botInterval = 0;
			if (more != null) more(s);
		}, "--touch", touch.ToString());
	}

	static T Live<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	static Match Game(TestHost t) { lock (t.Host.Server.Lock) return t.Host.Server.Matches.Values.Single(); }

	static void Server(TestHost t, Action<Match> a) { lock (t.Host.Server.Lock) a(Game(t)); }

	static Player Me { get { return Player.controlled; } }

	static void Play(TestHost t, string queue = "click /ModeSelection/UIButton20")
	{
		t.LoginAs("Tester");
		if (queue.StartsWith("click"))
		{
			t.Run("call Queueing.OnButtonQueueUp");
			t.Until(() => Live<ModeSelection>() != null);
		}
		t.Run(queue);
		t.Until(() => GameFlow.serverState == GameFlow.ServerState.Playing && Me != null && Me.spawned && Me.magazine[0] == Me.magazineSize[0], Long);
	}

	// Locks on the nearest enemy (a tap on the lock-on button) and fires once (Space), as the touch controls do.
	static Player LockAndFire(TestHost t)
	{
		t.Run("click LockOnControls.buttonCollider");
		t.Until(() => AimingController.lockon != null && AimingController.lockonComplete);
		Player target = AimingController.lockon;
		t.Run("key Space down"); t.Host.Step(); t.Run("key Space up");
		return target;
	}

	// Steers toward the point and drives on, as a player on the keyboard would, until done.
	static void DriveTo(TestHost t, Vector3 to, Func<bool> done)
	{
		t.Until(() => {
			Vector3 d = to - Me.transform.position;
			float turn = Mathf.Clamp(Mathf.DeltaAngle(Me.transform.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg) / 20, -1, 1);
			t.Run("axis Horizontal " + turn.ToString(System.Globalization.CultureInfo.InvariantCulture));
			t.Run("axis Vertical 1");
			return done();
		}, Long);
		t.Run("axis Vertical 0"); t.Run("axis Horizontal 0");
	}

	[Fact]
	public void AxesDriveTheTankItsPoseGoesOutAndRemoteTanksFollow()
	{
		using (TestHost t = Start(false, s => { s.battle.botInterval = 30; s.battle.botRange = 40; }))   // the bots close in, holding fire
		{
			GlobalSettings.controlScheme = (int)AnalogStick.Scheme.TankControl;
			Play(t);
			t.Run("axis Vertical 1");
			t.Run("wait 1");
			Assert.True(Me.transform.position.x > -30, Me.transform.position.ToString());
			Assert.Equal(Me.transform.position.z, -12f, 1);
			Assert.Contains("[b]50 km/h[/b]", t.Run("show SpeedMeter"));
			t.Until(() => Math.Abs(Game(t).Local.x - Me.transform.position.x) < 2);
			t.Run("axis Scoreboard 1");
			t.Host.Step();
			Assert.NotNull(Live<Scoreboard>());
			t.Run("axis Scoreboard 0");
			t.Host.Step();
			Assert.Null(Live<Scoreboard>());
			t.Run("axis Vertical 0");
			t.Run("axis Horizontal 1");
			t.Run("wait 1");
			Assert.InRange(Me.transform.eulerAngles.y, 100f, 260f);
			MatchPlayer bot = Game(t).Players[4];
			t.Until(() => bot.speed == 0 && (Player.Get(5).transform.position - new Vector3(bot.x, bot.y, bot.z)).magnitude < 0.5f);
			Assert.InRange(bot.x, -10f, 30f);   // from 40, toward its nearest foe
		}
	}

	[Fact]
	public void CameraFollowsAimLocksOnAndTheCrosshairShowsTheTarget()
	{
		using (TestHost t = Start())
		{
			Play(t);
			Transform cam = Camera.main.transform;
			Assert.Equal(Me.transform.position.x - 21 * cam.forward.x, cam.position.x, 0);
			t.Run("click LockOnControls.buttonCollider");
			t.Until(() => AimingController.lockon != null && AimingController.lockonComplete);
			t.Run("wait 1");
			Player first = AimingController.lockon;
			Assert.Equal(2, first.generalInfo.mTeam);
			Vector3 to = first.transform.position - Me.transform.position;
			Assert.Equal(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, AimingController.aimAngle, 0);
			t.Until(() => Live<Crosshair>().distanceLabel.text.Length > 0);
			Assert.Equal("[b]" + (int)to.magnitude + "m[/b]", Live<Crosshair>().distanceLabel.text);
			GameObject button = Live<LockOnControls>().buttonCollider.gameObject;
			UICamera.Press(button, true); UICamera.Drag(button, new Vector2(-300, 0)); UICamera.Press(button, false);
			Assert.NotEqual(first, AimingController.lockon);
			Assert.Equal(2, AimingController.lockon.generalInfo.mTeam);
		}
	}

	[Fact]
	public void FireSendsTheShotTheShellFliesAndTheMagazineReloads()
	{
		using (TestHost t = Start())
		{
			Play(t);
			Assert.Equal(3, Me.magazine[0]);
			LockAndFire(t);
			Assert.Equal(2, Me.magazine[0]);
			Shell shell = Live<Shell>();
			Assert.NotNull(shell);
			Vector3 from = shell.transform.position;
			t.Host.Step();
			Assert.True((from - shell.transform.position).magnitude > 1);
			t.Until(() => Game(t).Local.shots == 1);
			Assert.Equal(2, Live<AimSupport>().smallerSet.transform.GetComponentsInChildren<UISprite>().Count(s => s.fillAmount == 1));
			t.Until(() => Me.magazine[0] == 3);
		}
	}

	// A gun of one shot a magazine (the T-34's) fires when the button is let go, not while it is held.
	[Fact]
	public void ASingleShotGunFiresOnRelease()
	{
		using (TestHost t = Start(more: s => s.vehicles[0].owned = false))
		{
			Play(t);
			Assert.Equal(11, Me.currentVehicleKind);
			t.Run("key Space down"); t.Run("wait 1");
			Assert.Equal(1, Me.magazine[0]);
			t.Run("key Space up");
			t.Until(() => Me.magazine[0] == 0);
		}
	}

	// King of the Hill (kills do not end it): the player's hits, then the bots' fire from where they stand; the player's staff
	// has the hit-taken passive (skill 201, 10% less damage), the bot across from it has it as its nearest foe.
	[Fact]
	public void HitsApplyTheSettingsDamageAndBotsFireKillThePlayerWhoRespawnsInAnotherTank()
	{
		using (TestHost t = Start(more: s => { s.battle.hitDamage = 400; s.battle.botRange = 200; s.staff[0].skill = 201; }))
		{
			Play(t, "call Queueing.QueueUp Competitive");
			Player target = LockAndFire(t);
			int hp = target.hp;
			t.Until(() => Live<HitFeedback>().root.gameObject.activeSelf, Long);
			t.Until(() => target.hp == hp - 400, Long);
			HitPointMeter meter = UnityEngine.Object.FindObjectsOfType<PlayerTag>().Single(g => g.player == target).GetComponentInChildren<HitPointMeter>();
			t.Host.Step();
			Assert.Equal((hp - 400f) / target.attributes.mMaxHP, meter.progress.value, 3);

			int mine = Me.hp;
			t.Host.Server.State.battle.botInterval = 2;
			t.Until(() => Me.hp == mine - 360, Long);
			HitPointMeter own = PlayerTag.controlled.GetComponentInChildren<HitPointMeter>();   // the HUD's own tag
			t.Host.Step();
			Assert.Equal((mine - 360f) / Me.attributes.mMaxHP, own.progress.value, 3);
			Assert.True((bool)typeof(AbilityReductionOnHitTaken).GetField("mTriggered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Me.GetAbility(3010)));
			t.Until(() => Live<HitIndicator>().transform.Find("pivot") != null, Long);   // the damage direction
			t.Host.Server.State.battle.hitDamage = 5000;
			t.Until(() => !Me.alive, Long);
			Player killer = Player.Get(4);
			Assert.Contains(killer.playerName + "(", t.Run("show KillFeed"));
			Assert.Contains("Destroyed by " + killer.playerName, t.Run("show KillHeadsup"));
			Assert.True(Live<DeadPlayerHandles>().root.activeSelf);
			Assert.Equal(1, killer.kills);
			t.Until(() => Me.alive && Me.numRespawns == 2, Long);
			Assert.False(Live<DeadPlayerHandles>().root.activeSelf);
			Assert.Equal(-40f, Me.transform.position.x, 1);
			Assert.Equal(11, Me.currentVehicleKind);   // left to the respawn time: the first tank not picked yet, as the vehicle switch offers it, which closes
			Assert.Null(Live<VehicleSwitch>());
			Assert.True(CameraController.main.enabled);
			t.Until(() => !Me.alive, Long);   // in the last of the account's tanks (the IS-2 is in the inventory, not owned): KO, no countdown
			t.Host.Step();
			Assert.True(Live<DeadPlayerHandles>().ko.activeInHierarchy);
			Assert.False(Live<DeadPlayerHandles>().countdownRoot.gameObject.activeInHierarchy);
		}
	}

	// After a death the vehicle switch shows again (it showed at the pick too): one click on a tank sends one Select.
	[Fact]
	public void AfterADeathAClickInTheVehicleSwitchSendsOneSelect()
	{
		using (TestHost t = Start(more: s => { s.battle.hitDamage = 5000; s.battle.botRange = 200; s.battle.respawnTime = 30; }))
		{
			Play(t, "call Queueing.QueueUp Competitive");
			t.Host.Server.State.battle.botInterval = 1;
			t.Until(() => !Me.alive && Live<VehicleSwitch>() != null, Long);
			t.Run("click /VehicleSwitch/classRoot1/item11");
			t.Host.Step();
			lock (t.Host.Server.Lock) Assert.Equal(1, t.Host.Server.Log.Count(x => x == "Select"));
		}
	}

	// Holding fire empties the magazine and stops there; a kill counts for the shooter, drops the lock on the dead and shows the elimination notice.
	[Fact]
	public void FiringStopsAtAnEmptyMagazineAndAKillDropsTheLock()
	{
		using (TestHost t = Start(more: s => { s.battle.hitDamage = 5000; s.battle.respawnTime = 30; }))
		{
			Play(t);
			t.Run("click LockOnControls.buttonCollider");
			t.Until(() => AimingController.lockon != null && AimingController.lockonComplete);
			Player target = AimingController.lockon;
			t.Run("key Space down"); t.Run("wait 1.5"); t.Run("key Space up");
			Assert.Equal(0, Me.magazine[0]);
			t.Until(() => Game(t).Local.shots == 3);
			t.Until(() => !target.alive, Long);
			t.Host.Step();
			Assert.NotEqual(target, AimingController.lockon);
			Assert.Equal(1, Me.kills);
			Assert.Equal("[b]1/3[/b]", Live<DeathmatchUI>().ownLabel.text);
			Assert.Contains("You destroyed " + target.playerName, t.Run("show KillHeadsup"));
			Assert.Contains("Enemy destroyed!", t.Run("show HeadsUp"));
		}
	}

	[Fact]
	public void HudShowsTagsMetersMinimapAndTheScoreboard()
	{
		using (TestHost t = Start())
		{
			Play(t);
			string tags = t.Run("show GameLoader");
			foreach (Player p in Player.map.Values.Where(p => !p.isLocalPlayer))
				Assert.Contains("playerName: label \"[b]" + p.playerName + "[/b]\"", tags);
			Assert.Contains("hpMeter/label2: label \"[b] / 1100[/b]\"", tags);
			Assert.Contains("hpMeter/frame: sprite hpmeterbg1", tags);
			string map = t.Run("show Minimap");
			Assert.Equal(new[] { 1, 2, 3 }, new[] { "minimap_self", "minimap_ally", "minimap_foe" }.Select(n => map.Split(n).Length - 1));
			Assert.Equal(2, map.Split("obtainable_up").Length - 1);
			Assert.Contains(Live<PlayerArrow>().GetComponentsInChildren<UISprite>(), a => a.enabled && a.color == Color.green);
			Assert.Contains("[b]09:5", t.Run("show GameCountdown"));
			t.Run("call DeathmatchUI.OnButtonScoreboard");
			t.Host.Step();
			string board = t.Run("show Scoreboard");
			Assert.Contains("rootL/entryTemplateL(Clone)/name: label \"Tester\"", board);
			Assert.Equal(3, board.Split("rootR/entryTemplateR(Clone)/name").Length - 1);
			t.Run("click Scoreboard.listener");
			t.Host.Step();
			Assert.Null(Live<Scoreboard>());
		}
	}

	[Fact]
	public void KingOfTheHillCapturesAndScores()
	{
		using (TestHost t = Start(more: s => { s.battle.captureTime = 0.3f; s.battle.capturePoints = 20; }))
		{
			Play(t, "call Queueing.QueueUp Competitive");
			Server(t, m => { m.Players[1].x = -60; m.Players[1].z = 0; });
			KingOfTheHill k = Live<KingOfTheHill>();
			t.Until(() => k.GetCapturedBy(0) == 0, Long);
			Assert.True(k.captureCircles[0].color == (Color)new Color32(9, 255, 90, 255));
			t.Until(() => k.ownNumber.text != "0", Long);
			Assert.Equal("0", k.foeNumber.text);
			Assert.Contains("[b]09:5", k.countdown.text);
		}
	}

	// A bot grabs the first (a damage pickup), the player drives to the second (type 1, damage reduction) and uses it.
	[Fact]
	public void ObtainablesAreOfferedGrabbedAndUsed()
	{
		using (TestHost t = Start(false))
		{
			GlobalSettings.controlScheme = (int)AnalogStick.Scheme.TankControl;
			Play(t);
			t.Until(() => Obtainable.all.All(o => o.up));
			Server(t, m => { m.Players[1].x = -30; m.Players[1].z = 30; });
			t.Until(() => !Obtainable.Get(0).up, Long);
			Assert.NotNull(Player.Get(2).GetAbility(AbilityKind.Obtain));
			Assert.True(Obtainable.Get(1).up);
			Assert.Contains("obtainable_down", t.Run("show Minimap"));
			DriveTo(t, Obtainable.Get(1).info.mLocation, () => Me.GetAbility(AbilityKind.Obtain) != null);
			Assert.Equal(1, Me.GetAbility(AbilityKind.Obtain).variant);
			t.Run("click /GameHandles/AbilityControl2");
			t.Until(() => Me.HasAilment(AilmentType.ReductionUp), Long);
			Assert.Null(Me.GetAbility(AbilityKind.Obtain));
		}
	}
}
