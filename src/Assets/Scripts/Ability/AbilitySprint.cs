/*
 * Timed sprint on a cooldown that raises the owner's speed cap and damage reduction together. Init
 * creates both modifiers at 0 and sizes the cooldown from the charge and duration lines. A press
 * sends a trigger request only when the cooldown is ready, and TriggerOnServer marks it triggered.
 * On activation, Tick sets both values, applies the SpeedUp and ReductionUp ailments, attaches the
 * sprint effect and shows the owner's banner. On deactivation, it zeroes both values and removes
 * the effect.
 */
using System.IO;
using UnityEngine;

public class AbilitySprint : AbilityBase
{
    AttributeModifier.TemporaryModifier mModSpeed;
    AttributeModifier.TemporaryModifier mModReduction;
    GameObject mEffect;

    Formula mCharge = new Formula();
    Formula mSpeedBuff = new Formula();
    Formula mReduction = new Formula();
    Formula mDuration = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilitySprint()
    {
        
    }

	protected override void Init()
	{
        // Both modifiers are created once at 0; Tick only rewrites their values.
        mModSpeed = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0, -1);
        mModReduction = player.modifier.AddTemporaryModifier(AugmentType.DamageReduction, 0, -1);
        // Charge goes through the owner's cooldown augments and duration becomes the active phase,
        // both evaluated once here.
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
        if(mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }
        mEffect = null;
    }
    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }
	public override void Tick(float timeslice)
	{
        switch(mCooldown.Tick(RealTime.deltaTime))
        {
        case CooldownStatus.OnActivate:
            // Both buffs are evaluated at activation time, not cached in Init.
            mModSpeed.mValue = mSpeedBuff.Evaluate(player, this);
            mModReduction.mValue = mReduction.Evaluate(player, this);
            // Both ailments get the unleash duration, the same length the owner's banner is shown
            // for.
            player.ApplyAilment(AilmentType.SpeedUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
            player.ApplyAilment(AilmentType.ReductionUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
            // Null-checked because Instantiate may return nothing; every destroy path checks it as
            // well.
            mEffect = Effects.Instantiate("ability_sprint");
            if(mEffect)
            {
                mEffect.transform.SetParent(player.model.transform, false);
            }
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
            // Only the modifier values are reset here; the ailments applied on activation carry
            // their own duration.
            mModSpeed.mValue = 0;
            mModReduction.mValue = 0;
            if (mUI)
            {
                mUI.SetTriggered(false);
            }
            if(mEffect)
            {
                GameObject.DestroyImmediate(mEffect);
            }
            mEffect = null;
            break;
        }
	}

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

	void OnTrigger()
    {
        // A press while the cooldown is not ready sends nothing.
        if(mCooldown.ready)
        {
            NetPacket request = NetPacket.Create(UserMessage.AbilityTrigger, false);
            request.Push(kind);
            Servers.Forward.Send(request, false);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade = null)
    {
        desc = desc.Replace("[speed]", FormulaToStringPercentage(mSpeedBuff, upgrade, false));
        desc = desc.Replace("[reduction]", FormulaToStringPercentage(mReduction, upgrade, false));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Matched keys read only fields[0], so an empty fields array throws.
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "cooldown":
            mCharge.Read(fields[0]);
            break;
        case "speed":
            mSpeedBuff.Read(fields[0]);
            break;
        case "reduction":
            mReduction.Read(fields[0]);
            break;
        case "duration":
            mDuration.Read(fields[0]);
            break;
        }
    }
}
