/*
 * A timed buff ability that temporarily raises its owner's speed limit and damage reduction.
 * Pressing sends a trigger packet only when the cooldown is ready, and TriggerOnServer marks the
 * cooldown triggered. Tick applies the modifiers, UI state and model effect when the cooldown
 * activates, and removes the UI state and effect when it deactivates. Formulas come from keyed
 * config lines in SerializeLine.
 */
using System.IO;
using UnityEngine;

public class AbilityAtkDefBuff : AbilityBase
{
	Formula mCharge = new Formula();
	Formula mDuration = new Formula();
	Formula mSpeedBuff = new Formula();
	Formula mReduction = new Formula();
	CooldownSystem mCooldown = new CooldownSystem();
	GameObject mEffect;

	protected override void Init()
	{
		float cdtime = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		// The active phase is the duration formula minus 0.2 s, so a duration of 5 gives 4.8 s.
		// The modifiers and the on-screen display use this shorter value, while [duration] in the
		// description still shows the full formula.
		mCooldown.Setup(cdtime, mDuration.Evaluate(player, this) - 0.2f);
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
			DestroyImmediate(mEffect);
		}
		mEffect = null;
	}

	public override void Tick(float timeslice)
	{
		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);
		switch (status)
		{
		case CooldownStatus.OnActivate:
                // Both modifiers last the active phase. The effect is parented to the tank model
                // with worldPositionStays false, so it keeps its local offset and moves with the
                // tank.
                player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit,
			mSpeedBuff.Evaluate(player, this), mCooldown.unleashDuration);
                player.modifier.AddTemporaryModifier(AugmentType.DamageReduction,
                mReduction.Evaluate(player, this), mCooldown.unleashDuration);
			if (mUI)
			{
				mUI.SetTriggered(true);
			}
			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
			}
			mEffect = InstantiateEffect("ability_atkdef_buff");
			if (mEffect)
			{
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
		mCooldown.SetTriggered();
	}
    void OnTrigger()
	{
		if (mCooldown.ready)
        {
            NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);
            Servers.Forward.Send(packet, false);
        }
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
        desc = desc.Replace("[speed_buff]", FormulaToStringPercentage(mSpeedBuff, upgrade, false));
        desc = desc.Replace("[reduction]", FormulaToStringPercentage(mReduction, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);
		if (key != null)
		{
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
			case "reduction":
				mReduction.Read(fields[0]);
				break;
			}
		}
	}
}
