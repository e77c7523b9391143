/*
 * Configures a cone barrage ultimate whose own code times the unleash phase, shows the ability
 * display for the local player, and gives shells a trail from the effects bundle. The button sends
 * a trigger packet while the cooldown is ready, and TriggerOnServer marks the cooldown triggered.
 * Most of the other formulas are only filled from config lines in this class.
 */
using System;
using System.IO;
public class AbilityConeBarrage : AbilityUltimate
{
    Formula mBatches = new Formula();
    Formula mNumPerBatch = new Formula();
    Formula mInterval = new Formula();
    Formula mAngle = new Formula();
    Formula mSpeed = new Formula();
    Formula mRange = new Formula();
    Formula mDamage = new Formula();

    /// <summary>
    /// Names the effect asset used for hits. The value is fixed for this ability.
    /// </summary>
    public override string hitEffect
    {
        get
        {
            return "ability_cone_barrage_1";
        }
    }

    protected override void Init()
    {
        base.Init();
        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        // The unleash time is the interval multiplied by the batch count truncated to an integer.
        // For example, an interval of 0.2 with batches evaluating to 5.9 gives 0.2 * 5 = 1.0
        // seconds.
        mCooldown.Setup(charge, mInterval.Evaluate(player, this) * (int)mBatches.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
    }

    /// <summary>
    /// Empty because the ability holds no effect objects, so the call on deactivation does nothing.
    /// </summary>
    protected override void ClearEffects()
    {
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;
            case CooldownStatus.OnDeactivate:
                ClearEffects();
                break;
            default:
                break;
        }
    }

    public override void SetShell(Shell shell)
    {
        // If the template fails to load, the shell's trail is left as it was.
        UnityEngine.GameObject template = ABM.Load<UnityEngine.GameObject>("effects", "ability_cone_barrage");
        if (template)
        {
            shell.SetTrailTemplate(template);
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
            NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
            np.Push((Int32)kind);
            Servers.Forward.Send(np);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Only the damage placeholder is filled; the other formulas do not appear in the text.
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch(key)
        {
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph": mChargePerHit.Read(fields[0]); break;
            case "cpk": mChargePerKill.Read(fields[0]); break;
            // The batch and num_per_batch values are read as formulas, so they may be fractional.
            // Init truncates the batch count with an int cast.
            case "batch": mBatches.Read(fields[0]); break;
            case "num_per_batch": mNumPerBatch.Read(fields[0]); break;
            case "interval": mInterval.Read(fields[0]); break;
            case "angle": mAngle.Read(fields[0]); break;
            case "speed": mSpeed.Read(fields[0]); break;
            case "range": mRange.Read(fields[0]); break;
            case "damage": mDamage.Read(fields[0]); break;
            default: break;
        }
    }
}
