/*
 * Spawns a healing circle effect at the caster's position when the ultimate activates and lets it
 * expire after the configured duration. The ability display is limited to the local player, but
 * the circle is spawned on every client that ticks this ability. The radius formula is only read
 * from config in this class.
 */
using System;
using System.IO;
public class AbilityHealingCircle : AbilityUltimate
{
    Formula mDuration = new Formula();
    Formula mRadius = new Formula();

    protected override void Init()
    {
        base.Init();
        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        // The duration is used both as the unleash length and, in Tick, as the effect's lifetime.
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
    }

    /// <summary>
    /// Empty because the spawned circle destroys itself on its own timer, so nothing is held for
    /// cleanup.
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
                UnityEngine.GameObject pfb = ABM.Load<UnityEngine.GameObject>("effects", "ability_healing_circle");
                if (pfb != null)
                {
                    UnityEngine.GameObject go = UnityEngine.Object.Instantiate(pfb);
                    // The circle is placed at the caster's position once and not parented, so it
                    // stays where it was cast while the player moves on.
                    go.transform.position = player.transform.position;
                    // Re-evaluates the duration formula instead of using unleashDuration. The two
                    // differ if the formula's result has changed since Init.
                    UnityEngine.Object.Destroy(go, mDuration.Evaluate(player, this));
                }
                break;
            case CooldownStatus.Unleashing:
                break;
            case CooldownStatus.OnDeactivate:
                ClearEffects();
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
            NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
            np.Push((Int32)kind);
            Servers.Forward.Send(np);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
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
            case "duration": mDuration.Read(fields[0]); break;
            case "radius": mRadius.Read(fields[0]); break;
            default: break;
        }
    }
}
