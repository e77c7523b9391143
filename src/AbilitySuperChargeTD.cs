/*
 * Grants the caster a temporary reload-time modifier and a ReloadUp ailment for the unleash
 * duration when the ultimate activates. The local player also gets a full-screen HUD tied to the
 * cooldown, which is removed on deactivation or on Clear. The button sends an AbilityTrigger
 * packet while the cooldown is ready, and TriggerOnServer marks the cooldown triggered.
 */
using System;
using System.IO;
using System.Collections.Generic;
public class AbilitySuperChargeTD : AbilityUltimate
{
    AbilityFullScreenEffectWithHUD mHUD;
    Formula mDuration = new Formula();
    Formula mReloadBuff = new Formula();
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
        // Removes the HUD if Clear runs while it is still showing. The null check also covers
        // non-local players, who never create one.
        if(mHUD)
        {
            mHUD.Remove();
        }
        mHUD = null;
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
                // The modifier and the ailment both last unleashDuration, so they end with the
                // active phase and OnDeactivate only removes the HUD.
                player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, mReloadBuff.Evaluate(player, this), mCooldown.unleashDuration);
                player.ApplyAilment(AilmentType.ReloadUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
                if(player.isLocalPlayer)
                {
                    mHUD = AbilityFullScreenEffectWithHUD.Create("ability_supercharge", true, mCooldown);
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;
            case CooldownStatus.OnDeactivate:
                if (mHUD)
                {
                    mHUD.Remove();
                    mHUD = null;
                }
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
        // The reload formula is shown as a percentage and the duration as a plain value.
        desc = desc.Replace("[reload]", FormulaToStringPercentage(mReloadBuff, upgrade));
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
            case "reload": mReloadBuff.Read(fields[0]); break;
            default: break;
        }
    }
}
