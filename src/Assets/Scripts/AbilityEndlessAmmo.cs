/*
 * Ultimate that, while active, sets a reload-time modifier to 1 and a damage-reduction modifier to
 * the armor formula's value, then sets both to zero when it ends. When the cooldown is ready, the
 * UI button sends an AbilityTrigger packet. TriggerOnServer marks the cooldown triggered, and Tick
 * reacts to the OnActivate and OnDeactivate statuses the cooldown returns. The local player also
 * gets a full-screen HUD effect, which is removed on deactivation or in Clear.
 */
using UnityEngine;
using System.IO;

public class AbilityEndlessAmmo : AbilityUltimate
{
	/// <summary>
	/// These handles are created once in Init and reused for every activation; setting their value
	/// is what turns the bonus on or off.
	/// </summary>
	AttributeModifier.TemporaryModifier mModReloadTime;
	AttributeModifier.TemporaryModifier mModDamageReduction;

	AbilityFullScreenEffectWithHUD mEffect;

	Formula mDuration = new Formula();
	Formula mArmor = new Formula();

	protected override void Init()
	{
		base.Init();
		float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		// The active length comes from the duration formula; the charge has already passed through
		// the player's UltimateCharge augments.
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();

		mModReloadTime		 = player.modifier.AddTemporaryModifier(AugmentType.ReloadTime);
		mModDamageReduction  = player.modifier.AddTemporaryModifier(AugmentType.DamageReduction);
	}

	protected override void Clear ()
	{
		if (mEffect)
		{
			mEffect.Remove();
		}
		mEffect = null;

		base.Clear ();
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
	}

	public override void Tick (float timeslice)
	{
		base.Tick (timeslice);

		// The cooldown advances by RealTime.deltaTime, not by the timeslice argument.
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
		case CooldownStatus.OnActivate:
			mModDamageReduction.mValue = mArmor.Evaluate(player, this);
			mModReloadTime.mValue = 1.0f;

			if (player.isLocalPlayer)
			{
				mEffect = AbilityFullScreenEffectWithHUD.Create("ability_endless_ammo", true, mCooldown);
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
			}
			break;
		case CooldownStatus.OnDeactivate:
			mModDamageReduction.mValue = 0;
			mModReloadTime.mValue = 0;

			if (mEffect)
			{
				mEffect.Remove();
			}
			mEffect = null;
			break;
		}
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		mCooldown.SetTriggered();
	}

	private void OnTrigger ()
	{
		if (mCooldown.ready)
		{
			NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
			np.Push(this.kind);

			Servers.Forward.Send(np);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[armor]", FormulaToStringPercentage(mArmor, upgrade, false));
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine (key, fields);
		switch (key)
		{
		case "cooldown":
			mCharge.Read(fields[0]);
			break;
		case "duration":
			mDuration.Read(fields[0]);
			break;
		case "cph":
			mChargePerHit.Read(fields[0]);
			break;
		case "cpk":
			mChargePerKill.Read(fields[0]);
			break;
		case "armor":
			mArmor.Read(fields[0]);
			break;
		}
	}
}
