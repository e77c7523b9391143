/*
 * Implements a self buff that applies a temporary ReloadTime modifier to its owner. The button
 * sends a trigger request. TriggerOnServer starts the cooldown without reading anything from the
 * message. When the cooldown reports activation, Tick applies the modifier for the unleash
 * duration. The description text also shows a damage buff value and a count read from
 * configuration.
 */
using System.IO;
using UnityEngine;

public class AbilityReloadBuff : AbilityBase
{
	/// <summary>
	/// Read from "damage_buff_num" with int.Parse and used in this class only as text in the
	/// description.
	/// </summary>
	int mDamageBuffNumber = 0;

	GameObject mEffect = null;

	Formula mCharge = new Formula();

	Formula mDuration = new Formula();

	Formula mReloadBuff = new Formula();

	Formula mDamageBuff = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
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
				// The modifier lasts the unleash duration, the same length shown to the local
				// player by AbilityDisplay.
				player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, mReloadBuff.Evaluate(player, this), mCooldown.unleashDuration);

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
		// The message body is not read; receiving the message is enough to start the cooldown.
		mCooldown.SetTriggered();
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
		// FormulaToStringPercentage takes a flag, true for the reload buff and false for the
		// damage buff.
		desc = desc.Replace("[reload_buff]", FormulaToStringPercentage(mReloadBuff, upgrade, true));
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		desc = desc.Replace("[damage_buff_num]", mDamageBuffNumber.ToString());
		desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade, false));

		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown":
				mCharge.Read(fields[0]);
				break;

			case "duration":
				mDuration.Read(fields[0]);
				break;

			case "reload_buff":
				mReloadBuff.Read(fields[0]);
				break;

			case "damage_buff":
				mDamageBuff.Read(fields[0]);
				break;

			case "damage_buff_num":
				// int.Parse throws a FormatException if the field is not an integer.
				mDamageBuffNumber = int.Parse(fields[0]);
				break;
		}
	}
}
