/*
 * Drives a full client and server host through queueing, mode pick and a live match, then checks
 * the third ability's mine end to end. Two private fields are read by reflection: the launcher's
 * cooldown object, which the test polls, and the mine's state, read as text. Once a mine exists, a
 * living foe is moved beside it inside the server's lock. The test then samples the mine state
 * each frame until the mine object is destroyed, and waits for the foe's hit points to drop.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class MineTests
{
	/// <summary>
	/// Returns the private mState as its ToString text, so states compare by name such as "Idle";
	/// the object return type lets the samples go into the List&lt;object&gt; below.
	/// </summary>
	static object MineState(Mine m) { return typeof(Mine).GetField("mState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m).ToString(); }

	// tank_15: the mine launcher on button 3 plants the tank for the install, a mine goes down, a foe on it starts its countdown and it blows, hurting the foe.
	[Fact]
	public void MineLauncherPlacesAMineThatAFoeSetsOff()
	{
		// Short queue, pick and countdown times keep the test quick; only vehicle index 2 is
		// owned, so that is the one spawned, asserted below as kind 15.
		using (TestHost t = new TestHost("Default", s => { s.battle.queueTime = 0.2f; s.battle.pickTime = 0.5f; s.battle.countdown = 0.3f; s.battle.duration = 600; s.battle.botInterval = 0; s.vehicles[0].owned = false; s.vehicles[1].owned = false; s.vehicles[2].owned = true; }))
		{
			t.LoginAs("Tester");
			t.Run("call Queueing.OnButtonQueueUp");
			t.Until(() => Object.FindObjectOfType<ModeSelection>() != null);
			t.Run("click /ModeSelection/UIButton20");
			t.Until(() => GameFlow.serverState == GameFlow.ServerState.Playing && Player.controlled != null && Player.controlled.spawned, 600);
			Player p = Player.controlled;
			Assert.Equal(15, p.currentVehicleKind);
			Assert.Equal("[i]Mine launcher[/i]", AbilityControl.Get(3).nameLabel.text);
			// The cooldown instance is read once, and the later Until calls keep polling that same
			// object.
			var cd = (CooldownSystem)typeof(AbilityMineLauncher).GetField("mCooldown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(p.GetComponent<AbilityMineLauncher>());
			t.Until(() => cd.ready, 30);
			t.Run("click /GameHandles/AbilityControl3");
			t.Until(() => cd.status == CooldownStatus.Unleashing, 600);
			Assert.True(p.HasAilment(AilmentType.Planted));
			Mine mine = null;
			t.Until(() => (mine = Object.FindObjectOfType<Mine>()) != null, 600);
			Assert.Equal("Idle", MineState(mine));
			// Precision 0 rounds both x values to whole units before comparing.
			Assert.Equal(p.transform.position.x, mine.transform.position.x, 0);
			Player hurt;
			// Match data is changed only while holding the server's lock; the foe is put one unit
			// along x from the mine at the same z.
			lock (t.Host.Server.Lock)
			{
				Match m = t.Host.Server.Matches.Values.Single();
				Match.Mine n = m.Mines.Single();
				MatchPlayer foe = m.Players.First(x => x.team != m.Local.team && x.living);
				foe.x = n.x + 1; foe.z = n.z;
				hurt = Player.Get(foe.id);
			}
			int hp = hurt.hp;
			var seen = new System.Collections.Generic.List<object>();
			// Unity's overloaded == makes a destroyed mine compare equal to null, which ends the
			// sampling.
			t.Until(() => { seen.Add(MineState(mine)); return mine == null; }, 600);
			// Distinct keeps first-seen order, so this checks Idle, then Countdown, then Off, with
			// no other state.
			Assert.Equal(new object[] { "Idle", "Countdown", "Off" }, seen.Distinct());
			t.Until(() => hurt.hp == hp - 150, 600);   // the mine's damage
		}
	}
}
