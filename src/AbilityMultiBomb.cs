/*
 * Sets up a multi-bomb ultimate whose own code handles only cooldown timing, the local ability
 * display and triggering. TriggerOnServer reads a 16-bit mode from the payload and triggers the
 * cooldown only for mode 0; any other mode is read and ignored. The description text is returned
 * unchanged.
 */
using System;
using System.IO;
public class AbilityMultiBomb : AbilityUltimate
{
    Formula mDuration = new Formula();
    protected override void Init()
    {
        base.Init();
        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        // The unleash phase lasts the configured duration, even though activation passes 0 to the
        // ability display.
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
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
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, 0);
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
        // The Int16 is read before the check, and a payload with fewer than two bytes left makes
        // ReadInt16 throw EndOfStreamException.
        Int16 mode = br.ReadInt16();
        if (mode == 0)
        {
            mCooldown.SetTriggered();
        }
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
        // No placeholders are substituted, so the configured text is shown as it is.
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
            default: break;
        }
    }
}
