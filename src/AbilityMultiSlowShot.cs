/*
 * Runs a shot-style ultimate that is requested with a packet. The packet carries either a
 * completed lock-on target's ID or, failing that, a zero followed by the aimed point.
 * TriggerOnServer only moves the cooldown to its triggered state, and activation shows the ability
 * display with no duration. Shells passed to SetShell get this ability's trail effect. Config keys
 * reach their formulas through a lazily built static index table.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityMultiSlowShot : AbilityUltimate
{
    /// <summary>
    /// Shared by all instances and built on the first non-null key; maps config keys to switch
    /// indices.
    /// </summary>
    static Dictionary<string, int> sKeyIndices;
    
    /// <summary>
    /// Second argument to the cooldown's Setup in Init, read from the "charge" key.
    /// </summary>
    Formula mUnleashCharge = new Formula();
    Formula mNumber = new Formula();
    Formula mSpeed = new Formula();
    Formula mDamage = new Formula();
    Formula mSlow = new Formula();
    Formula mSlowDuration = new Formula();

    protected override void Init()
    {
        base.Init();

        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mUnleashCharge.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        // Process unleashing timing logic here...
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    // Passes zero as the display duration.
                    AbilityDisplay.DisplayAbility(this, 0.0f);
                }
                break;

            case CooldownStatus.OnDeactivate:
                break;
        }
    }

    /// <summary>
    /// Reads nothing from the stream, so any target data in the packet goes unused here.
    /// </summary>
    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }
    

    void OnTrigger()
    {
        if (mCooldown.ready)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);

            // A lock-on counts only when it exists and has completed. Otherwise a zero short is
            // sent, then the aimed center as three floats.
            if (AimingController.lockon != null && AimingController.lockonComplete)
            {
                packet.Push(AimingController.lockon.playerID);
            }
            else
            {
                packet.Push((short)0);
                var pos = AimingController.aimedCenter;
                packet.Push(pos.x);
                packet.Push(pos.y);
                packet.Push(pos.z);
            }

            Servers.Forward.Send(packet, false);
        }
    }

    public override void SetShell(Shell shell)
    {
        var effect = ABM.Load<GameObject>("effects", "ability_multi_slow_shot");
        shell.SetTrailTemplate(effect);                             
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Placeholders are filled from the formulas for the given upgrade: a whole number for
        // [number], a percentage for [slow] and one decimal place for [duration].
        desc = desc.Replace("[number]", FormulaToString(mNumber, upgrade, "N0"));
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[slow]", FormulaToStringPercentage(mSlow, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mSlowDuration, upgrade, "0.0"));

        return desc;
    }

    /// <summary>
    /// Each known key's index picks the formula that parses fields[0], and keys missing from the
    /// table are ignored; for example, "slow" maps to 7, which reads mSlow.
    /// </summary>
    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        if (key != null)
        {
            if (sKeyIndices == null)
            {
                sKeyIndices = new Dictionary<string, int>(9)
                {
                    {"cooldown",            0},
                    {"cph",                 1},
                    {"cpk",                 2},
                    {"charge",              3},
                    {"number",              4},
                    {"speed",               5},
                    {"damage",              6},
                    {"slow",                7},
                    {"duration",            8}
                    
                };
            }
            
            int value;

            if (sKeyIndices.TryGetValue(key, out value))
            {
                switch (value)
                {
                    case 0: mCharge.Read(fields[0]); break;
                    case 1: mChargePerHit.Read(fields[0]); break;
                    case 2: mChargePerKill.Read(fields[0]); break;
                    case 3: mUnleashCharge.Read(fields[0]); break;
                    case 4: mNumber.Read(fields[0]); break;
                    case 5: mSpeed.Read(fields[0]); break;
                    case 6: mDamage.Read(fields[0]); break;
                    case 7: mSlow.Read(fields[0]); break;
                    case 8: mSlowDuration.Read(fields[0]); break;
                }
            }
        }
    }
}
