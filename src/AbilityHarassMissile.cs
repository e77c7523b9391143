/*
 * Fires a homing missile ultimate and applies a Malfunctioning ailment to whoever it hits. The
 * unleash duration is zero, so activation is immediate. On activation the local player dispatches
 * a shot at the configured speed, using the HomingShell that ApplySpecialShellMovement builds and
 * the trail that SetShell attaches. Init subscribes OnHit to the global Hit event. OnHit filters
 * for damage from this player's own ability kind before applying the ailment and an effect to the
 * target.
 */
using System;
using System.IO;
public class AbilityHarassMissile : AbilityUltimate
{
    /// <summary>
    /// These three constants are handed to HomingShell.Setup unchanged. maxSpread is 45 degrees in
    /// radians, about 0.785.
    /// </summary>
    const float pull = 1000f;
    const float spreadCoeff = 0.01134464f;
    const float maxSpread = 45 * (float)Math.PI / 180;
    Formula mSpeed = new Formula();
    Formula mDamage = new Formula();
    Formula mEffectDuration = new Formula();

    protected override void Init()
    {
        base.Init();
        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        // A zero unleash duration means the ability has no timed active phase of its own.
        mCooldown.Setup(charge, 0);
        mCooldown.Reset();
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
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
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, 0);
                    // Only the local player's client calls Dispatch here.
                    Dispatch(mSpeed.Evaluate(player, this));
                }
                break;
            case CooldownStatus.OnDeactivate:
                break;
            default:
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
            // Unlike the other ultimates, this one sends a shoot message rather than an
            // AbilityTrigger packet.
            SendShootMessage(true);
        }
    }

    public override Shell ApplySpecialShellMovement()
    {
        // A new GameObject with a HomingShell component is created on each call, and the first
        // Setup argument is 0.
        var pfb = new UnityEngine.GameObject("_HomingShell", typeof(HomingShell));
        var ss = pfb.GetComponent<HomingShell>();
        ss.Setup(0, spreadCoeff, maxSpread, pull);
        return ss;
    }

    public override void SetShell(Shell shell)
    {
        UnityEngine.GameObject template = ABM.Load<UnityEngine.GameObject>("effects", "ability_harass_missile");
        if (template)
        {
            shell.SetTrailTemplate(template);
        }
    }

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // The Hit event is raised for every player's hits, so the handler checks the dealer, the
        // damage source and the ability kind before acting.
        if (dealer != player)
        {
            return;
        }
        if (damage.mSource != DamageSource.Ability || damage.mSourceData != kind)
        {
            return;
        }
        var taker = Player.Get(damage.mTakerId);
        if (taker)
        {
            // The duration comes from the caster's formula. Compare is passed as the ailment apply
            // method.
            float dt = mEffectDuration.Evaluate(player, this);
            taker.ApplyAilment(AilmentType.Malfunctioning, dt, Player.AilmentApplyMethod.Compare);
            UnityEngine.GameObject pfb = ABM.Load<UnityEngine.GameObject>("effects", "ability_harass_missile_1");
            if (pfb)
            {
                UnityEngine.GameObject go = UnityEngine.Object.Instantiate(pfb);
                go.transform.SetParent(taker.model.transform, false);
                // The attached effect lives exactly as long as the ailment duration dt.
                UnityEngine.Object.Destroy(go, dt);
            }
        }
    }
    
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mEffectDuration, upgrade));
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
            case "speed": mSpeed.Read(fields[0]); break;
            case "damage": mDamage.Read(fields[0]); break;
            case "duration": mEffectDuration.Read(fields[0]); break;
            default: break;
        }
    }
}
