/*
 * Implements a timed shield ability that shows a shield effect on the player's model for the
 * active window once the trigger is confirmed, sized by the configured radius. The effect template
 * is loaded asynchronously in Init. If it has not arrived by activation, the window still runs and
 * the UI still toggles, but no effect appears. Deactivation and Clear both destroy the spawned
 * effect.
 */
using System.IO;
using UnityEngine;

public class AbilityEmittedShield : AbilityBase
{
    /// <summary>
    /// Converts radius units to model scale; for example, a radius of 60 gives a uniform scale of
    /// 3.
    /// </summary>
    const float unitScale = 1.0f / 20;
    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mRadius = new Formula();
    Formula mReduction = new Formula();
    CooldownSystem mCooldown = new CooldownSystem();
    GameObject mEffectTemplate;
    GameObject mEffect;

    public AbilityEmittedShield()
    {
    }

    protected override void Init()
    {
        float cd = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cd, mDuration.Evaluate(player, this));
        mCooldown.Reset();
        ABM.Prepare("effects", "ability_shield", delegate (Object data)
        {
            // Set from the load callback, so it stays null until the bundle has finished loading.
            mEffectTemplate = data as GameObject;
        });
    }

    protected override void Clear()
    {
        // Base cleanup runs first, and then the shield effect is destroyed.
        base.Clear();
        if (mEffect)
        {
            Object.DestroyImmediate(mEffect);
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
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (mEffectTemplate)
                {
                    mEffect = Object.Instantiate(mEffectTemplate);
                    // Parented with worldPositionStays false, so the effect follows the model
                    // using its own local transform.
                    mEffect.transform.SetParent(player.model.transform, false);
                    mEffect.transform.localScale = Vector3.one * mRadius.Evaluate(player, this) * unitScale;
                }
                if (mUI)
                {
                    mUI.SetTriggered(true);
                }
                break;
            case CooldownStatus.OnDeactivate:
                if (mEffect)
                {
                    Object.DestroyImmediate(mEffect);
                }
                mEffect = null;
                if (mUI)
                {
                    mUI.SetTriggered(false);
                }
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

    void OnTrigger()
    {
        // A click does nothing while the cooldown is not ready, and otherwise only sends a
        // request; SetTriggered runs in TriggerOnServer.
        if (mCooldown.ready)
        {
            var p = NetPacket.Create(UserMessage.AbilityTrigger);
            p.Push(kind);
            Servers.Forward.Send(p, false);
        }
    }

    override protected string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Fills the description: reduction as a percentage and duration as a plain value.
        desc = desc.Replace("[reduction]", FormulaToStringPercentage(mReduction, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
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
            case "radius":
                mRadius.Read(fields[0]);
                break;
            case "reduction":
                mReduction.Read(fields[0]);
                break;
        }
    }

}
