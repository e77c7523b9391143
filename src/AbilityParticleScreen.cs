/*
 * Implements a triggered ability that places a particle screen in the world and debuffs players
 * who hit it. The button callback only sends a trigger request. TriggerOnServer reads two message
 * forms from the same stream: one spawns the screen and starts the cooldown, and the other applies
 * slowing, damage reduction and the Eroded ailment to a hit player. Tick advances the
 * CooldownSystem each frame and reacts to its activate and deactivate transitions; deactivation
 * removes the screen through ClearEffects. SerializeLine fills the Formula fields, and Init
 * evaluates them afterwards.
 */
using System.IO;
using UnityEngine;

public class AbilityParticleScreen : AbilityBase
{
	GameObject mEffect = null;

	ParticleScreen mScreen = null;

	/// <summary>
	/// Base recharge time from the "cooldown" key; Init passes it through the owner's
	/// AbilityCooldown augment before giving it to the cooldown system.
	/// </summary>
	Formula mCharge = new Formula();

	Formula mDuration = new Formula();

	Formula mSlowing = new Formula();

	Formula mDamageBuff = new Formula();

	Formula mDebuffDuration = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		// Charge and duration are evaluated only here and handed to the cooldown system as plain
		// numbers.
		var charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		var duration = mDuration.Evaluate(player, this);

		mCooldown.Setup(charge, duration);
		mCooldown.Reset();
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	protected override void ClearEffects()
	{
		// Unity's overloaded bool test also treats a destroyed object as absent, so a screen
		// already destroyed elsewhere is skipped; the field is cleared in both cases.
		if (mScreen)
		{
			mScreen.Remove();
		}
		mScreen = null;

		if (mEffect)
		{
			UnityEngine.Object.DestroyImmediate(mEffect);
		}
		mEffect = null;
	}

	public override void Tick(float timeslice)
	{
		// Uses RealTime.deltaTime rather than the timeslice argument.
		var deltaTime = RealTime.deltaTime;
		var status = mCooldown.Tick(deltaTime);

		switch (status)
		{
			case CooldownStatus.OnActivate:
				if (mUI)
				{
					mUI.SetTriggered(true);
				}

				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				}
				break;

			case CooldownStatus.OnDeactivate:
				if (mUI)
				{
					mUI.SetTriggered(false);
				}
				ClearEffects();
				break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		// Mode 0 places a screen and is followed by six floats; any other value reports a hit and
		// is followed by a player id instead.
		var mode = br.ReadInt16();
		if (mode == 0)
		{
			// when the particle screen is already triggered

			if (mScreen != null)
			{
				// A new placement removes the previous screen first, so the ability keeps at most
				// one screen in mScreen.
				mScreen.Remove();
			}
			mScreen = null;

			// generate particle screen
			var pos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
			// C# evaluates arguments left to right, so the stream must hold position x, y, z and
			// then direction x, y, z, in that order.
			var dir = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

			GameObject paticleScreen = null;
			// Picks one asset when the ability owner shares the locally controlled player's team
			// and the other asset otherwise.
			if (player.generalInfo.mTeam == Player.controlled.generalInfo.mTeam)
			{
				paticleScreen = ABM.Load<GameObject>("effects", "ability_particle_screen");
			}
			else
			{
				paticleScreen = ABM.Load<GameObject>("effects", "ability_particle_screen_1");
			}

			if (paticleScreen)
			{
				var particleScreen = UnityEngine.GameObject.Instantiate<GameObject>(paticleScreen);
				mScreen = NGUITools.AddMissingComponent<ParticleScreen>(particleScreen);
				mScreen.Setup(pos, dir);
			}

			// The cooldown starts even when the asset failed to load and no screen was created.
			mCooldown.SetTriggered();
		}
		else
		{
			// when some one hits a particle screen

			var target_id = br.ReadInt16();
			// A player id that resolves to no player is ignored without any debuff.
			var target = Player.Get(target_id);
			if (target != null)
			{
				// Slowing, damage reduction, the Eroded ailment and the trail all use this one
				// lifetime, so they expire together.
				var lifetime = mDebuffDuration.Evaluate(player, this);
				target.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), lifetime);
				target.modifier.AddTemporaryModifier(AugmentType.DamageReduction, mDamageBuff.Evaluate(player, this), lifetime);
				target.ApplyAilment(AilmentType.Eroded, lifetime, Player.AilmentApplyMethod.Compare);
				var trail = InstantiateEffect("ability_slowing");
				trail.transform.SetParent(target.model.transform, false);
				UnityEngine.Object.Destroy(trail, lifetime);
			}
		}
	}

	void OnTrigger()
	{
		// Only sends the request; the cooldown is marked triggered later, in TriggerOnServer.
		if (mCooldown.ready)
		{
			var p = NetPacket.Create(UserMessage.AbilityTrigger, false);
			p.Push(kind);
			Servers.Forward.Send(p, false);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		// Each placeholder is replaced with its formula's value for the given upgrade; durations
		// use the format string "0.0".
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade, false));
		desc = desc.Replace("[debuff_duration]", FormulaToString(mDebuffDuration, upgrade, "0.0"));

		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		// Base keys are handled first; each key here takes only its first field.
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown":
				mCharge.Read(fields[0]);
				break;

			case "duration":
				mDuration.Read(fields[0]);
				break;

			case "slowing":
				mSlowing.Read(fields[0]);
				break;

			case "damage_buff":
				mDamageBuff.Read(fields[0]);
				break;

			case "debuff_duration":
				mDebuffDuration.Read(fields[0]);
				break;
		}
	}
}
