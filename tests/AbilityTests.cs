/*
 * Drives the game client and its server through TestHost to check tank abilities end to end:
 * garage descriptions, skill buttons, cooldown states, ailments, ultimates and staff passives.
 * Each match test builds a host with Start, whose short battle timings let Play get through login,
 * queue and mode selection to a spawned Player.controlled quickly. Later steps press UI paths or
 * keys and poll with Until. Cooldown reads an ability's private CooldownSystem by reflection, and
 * Sent counts AbilityTrigger entries in the server log, so a test checks both client state and
 * what reached the server. The last test works CooldownSystem and AttributeModifier directly,
 * without a host.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class AbilityTests
{
	/// <summary>
	/// Wait limit passed to t.Until for steps that span a scene load, a match start or a kill.
	/// </summary>
	const float Long = 120f;

	/// <summary>
	/// Queue, pick and countdown are cut to fractions of a second, and duration is set to 600 so
	/// the match does not end mid-test. The optional more callback runs after these settings, so a
	/// test can override any of them. touch reaches the host as "--touch" followed by "True" or
	/// "False".
	/// </summary>
	static TestHost Start(System.Action<State> more = null, bool touch = false)
	{
		return new TestHost("Default", s => { s.battle.queueTime = 0.2f; s.battle.pickTime = 0.5f; s.battle.countdown = 0.3f; s.battle.duration = 600; s.battle.botInterval = 0; if (more != null) more(s); }, "--touch", touch.ToString());
	}

	/// <summary>
	/// Clicks the lock-on button and waits until there is both a target and lockonComplete, so the
	/// caller can fire at once; returns the locked target.
	/// </summary>
	static Player LockOn(TestHost t)
	{
		t.Run("click LockOnControls.buttonCollider");
		t.Until(() => AimingController.lockon != null && AimingController.lockonComplete);
		return AimingController.lockon;
	}

	/// <summary>
	/// Expects a host from Start: logs in, queues, waits for mode selection and clicks the same
	/// mode button as BattleTests.Queue, then waits until the server state is Playing and the
	/// controlled player has spawned.
	/// </summary>
	static void Play(TestHost t)
	{
		t.LoginAs("Tester");
		t.Run("call Queueing.OnButtonQueueUp");
		t.Until(() => Object.FindObjectOfType<ModeSelection>() != null);
		t.Run("click /ModeSelection/UIButton20");
		t.Until(() => GameFlow.serverState == GameFlow.ServerState.Playing && Player.controlled != null && Player.controlled.spawned, Long);
	}

	/// <summary>
	/// Single throws unless the controlled player carries exactly one T component, so a missing or
	/// doubled ability fails the test here.
	/// </summary>
	static T Ability<T>() where T : AbilityBase { return Player.controlled.GetComponents<T>().Single(); }

	/// <summary>
	/// GetField with NonPublic does not return a base class's private fields, so the loop asks each
	/// class from the runtime type upward, with DeclaredOnly, until one declares mCooldown. The
	/// loop has no other exit: if no class declares it, x eventually becomes null and the GetField
	/// call throws.
	/// </summary>
	static CooldownSystem Cooldown(AbilityBase a)
	{
		for (System.Type x = a.GetType(); ; x = x.BaseType)
		{
			var f = x.GetField("mCooldown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) return (CooldownSystem)f.GetValue(a);
		}
	}

	/// <summary>
	/// A running total of AbilityTrigger entries, read under Server.Lock like the other server
	/// reads here, so later asserts expect 1, 2, 3 as presses add up.
	/// </summary>
	static int Sent(TestHost t) { lock (t.Host.Server.Lock) return t.Host.Server.Log.Count(x => x == "AbilityTrigger"); }

	[Fact]
	public void GarageShowsTheTanksSkills()
	{
		using (TestHost t = Start())
		{
			t.LoginAs("Tester");
			t.Run("call TankPanel.Show 8");
			t.Until(() => TankPanel.instance != null && TankPanel.instance.skills.Count > 0);
			TankSkillItem[] items = TankPanel.instance.skills.ToArray();
			// First throws if the panel lists no skill of kind 4001.
			TankSkillItem sprint = items.First(i => i.GetSkillKind() == 4001);
			Assert.Equal("Sprint", sprint.GetSkillName());
			Assert.Equal("Speed +30.0% and damage taken -10.0% for 5.0 s.", sprint.GetSkillDesc(0, 0));
			Assert.Equal(20f, sprint.GetSkillCooldown());
			Assert.Contains(items, i => i.GetSkillKind() == 2007);
			Assert.Equal("The main gun fires 5 pellets for 10.0 s. Press again to end it.", GameUtility.TankAbilityDescString(11, 2024, new AbilityUpgrade(0)));
		}
	}

	// tank_8 (the first owned): sprint on button 1, endless ammo (ultimate) on button 100, prey (passive) without a button;
	// a skill-tree passive (row 5) and the mastery passive of step 803 (reached at 800 points); a kill charges the ultimate and sets prey off.
	[Fact]
	public void SpawnEquipsAndButtonsActivateSkillAndUltimate()
	{
		// hitDamage 5000 is what lets the one shot fired after LockOn below end in the kill this
		// test waits for.
		using (TestHost t = Start(s => { s.vehicles[0].mastery = 800; s.skilltree.Add(new ItemState { kind = 5, level = 1 }); s.battle.hitDamage = 5000; }, true))
		{
			Play(t);
			Player p = Player.controlled;
			Assert.Equal(8, p.currentVehicleKind);
			Assert.Equal("[i]Sprint[/i]", AbilityControl.Get(1).nameLabel.text);
			Assert.Equal("[i]Endless ammo[/i]", AbilityControl.Get(100).nameLabel.text);
			Assert.True(AbilityControl.Get(1).root.activeSelf);
			// Tank 8 shows one skill button; the second stays hidden.
			Assert.False(AbilityControl.Get(2).root.activeSelf);
			Assert.NotNull(p.GetAbility(3005));
			Assert.NotNull(p.GetAbility(3024));
			Assert.NotNull(p.GetAbility(3016));

			AbilitySprint sprint = Ability<AbilitySprint>();
			// Waits for the first charge, then records the speed limit a base of 100 gives before
			// sprint, for the comparison after the press.
			t.Until(() => Cooldown(sprint).ready, 30);
			float speed = p.modifier.ModifyAttribute(AugmentType.SpeedLimit, 100);
			t.Run("click /GameHandles/AbilityControl1");
			t.Until(() => Cooldown(sprint).status == CooldownStatus.Unleashing, Long);
			// Exactly one trigger reached the server, from this press.
			Assert.Equal(1, Sent(t));
			Assert.True(p.HasAilment(AilmentType.SpeedUp));
			Assert.True(p.modifier.ModifyAttribute(AugmentType.SpeedLimit, 100) > speed);
			t.Until(() => Cooldown(sprint).status == CooldownStatus.Charging, 10);
			// One second into charging, the cooldown is not ready and the button's reload fill
			// shows progress.
			t.Host.Wait(1);
			Assert.False(Cooldown(sprint).ready);
			Assert.True(AbilityControl.Get(1).reload.fillAmount > 0);
			t.Run("click /GameHandles/AbilityControl1");   // not ready: nothing goes out
			Assert.Equal(1, Sent(t));

			AbilityUltimate ult = p.GetUltimate();
			// Ultimate charge before the kill, so the later assert shows that the kill added
			// charge.
			float charged = Cooldown(ult).ratio;
			LockOn(t);
			// Key down, one host step, key up: a single tap of fire at the locked target.
			t.Run("key Space down"); t.Host.Step(); t.Run("key Space up");
			t.Until(() => p.kills == 1, Long);
			Assert.True(Cooldown(ult).ratio > charged);
			float damage = p.modifier.ModifyAttribute(AugmentType.Damage, 100);
			Assert.True(damage > 100);   // prey: a kill raises damage
			t.Until(() => Cooldown(ult).ready, 90);
			t.Run("click /GameHandles/AbilityControl100");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Unleashing, Long);
			Assert.NotNull(Object.FindObjectOfType<AbilityFullScreenEffectWithHUD>());
			t.Host.Wait(1);
			// Parsed with the invariant culture so the decimal point reads the same on any
			// machine; one second in, the value must still lie inside the unleash.
			Assert.InRange(float.Parse(Object.FindObjectOfType<UltimateCountdown>().remainTime.text, System.Globalization.CultureInfo.InvariantCulture), 0.1f, 7.9f);   // of the 8 s unleash
		}
	}

	// tank_11 with a staff passive: shotgun main gun, shotgun form ended early by a second press.
	[Fact]
	public void CancellableUltimateEndsOnSecondPress()
	{
		// With vehicle 0 unowned, the first owned tank is vehicle 1. Staff 0 gets skill 201 and
		// sits in that tank's first staff seat.
		using (TestHost t = Start(s => { s.vehicles[0].owned = false; s.staff[0].skill = 201; s.vehicles[1].staff[0] = s.staff[0].id; }))
		{
			Play(t);
			Player p = Player.controlled;
			Assert.IsType<AbilityWeaponShotgun>(p.GetWeaponAbility());
			Assert.NotNull(p.GetAbility(3010));
			AbilityUltimate ult = p.GetUltimate();
			t.Until(() => Cooldown(ult).ready, 90);
			t.Run("click /GameHandles/AbilityControl100");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Unleashing, Long);
			t.Host.Wait(1);
			t.Run("click /GameHandles/AbilityControl100");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Charging, Long);
			// The trigger plus the cancelling press: the second press on an unleashing ultimate
			// also goes to the server.
			Assert.Equal(2, Sent(t));
			t.Until(() => Cooldown(ult).ready, 90);
			t.Run("click /GameHandles/AbilityControl100");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Unleashing, Long);
			ult.ReleaseUI();   // as a respawn releases the button before the ability goes: a press then cancels nothing
			t.Run("click /GameHandles/AbilityControl100");
			t.Host.Step();
			// Only the new trigger is added; the click after ReleaseUI sent nothing.
			Assert.Equal(3, Sent(t));
		}
	}

	// tank_15: the slowing shot flies at the locked-on foe, its name and short description pop up; the stand-in's hit of the ability slows it.
	[Fact]
	public void SlowingShotHitSlowsTheFoe()
	{
		// Only vehicle 2 is owned, so the player spawns in it.
		using (TestHost t = Start(s => { s.vehicles[0].owned = false; s.vehicles[1].owned = false; s.vehicles[2].owned = true; }, true))
		{
			Play(t);
			AbilitySlowshot shot = Ability<AbilitySlowshot>();
			t.Until(() => Cooldown(shot).ready, 30);
			Player foe = LockOn(t);
			// Hit points before the shot, so the exact damage of the slowing shot can be checked.
			int hp = foe.hp;
			t.Run("click /GameHandles/AbilityControl1");
			t.Until(() => Object.FindObjectOfType<Shell>() != null, Long);
			// Single demands exactly one display item of kind 4002, the popup this shot raised.
			AbilityDisplayItem shown = Object.FindObjectsOfType<AbilityDisplayItem>().Single(i => i.kind == 4002);
			Assert.Equal("[b][Slowing shot][/b] [b]Slows the target[/b]", shown.mName.text + " " + shown.mDesc.text);
			t.Until(() => foe.hp < hp, Long);
			Assert.Equal(hp - 100, foe.hp);
			Assert.True(foe.HasAilment(AilmentType.Frozen));
			// A base of 100 now yields less: the slow lowers the speed limit.
			Assert.True(foe.modifier.ModifyAttribute(AugmentType.SpeedLimit, 100f) < 100f);
		}
	}

	// A kill sets off the staff's kill-stockpiled skill (Quick hands): the stand-in's PassiveActivation shows its notice, the reload bonus grows.
	[Fact]
	public void KillActivatesTheStaffPassiveAndItsNotice()
	{
		// Staff 11 goes into vehicle 0's second staff seat; hitDamage 5000 serves the same purpose
		// as in the sprint test above.
		using (TestHost t = Start(s => { s.battle.hitDamage = 5000; s.vehicles[0].staff[1] = 11; }, true))
		{
			Play(t);
			Player p = Player.controlled;
			// No reload-time modifier before the kill, so any later value comes from the passive.
			Assert.Equal(0f, p.modifier.GetModifierOfType(AugmentType.ReloadTime));
			// Waits for a full first magazine so the shot below is not held up by reloading.
			t.Until(() => p.magazine[0] == p.magazineSize[0], Long);
			LockOn(t);
			t.Run("key Space down"); t.Host.Step(); t.Run("key Space up");
			PassiveActivationNotifyPanel panel = null;
			// The lambda keeps the panel it found, so the assert reads the same instance the wait
			// saw.
			t.Until(() => (panel = Object.FindObjectOfType<PassiveActivationNotifyPanel>()) != null, Long);
			Assert.Equal("Quick hands takes effect!", panel.words.text);
			t.Until(() => p.kills == 1, Long);
			Assert.True(p.modifier.GetModifierOfType(AugmentType.ReloadTime) > 0);
		}
	}

	// The rules every ability shares: the cooldown's charge, trigger, unleash and end; modifiers stacking, multiplying and running out.
	[Fact]
	public void CooldownAndModifierRules()
	{
		CooldownSystem c = new CooldownSystem();
		c.Setup(2, 1);
		c.SetLegacy(0.5f);
		// SetLegacy(0.5) followed by Reset starts the charge half full: ratio 0.5.
		c.Reset();
		Assert.Equal(0.5f, c.ratio);
		// While paused, even a tick of 5 leaves it charging and not ready.
		c.Pause();
		Assert.Equal(CooldownStatus.Charging, c.Tick(5));
		Assert.False(c.ready);
		c.Resume();
		// After Resume, Boost(1) and a 0.1 tick make it ready.
		c.Boost(1);
		c.Tick(0.1f);
		Assert.True(c.ready);
		c.SetTriggered();
		// ready drops at the trigger; the next tick reports OnActivate once, and the one after it
		// reports Unleashing.
		Assert.Equal(CooldownStatus.OnActivate, c.Tick(0.1f));
		Assert.False(c.ready);
		Assert.Equal(CooldownStatus.Unleashing, c.Tick(0.5f));
		c.AccelerateByRatio(1);   // only while charging
		// By now 0.1 + 0.5 + 0.6 = 1.2 has passed since the trigger. This tick reports
		// OnDeactivate, and the next one goes back to Charging.
		Assert.Equal(CooldownStatus.OnDeactivate, c.Tick(0.6f));
		Assert.Equal(CooldownStatus.Charging, c.Tick(0.1f));
		// 0.1 into the new charge gives 0.05, that is 0.1 / 2 with Setup's first argument; the
		// AccelerateByRatio made while unleashing added nothing.
		Assert.Equal(0.05f, c.ratio, 3);
		c.SetTriggered(); c.Tick(0.1f); c.Tick(0.1f);
		// After the OnActivate tick and the first Unleashing tick, EndUnleashing cuts the unleash
		// short, so the next tick already reports OnDeactivate.
		c.EndUnleashing();
		Assert.Equal(CooldownStatus.OnDeactivate, c.Tick(0.1f));

		AttributeModifier m = new GameObject("modifier").AddComponent<AttributeModifier>();
		// The clock is set to 100 before adding, so the 5-long modifiers are gone by 110 while the
		// 50-long one remains.
		Timer.SetGameServerTime(100);
		m.AddTemporaryModifier(AugmentType.Damage, 0.2f, 5);
		m.AddTemporaryModifier(AugmentType.Damage, -0.1f, 50);
		// Created without a value or duration; the value is set afterwards through the handle, and
		// it is still counted at 110.
		AttributeModifier.TemporaryModifier handle = m.AddTemporaryModifier(AugmentType.SpeedLimit);
		handle.mValue = 0.3f;
		m.AddTemporaryModifier(AugmentType.SpeedLimit, -0.3f, 5);
		// Damage: 0.2 - 0.1 = 0.1.
		Assert.Equal(0.1f, m.GetModifierOfType(AugmentType.Damage), 4);
		// MinDamage follows the Damage modifiers: 100 × 1.1 = 110.
		Assert.Equal(110, m.ModifyAttribute(AugmentType.MinDamage, 100));
		Assert.Equal(100f, m.ModifyAttribute(AugmentType.SpeedLimit, 100f), 3);   // (1 + 0.3) / (1 + 0.3)
		Timer.SetGameServerTime(110);
		// At 110 only the -0.1 damage remains, and speed keeps just the handle's +0.3, so a base
		// of 100 gives 130.
		Assert.Equal(-0.1f, m.GetModifierOfType(AugmentType.Damage), 4);
		Assert.Equal(130f, m.ModifyAttribute(AugmentType.SpeedLimit, 100f), 3);
	}
}
