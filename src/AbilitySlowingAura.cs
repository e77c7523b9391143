/*
 * Implements a timed aura. On activation, the owner gets a temporary speed-limit modifier and an
 * effect, chosen by team, attached to its model. TriggerOnServer reads a 16-bit index: zero starts
 * the cooldown, and any other value is followed by a player id. That player receives slowing,
 * damage reduction, the Eroded ailment and a trail for the debuff duration. Tick drives the
 * CooldownSystem and removes the aura effect on deactivation.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AbilitySlowingAura : AbilityBase
{
	/// <summary>
	/// Aura effect attached to the owner's model during the active period; ClearEffects destroys
	/// it.
	/// </summary>
	GameObject mEffect = null;

	Formula mCharge = new Formula();

	Formula mDuration = new Formula();

	Formula mSpeedBuff = new Formula();

	Formula mAuraRadius = new Formula();

	Formula mSlowing = new Formula();

	Formula mDamageBuff = new Formula();

	Formula mDebuffDuration = new Formula();

	List<short> mInflicted = new List<short>();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		// The recharge time passes through the owner's AbilityCooldown augment; the duration is
		// used as configured.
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
		if (mEffect)
		{
			UnityEngine.Object.DestroyImmediate(mEffect);
		}
		mEffect = null;
	}

	public override void Tick(float timeslice)
	{
		var deltaTime = RealTime.deltaTime;
		var status = mCooldown.Tick(deltaTime);

		switch (status)
		{
			case CooldownStatus.OnActivate:
				// The speed buff lasts the unleash duration, so it ends together with the aura.
				player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSpeedBuff.Evaluate(player, this), mCooldown.unleashDuration);

				if (mUI)
				{
					mUI.SetTriggered(true);
				}

				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				}

				// Uses one asset when the owner shares the locally controlled player's team and
				// the other asset otherwise.
				if (player.generalInfo.mTeam == Player.controlled.generalInfo.mTeam)
				{
					mEffect = InstantiateEffect("ability_slowing_aura");
				}
				else
				{
					mEffect = InstantiateEffect("ability_slowing_aura_1");
				}

				if (mEffect)
				{
					// SetParent with false keeps the effect's local offset, so the aura follows
					// the owner's model.
					mEffect.transform.SetParent(player.model.transform, false);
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
		var hitIndex = br.ReadInt16();
		// Zero starts the aura; a nonzero value reports a hit player and is followed by that
		// player's id.
		if (hitIndex == 0)
		{
			mCooldown.SetTriggered();
		}
		else
		{
			// hit an enemy
			var target_id = br.ReadInt16();
			// An id that resolves to no player is ignored.
			var target = Player.Get(target_id);
			if (target != null)
			{
				// One lifetime governs the speed limit, the damage reduction, the Eroded ailment
				// and the trail.
				var lifetime = mDebuffDuration.Evaluate(player, this);
				target.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), lifetime);
				target.modifier.AddTemporaryModifier(AugmentType.DamageReduction, mDamageBuff.Evaluate(player, this), lifetime);
				target.ApplyAilment(AilmentType.Eroded, lifetime, Player.AilmentApplyMethod.Compare);
				var trail = InstantiateEffect("ability_slowing");
				// The trail is attached and scheduled for destruction only when the effect was
				// created.
				if (trail != null)
				{
					trail.transform.SetParent(target.model.transform, false);
					UnityEngine.Object.Destroy(trail, lifetime);
				}
			}
		}
	}

	void OnTrigger()
	{
		if (mCooldown.ready)
		{
			var p = NetPacket.Create(UserMessage.AbilityTrigger, false);
			p.Push(kind);
			Servers.Forward.Send(p, false);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		desc = desc.Replace("[speed_buff]", FormulaToStringPercentage(mSpeedBuff, upgrade, false));
		desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade, true));
		// The percentage flag is true for slowing and damage buff and false for the speed buff.
		desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade, true));
		desc = desc.Replace("[debuff_duration]", FormulaToString(mDebuffDuration, upgrade, "0.0"));

		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		// Base keys first; each case takes only fields[0].
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown":
				mCharge.Read(fields[0]);
				break;

			case "duration":
				mDuration.Read(fields[0]);
				break;

			case "speed_buff":
				mSpeedBuff.Read(fields[0]);
				break;

			case "radius":
				mAuraRadius.Read(fields[0]);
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
