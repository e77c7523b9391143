using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class AbilityTests
{
	const float Long = 600f;

	static TestHost Start(System.Action<State> more = null)
	{
		return new TestHost("Default", s => { s.battle.queueTime = 0.2f; s.battle.pickTime = 0.5f; s.battle.countdown = 0.3f; s.battle.duration = 600; if (more != null) more(s); });
	}

	static void Play(TestHost t)
	{
		t.LoginAs("Tester");
		t.Run("call Queueing.OnButtonQueueUp");
		t.Until(() => Object.FindObjectOfType<ModeSelection>() != null);
		t.Run("click /ModeSelection/UIButton20");
		t.Until(() => GameFlow.serverState == GameFlow.ServerState.Playing && Player.controlled != null && Player.controlled.spawned, Long);
	}

	static T Ability<T>() where T : AbilityBase { return Player.controlled.GetComponents<T>().Single(); }

	static CooldownSystem Cooldown(AbilityBase a)
	{
		for (System.Type x = a.GetType(); ; x = x.BaseType)
		{
			var f = x.GetField("mCooldown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) return (CooldownSystem)f.GetValue(a);
		}
	}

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
			TankSkillItem sprint = items.First(i => i.GetSkillKind() == 4001);
			Assert.Equal("Sprint", sprint.GetSkillName());
			Assert.Equal("Speed +30.0% and damage taken -10.0% for 5.0 s.", sprint.GetSkillDesc(0, 0));
			Assert.Equal(20f, sprint.GetSkillCooldown());
			Assert.Contains(items, i => i.GetSkillKind() == 2007);
			Assert.Equal("The main gun fires 5 pellets for 10.0 s. Press again to end it.", GameUtility.TankAbilityDescString(11, 2024, new AbilityUpgrade(0)));
		}
	}

	// tank_8 (the first owned): sprint on button 1, endless ammo (ultimate) on button 2, prey (passive) without a button.
	[Fact]
	public void SpawnEquipsAndButtonsActivateSkillAndUltimate()
	{
		using (TestHost t = Start())
		{
			Play(t);
			Player p = Player.controlled;
			Assert.Equal(8, p.currentVehicleKind);
			Assert.Equal("[i]Sprint[/i]", AbilityControl.Get(1).nameLabel.text);
			Assert.Equal("[i]Endless ammo[/i]", AbilityControl.Get(2).nameLabel.text);
			Assert.True(AbilityControl.Get(1).root.activeSelf);
			Assert.False(AbilityControl.Get(100).root.activeSelf);
			Assert.NotNull(p.GetAbility(3005));

			AbilitySprint sprint = Ability<AbilitySprint>();
			t.Until(() => Cooldown(sprint).ready, 30);
			float speed = p.modifier.ModifyAttribute(AugmentType.SpeedLimit, 100);
			t.Run("click /GameHandles/AbilityControl1");
			t.Until(() => Cooldown(sprint).status == CooldownStatus.Unleashing, Long);
			Assert.Equal(1, Sent(t));
			Assert.True(p.HasAilment(AilmentType.SpeedUp));
			Assert.True(p.modifier.ModifyAttribute(AugmentType.SpeedLimit, 100) > speed);
			t.Until(() => Cooldown(sprint).status == CooldownStatus.Charging, 10);
			t.Host.Wait(1);
			Assert.False(Cooldown(sprint).ready);
			Assert.True(AbilityControl.Get(1).reload.fillAmount > 0);
			t.Run("click /GameHandles/AbilityControl1");   // not ready: nothing goes out
			Assert.Equal(1, Sent(t));

			AbilityUltimate ult = p.GetUltimate();
			float charged = Cooldown(ult).ratio;
			Events.Invoke(EventEnum.Kill, p, Player.Get(6));
			Assert.True(Cooldown(ult).ratio > charged);
			float damage = p.modifier.ModifyAttribute(AugmentType.Damage, 100);
			Assert.True(damage > 100);   // prey: a kill raises damage
			t.Until(() => Cooldown(ult).ready, 90);
			t.Run("click /GameHandles/AbilityControl2");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Unleashing, Long);
			Assert.NotNull(Object.FindObjectOfType<AbilityFullScreenEffectWithHUD>());
		}
	}

	// tank_11 with a staff passive: shotgun main gun, shotgun form ended early by a second press.
	[Fact]
	public void CancellableUltimateEndsOnSecondPress()
	{
		using (TestHost t = Start(s => { s.vehicles[0].owned = false; s.staff[0].skill = 201; s.vehicles[1].staff[0] = s.staff[0].id; }))
		{
			Play(t);
			Player p = Player.controlled;
			Assert.IsType<AbilityWeaponShotgun>(p.GetWeaponAbility());
			Assert.NotNull(p.GetAbility(3010));
			AbilityUltimate ult = p.GetUltimate();
			t.Until(() => Cooldown(ult).ready, 90);
			t.Run("click /GameHandles/AbilityControl2");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Unleashing, Long);
			t.Host.Wait(1);
			t.Run("click /GameHandles/AbilityControl2");
			t.Until(() => Cooldown(ult).status == CooldownStatus.Charging, Long);
			Assert.Equal(2, Sent(t));
		}
	}
}
