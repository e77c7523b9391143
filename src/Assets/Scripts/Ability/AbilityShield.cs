/*
 * Timed damage-reduction shield on a cooldown. A button press sends a trigger request only when
 * the cooldown is ready, and TriggerOnServer marks it triggered. On activation, Tick applies the
 * reduction, attaches the shield effect, lights the button and applies the ReductionUp ailment. On
 * deactivation, it clears the reduction, the button and the effect. Clear also removes the effect
 * if the ability is cleared while it is active.
 */
using System.IO;
using UnityEngine;

public class AbilityShield : AbilityBase
{
    AttributeModifier.TemporaryModifier mModReduction;
    GameObject mEffect;

    Formula mCharge = new Formula();
    Formula mReduction = new Formula();
    Formula mHealing = new Formula();
    Formula mDuration = new Formula();

    /// <summary>
    /// Drives both the charge and the active phase; the UI reads this same object through
    /// SetCooldownSystem.
    /// </summary>
    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityShield()
    {
        
    }

	protected override void Init()
	{
        // Created at 0; Tick only switches its value between the evaluated reduction and 0.
        mModReduction = player.modifier.AddTemporaryModifier(AugmentType.DamageReduction, 0, -1);
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // Charge and duration are evaluated once here, so later changes to them do not resize an
        // existing cooldown.
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
        if(mEffect)
        {
            // DestroyImmediate removes the effect within the same frame instead of at the end of
            // the frame.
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
            // The reduction is evaluated at activation time, not cached in Init.
            mModReduction.mValue = mReduction.Evaluate(player, this);
            mEffect = Effects.Instantiate("ability_shield1");
            if(mEffect)
            {
                mEffect.transform.SetParent(player.model.transform, false);
            }
            if(mUI)
            {
                mUI.SetTriggered(true);
            }
            if (player.isLocalPlayer)
            {
                AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
            }
            // The ailment lasts the cooldown's unleash duration, the same length the owner's
            // banner is shown for.
            player.ApplyAilment(AilmentType.ReductionUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
            break;
        case CooldownStatus.OnDeactivate:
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
        desc = desc.Replace("[reduction]", FormulaToStringPercentage(mReduction, upgrade, true));
        desc = desc.Replace("[healing]", FormulaToStringPercentage(mHealing, upgrade, false));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Only fields[0] is read for each matched key.
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "cooldown":
            mCharge.Read(fields[0]);
            break;
        case "reduction":
            mReduction.Read(fields[0]);
            break;
        case "healing":
            mHealing.Read(fields[0]);
            break;
        case "duration":
            mDuration.Read(fields[0]);
            break;
        }
    }
}
