/*
 * Implements an instant ability whose shells slow the players they hit. Init gives the cooldown an
 * unleash duration of zero, so ClearEffects has nothing to remove. Init also subscribes OnHit to
 * the global Hit event. OnHit keeps only hits from this owner's ability shells and applies a
 * temporary speed limit to the taker. SetShell gives this ability's shells their trail.
 */
using System.IO;
using UnityEngine;

public class AbilityShotgun : AbilityBase
{
	int mNumber = 0;

	Formula mCharge = new Formula();

	Formula mFanAngle = new Formula();

	Formula mSpeed = new Formula();

	Formula mRange = new Formula();

	Formula mDamage = new Formula();

	Formula mSlowing = new Formula();

	Formula mSlowingDuration = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		var charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		// There is no active period: the ability's effect comes from its shells' hits, not from a
		// timed state.
		var duration = 0.0f;

		mCooldown.Setup(charge, duration);
		mCooldown.Reset();

		// The Hit event delivers hits from every player, so OnHit has to filter them.
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	protected override void ClearEffects()
	{
	}

	public override void Tick(float timeslice)
	{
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
		mCooldown.SetTriggered();
	}

	public override void SetShell(Shell shell)
	{
		// If the asset fails to load, SetTrailTemplate is skipped.
		var template = ABM.Load<GameObject>("effects", "ability_shotgun");
		if (template)
		{
			shell.SetTrailTemplate(template);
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

	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		// Three conditions pick out this ability's hits: the dealer is this ability's owner, the
		// damage came from an ability, and the source data equals this ability's kind. Hits from
		// the owner's other abilities are therefore ignored.
		if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind)
		{
			var taker = Player.Get(damage.mTakerId);
			if (taker)
			{
				// Both formulas are evaluated on every hit, using the owner's current state.
				taker.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), mSlowingDuration.Evaluate(player, this));
			}
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		// The damage formula is read from configuration and shown here in the description text.
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade, true));
		desc = desc.Replace("[slowing_duration]", FormulaToString(mSlowingDuration, upgrade, "0.0"));

		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		// Base keys first; each case takes only fields[0], and "number" is parsed as an integer.
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown":
				mCharge.Read(fields[0]);
				break;

			case "number":
				mNumber = int.Parse(fields[0]);
				break;

			case "angle":
				mFanAngle.Read(fields[0]);
				break;

			case "speed":
				mSpeed.Read(fields[0]);
				break;

			case "range":
				mRange.Read(fields[0]);
				break;

			case "damage":
				mDamage.Read(fields[0]);
				break;

			case "slowing":
				mSlowing.Read(fields[0]);
				break;

			case "slowing_duration":
				mSlowingDuration.Read(fields[0]);
				break;
		}
	}
}
