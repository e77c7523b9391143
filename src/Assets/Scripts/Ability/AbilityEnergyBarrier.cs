/*
 * Energy barrier ability. After TriggerOnServer starts the cooldown, activation gives the owner a
 * shield amount and a visual effect on the model for the unleash duration, and both are cleared
 * when the cooldown deactivates. The button sends only the ability kind. The incoming message
 * either starts the cooldown or removes the effect early.
 */
using UnityEngine;
using Delegates;
using DataStructure;
using System.IO;

// [180927] ENERGY BARRIER
public class AbilityEnergyBarrier : AbilityBase
{
    GameObject mEffect;
    /// <summary>
    /// Set from the shield formula on activation, where the int cast truncates toward zero (149.8
    /// becomes 149), and reset to 0 on deactivation.
    /// </summary>
    int mRemainingShield;

    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mShield = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityEnergyBarrier()
	{
	}

    protected override void Init()
    {
        // Base charge time adjusted by the owner's AbilityCooldown modifiers. The duration formula
        // gives the unleash length.
        var cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    protected override void ClearEffects()
    {
        if (mEffect) 
        {
            GameObject.DestroyImmediate(mEffect);
        }
        mEffect = null;
    }

    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                mRemainingShield = (int)mShield.Evaluate(player, this);
                if (mUI) mUI.SetTriggered(true);
                if (player.isLocalPlayer) AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);

                // VFX
                mEffect = InstantiateEffect("ability_forge_armor_1");
                if (mEffect)
                {
                    mEffect.transform.SetParent(player.model.transform, false);
                }
                break;

            case CooldownStatus.Unleashing:
                break;

            case CooldownStatus.OnDeactivate:
                mRemainingShield = 0;
                if (mUI) mUI.SetTriggered(false);
                ClearEffects();
                break;
        }
    }

    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        // A value of 1 starts the cooldown. A value of 0 only removes the visual effect, leaving
        // the cooldown and shield value as they are. Any other value is ignored.
        short activate = br.ReadInt16();
        if(activate == 1)
        {
            mCooldown.SetTriggered();
        }
        else if(activate == 0)
        {
            ClearEffects();
        }
    }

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
        // The shield uses the hitpoint formatter, and the duration is shown with one decimal
        // place.
        desc = desc.Replace("[shield]", FormulaToStringHitpoint(mShield, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            // Keys this class does not handle are left to the base call above, and each formula
            // reads only the first field.
            case "cooldown":mCharge.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
            case "shield": mShield.Read(fields[0]); break;
        }
    }
}
