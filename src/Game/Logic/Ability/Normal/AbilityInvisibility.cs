/*
 * Implements a timed ability that makes the player invisible, raises the speed limit and applies a
 * SpeedUp ailment once the trigger is confirmed, then undoes all three when the active window
 * ends. A Fire event from this player cuts the window short. For the local player it also shows
 * the ability display and a full-screen HUD effect. Clear removes that HUD if the ability is torn
 * down while it is showing.
 */
using System.IO;
using UnityEngine;

public class AbilityInvisibility : AbilityBase
{
    AttributeModifier.TemporaryModifier mModSpeed;
    AbilityFullScreenEffectWithHUD mHUD;

    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mSpeed = new Formula();
    Formula mReduction = new Formula();
    Formula mReductionDuration = new Formula();
    CooldownSystem mCooldown = new CooldownSystem();
    /// <summary>
    /// Holds the value returned by ApplyAilment. It is passed back to RemoveAilment so the matching
    /// SpeedUp entry is removed.
    /// </summary>
    float mEndTime;

    public AbilityInvisibility()
    {
    }

    protected override void Init()
    {
        mModSpeed = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0, -1);
        float cd = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cd, mDuration.Evaluate(player, this));
        mCooldown.Reset();

        // OnFire receives every Fire event and filters it down to this ability's own player.
        Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    protected override void Clear()
    {
        // The HUD exists only for the local player, so it may be null here.
        if (mHUD)
        {
            mHUD.Remove();
        }
        mHUD = null;
    }

    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                // The speed formula is evaluated at activation time, so a change to the player
                // between activations is picked up.
                mModSpeed.mValue = mSpeed.Evaluate(player, this);
                if (mUI)
                {
                    mUI.SetTriggered(true);
                }
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                    mHUD = AbilityFullScreenEffectWithHUD.Create("ability_invisibility", false);
                }
                player.forceInvisible = true;
                // The ailment is given the full unleash duration, and OnDeactivate removes it
                // explicitly using mEndTime.
                mEndTime = player.ApplyAilment(AilmentType.SpeedUp, mCooldown.unleashDuration);
                break;
            case CooldownStatus.OnDeactivate:
                mModSpeed.mValue = 0;
                if (mUI)
                {
                    mUI.SetTriggered(false);
                }
                if (mHUD)
                {
                    mHUD.Remove();
                }
                mHUD = null;
                // Invisibility and the speed modifier are both reset on deactivation, in the same
                // branch that removes the HUD.
                player.forceInvisible = false;
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.HideAbility(kind);
                }
                player.RemoveAilment(AilmentType.SpeedUp, mEndTime);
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
            var p = NetPacket.Create(UserMessage.AbilityTrigger);
            p.Push(kind);
            Servers.Forward.Send(p, false);
        }
    }

    void OnFire(Synchronizer.Firing firing)
    {
        if (firing.mPlayer == player)
        {
            // Ends the active window early as soon as this ability's player fires.
            mCooldown.EndUnleashing();
        }
    }

    override protected string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Fills the description's placeholders: duration as a plain value, speed as a percentage,
        // and the reduction duration.
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
        desc = desc.Replace("[speed]", FormulaToStringPercentage(mSpeed, upgrade));
        desc = desc.Replace("[reduction_duration]", FormulaToString(mReductionDuration, upgrade));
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
            case "speed":
                mSpeed.Read(fields[0]);
                break;
            case "reduction":
                mReduction.Read(fields[0]);
                break;
            case "reduction_duration":
                mReductionDuration.Read(fields[0]);
                break;
        }
    }

}
