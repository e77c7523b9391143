/*
 * Runs a shield ultimate that can end early when its shield breaks. While unleashing, each tick
 * notes whether the player's shield has been above zero. Once it has, a later tick with the shield
 * at or below zero calls EndUnleashing. Activation resets that flag and puts the thorn armor
 * effect on the player model, and deactivation removes it through ClearEffects.
 */
using System.IO;
using UnityEngine;

public class AbilityThornArmor : AbilityUltimate
{
    /// <summary>
    /// Without this flag, a tick where the shield is still zero would end unleashing at once. With
    /// it, the ability ends only after the shield has been seen above zero and then drops. If the
    /// shield never rises above zero, unleashing runs its full duration.
    /// </summary>
    bool mShieldApplied = false;
    GameObject mEffect = null;

    Formula mDuration = new Formula();
    Formula mShield = new Formula();
    Formula mDeflect = new Formula();

    

    protected override void Init()
    {
        base.Init();

        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
    }

    /// <summary>
    /// Destroys the effect if present and nulls the field, so repeated calls do nothing further.
    /// </summary>
    protected override void ClearEffects()
    {
        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }
        mEffect = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        var s = mCooldown.Tick(RealTime.deltaTime);

        switch (s)
        {
            case CooldownStatus.OnActivate:
                mShieldApplied = false;

                var effect = ABM.Load<GameObject>("effects", "ability_thorn_armor");
                if (effect)
                {
                    // Destroys any effect left from an earlier activation so only one instance
                    // stays on the model.
                    if (mEffect)
                    {
                        GameObject.DestroyImmediate(mEffect);
                    }

                    mEffect = GameObject.Instantiate(effect) as GameObject;
                    mEffect.transform.SetParent(player.model.transform, false);
                }

                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;

            case CooldownStatus.OnDeactivate:
                ClearEffects();
                break;

            // Within one tick a positive shield sets the flag and fails the second check, so the
            // early end can only come on a later tick.
            case CooldownStatus.Unleashing:
                if (player.shield > 0)
                {
                    mShieldApplied = true;
                }

                if (player.shield <= 0 && mShieldApplied)
                {
                    // Shield has broken
                    mCooldown.EndUnleashing();
                }
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }
    

    /// <summary>
    /// Sends just the ability kind, and only while the cooldown is ready.
    /// </summary>
    void OnTrigger()
    {
        if (mCooldown.ready)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);

            Servers.Forward.Send(packet, false);
        }
    }
    
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[shield]", FormulaToStringHitpoint(mShield, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        desc = desc.Replace("[deflect]", FormulaToStringPercentage(mDeflect, upgrade, false));

        return desc;
    }

    /// <summary>
    /// "duration" sets the unleash time given to the cooldown, while "shield" and "deflect" fill
    /// the description placeholders; unknown keys are ignored.
    /// </summary>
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

                case "cph":
                    mChargePerHit.Read(fields[0]);
                    break;

                case "cpk":
                    mChargePerKill.Read(fields[0]);
                    break;

                case "shield":
                    mShield.Read(fields[0]);
                    break;

                case "deflect":
                    mDeflect.Read(fields[0]);
                    break;
            }
        }
    }
}
