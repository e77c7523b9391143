/*
 * Gives the player a timed armor state that can end early once its shield breaks. On activation it
 * attaches a visual to the player model and resets the shield-seen flag. While unleashing, it ends
 * the window once a shield has appeared and then dropped to zero. Deactivation removes the visual
 * through ClearEffects. The shield and deflect values appear here only in the description text.
 */
using System.IO;
using UnityEngine;

public class AbilityThornArmorMinor : AbilityBase
{
    /// <summary>
    /// Tracks whether a shield has been seen during the current activation.
    /// </summary>
    private bool mShieldApplied = false;

    private GameObject mEffect = null;

    private Formula mCharge = new Formula ();
    private Formula mDuration = new Formula ();
    private Formula mShield = new Formula ();
    private Formula mDeflect = new Formula ();

    private CooldownSystem mCooldown = new CooldownSystem ();
    
    protected override void Init ()
    {
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup (cooldown, mDuration.Evaluate (player, this));
        mCooldown.Reset ();
    }

    /// <summary>
    /// Only passes the call to the base; the visual is removed through ClearEffects instead.
    /// </summary>
    protected override void Clear()
    {
        base.Clear();
    }

    protected override void ClearEffects()
    {
        if (mEffect) {
            Object.DestroyImmediate (mEffect);
        }
        mEffect = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }
    public override void Tick(float timeslice)
    {
        // The base tick runs before this ability's cooldown is advanced and handled.
        base.Tick(timeslice);

        CooldownStatus state = mCooldown.Tick (RealTime.deltaTime);
        switch (state) {
        case CooldownStatus.OnActivate:
            mShieldApplied = false;
            GameObject prefab = ABM.Load <GameObject>("effects", "ability_thorn_armor");
            if (prefab) {
                // Any earlier visual is destroyed first, so only one stays attached.
                if (mEffect) {
                    Object.DestroyImmediate(mEffect);
                }
                mEffect = Object.Instantiate (prefab);
                mEffect.transform.SetParent (player.model.transform, false);
            }

            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, mCooldown.unleashDuration);
            }
            if (mUI) {
                mUI.SetTriggered(true);
            }
            break;

        case CooldownStatus.OnDeactivate:
            ClearEffects ();
            if (mUI) {
                mUI.SetTriggered(false);
            }
            break;

        case CooldownStatus.Unleashing:
            // Example: shield 0, no change; shield 30, flag set; shield back to 0, so
            // EndUnleashing. If no shield ever appears, the full duration runs.
            if (player.shield > 0) {
                mShieldApplied = true;
            }
            if (player.shield <= 0 && mShieldApplied) {
                mCooldown.EndUnleashing ();
            }
            break;
        }
    }
    
    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered ();
    }

    private void OnTrigger ()
    {
        if (mCooldown.ready) {
            NetPacket packet = NetPacket.Create (UserMessage.AbilityTrigger, false);
            packet.Push ((int)kind);
            Servers.Forward.Send (packet, false);
        }
    }

    protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace ("[shield]", FormulaToStringHitpoint(mShield, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        desc = desc.Replace ("[deflect]", FormulaToStringPercentage (mDeflect, upgrade, false));
        return desc;
    }
    
    protected override void SerializeLine (string key, string[] fields)
    {
        base.SerializeLine (key, fields);

        switch (key) {
        case "cooldown":
            mCharge.Read (fields [0]);
            break;
        case "duration":
            mDuration.Read (fields [0]);
            break;
        case "shield":
            mShield.Read (fields [0]);
            break;
        case "deflect":
            mDeflect.Read (fields [0]);
            break;
        }
    }
}
