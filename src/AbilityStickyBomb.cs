/*
 * Fires a homing shell on a cooldown, and when that shell hits, it sticks a bomb to the target.
 * OnTrigger sends a shoot message when the cooldown is ready, and TriggerOnServer starts the
 * cooldown. On activation, Tick shows the ability and dispatches the shot for the local player,
 * and plays the fire effect for every player. ApplySpecialShellMovement and SetShell give the
 * shell homing movement and a trail. OnHit keeps only hits from this ability's own shells, then
 * applies a Bombed ailment and attaches a StickyBomb to the target using the delay and radius
 * formulas.
 */
using UnityEngine;
using System;
using System.IO;

public class AbilityStickyBomb : AbilityShoot
{
	/// <summary>
	/// Passed to HomingShell.Setup for each shot; maxSpread is π/4, which is 45 degrees.
	/// </summary>
	private const float pull = 200f;
	private const float spreadCoeff = 0.01134464f;
	private const float maxSpread = (float)Math.PI / 4f;

	private Formula mCharge = new Formula();
	private Formula mBombDamage = new Formula();
	private Formula mRadius = new Formula();
	private Formula mDelay = new Formula();

	protected override void Init ()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		// No unleash duration is set; the shot happens at the OnActivate step.
		mCooldown.Setup(charge, 0f);
		mCooldown.Reset();

		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	public override void Tick (float timeslice)
	{
		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);
		switch(status)
		{
			case CooldownStatus.OnActivate:
			{
				if(mUI)
				{
					mUI.SetTriggered(true);
				}

				if(player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this, 0f);
					// Only the local player's copy calls Dispatch for the shot.
					Dispatch(false, 0f);
				}

				player.PlayerAbilityFireEffect(kind);
				break;
			}
			case CooldownStatus.OnDeactivate:
			{
				if(mUI)
				{
					mUI.SetTriggered(false);
				}
				break;
			}
		}
	}

	protected override void OnTrigger()
	{
		if(mCooldown.ready)
		{
			SendShootMessage(true);
		}
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		mCooldown.SetTriggered();
	}

	public override Shell ApplySpecialShellMovement ()
	{
		// Each shot gets a new GameObject carrying the HomingShell component.
		GameObject go = new GameObject("_HomingShell", typeof(HomingShell));
		HomingShell shell = go.GetComponent<HomingShell>();
		shell.Setup(0f, spreadCoeff, maxSpread, pull);

		return shell;
	}

	public override void SetShell (Shell shell)
	{
		GameObject template = ABM.Load<GameObject>("effects", "ability_sticky_bomb");
		if(template)
		{
			shell.SetTrailTemplate(template);
		}
	}

	private void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		// A bomb is planted only when all three checks pass: the hit is this player's, it came
		// from an ability, and that ability is this kind. Normal shots and other abilities plant
		// nothing.
		if(dealer == player && damage.mSourceData == kind && damage.mSource == DamageSource.Ability)
		{
			Player taker = Player.Get(damage.mTakerId);
			if(taker)
			{
				// The ailment and the bomb both take their time from the delay formula.
				taker.ApplyAilment(AilmentType.Bombed, mDelay.Evaluate(player, this), Player.AilmentApplyMethod.Compare);

				GameObject go = new GameObject("_StickyBomb", typeof(StickyBomb));
				// The bomb is parented to the target with zero offset, so it moves with them.
				go.transform.SetParent(taker.transform, false);
				StickyBomb mine = go.GetComponent<StickyBomb>();
				mine.Set(player, kind, mDelay.Evaluate(player, this), mRadius.Evaluate(player, this), taker, Vector3.zero);
			}
		}
	}

	//Text
	protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
	{
		// mDamage is the shell's hit damage, and mBombDamage is the bomb's damage.
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		desc = desc.Replace("[delay]", FormulaToString(mDelay, upgrade, "0.0"));
		desc = desc.Replace("[bomb_damage]", FormulaToStringDamage(mBombDamage, upgrade));

		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		// The base class parses its own keys first; "speed" and "damage" fill inherited formulas.
		base.SerializeLine(key, fields);

		switch(key)
		{
			case "cooldown":		mCharge.Read(fields[0]); break;
			case "speed":			mSpeed.Read(fields[0]); break;
			case "damage":			mDamage.Read(fields[0]); break;
			case "bomb_damage":		mBombDamage.Read(fields[0]); break;
			case "radius":			mRadius.Read(fields[0]); break;
			case "delay":			mDelay.Read(fields[0]); break;
		}
	}
}
