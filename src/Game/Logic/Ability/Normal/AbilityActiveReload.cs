/*
 * Implements a timed ability that refills the player's reload and applies a maximum-spread
 * modifier once the trigger is confirmed, then clears the modifier when the active window ends.
 * Init creates the modifier and the cooldown. The UI callback only sends a trigger request, and
 * TriggerOnServer starts the cooldown. Tick reacts to the cooldown's activate and deactivate
 * transitions.
 */
using System.IO;
using UnityEngine;

public class AbilityActiveReload : AbilityBase
{
    AttributeModifier.TemporaryModifier mMod;
    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mSpread = new Formula();
    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityActiveReload()
    {
    }

    protected override void Init()
    {
        // The modifier starts at 0, so it has no effect until activation; Tick then switches it
        // between the spread formula and 0.
        mMod = player.modifier.AddTemporaryModifier(AugmentType.MaxSpread, 0, -1);
        // The configured base cooldown is passed through the player's AbilityCooldown attribute
        // before the cooldown is set up.
        float cd = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cd, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    public override void Tick(float timeslice)
    {
        // The cooldown is advanced with RealTime.deltaTime rather than timeslice, and only the two
        // transition statuses are acted on.
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                player.SetCompletelyReloaded(0);
                mMod.mValue = mSpread.Evaluate(player, this);
                if (mUI)
                {
                    mUI.SetTriggered(true);
                }
                break;
            case CooldownStatus.OnDeactivate:
                mMod.mValue = 0;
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
        // A click does nothing while the cooldown is not ready. Otherwise it only sends a request;
        // SetTriggered runs in TriggerOnServer.
        if (mCooldown.ready)
        {
            var p = NetPacket.Create(UserMessage.AbilityTrigger);
            p.Push(kind);
            Servers.Forward.Send(p, false);
        }
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
            case "cooldown":
                mCharge.Read(fields[0]);
                break;
            case "spread":
                mSpread.Read(fields[0]);
                break;
            case "duration":
                mDuration.Read(fields[0]);
                break;
        }
    }

}
