/*
 * Makes the player invisible and faster for a set time. Init creates a SpeedLimit modifier with a
 * value of 0. Activation sets it to the speed buff, applies CantAttack for the length of the
 * unleash window, forces full invisibility and attaches an effect to the player transform.
 * Deactivation zeroes the modifier, and ClearEffects turns invisibility off and removes the
 * effect. The heal-per-second value appears only in the description text.
 */
using System.IO;
using UnityEngine;

public class AbilityWraithForm : AbilityBase
{
    private AttributeModifier.TemporaryModifier mMod = null;
    private GameObject mEffect = null;

    private Formula mCharge = new Formula ();
    private Formula mDuration = new Formula ();
    private Formula mHPS = new Formula ();
    private Formula mSpeedBuff = new Formula ();

    private CooldownSystem mCooldown = new CooldownSystem ();
    
    protected override void Init ()
    {
        // Created once; Tick changes its value rather than adding or removing it.
        mMod = player.modifier.AddTemporaryModifier (AugmentType.SpeedLimit, 0f, -1f);

        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup (cooldown, mDuration.Evaluate (player, this));
        mCooldown.Reset ();
    }
    
    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }

    /// <summary>
    /// Invisibility is reset here together with the effect, so any call to this ends the visible
    /// parts of the form.
    /// </summary>
    protected override void ClearEffects()
    {
        player.forceInvisibleAll = false;
        if (mEffect) {
            Object.DestroyImmediate (mEffect);
        }
        mEffect = null;
    }

    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick (RealTime.deltaTime)) {
        case CooldownStatus.OnActivate:
            mMod.mValue = mSpeedBuff.Evaluate (player, this);
            // The ailment uses the same length as the unleash window, so it lasts as long as the
            // form.
            player.ApplyAilment (AilmentType.CantAttack, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
            if (mUI) {
                mUI.SetTriggered (true);
            }

            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, mCooldown.unleashDuration);
            }


            player.forceInvisibleAll = true;
            // May come back empty; the parent is only set when an effect exists.
            mEffect = InstantiateEffect("ability_wraith_form");
            if (mEffect) {
                mEffect.transform.SetParent(player.cachedTransform, false);
            }
            break;

        case CooldownStatus.OnDeactivate:
            // Reset to 0 rather than removed, so the next activation can reuse the same modifier.
            mMod.mValue = 0f;
            if (mUI) {
                mUI.SetTriggered (false);
            }
            ClearEffects();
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
        desc = desc.Replace ("[speed_buff]", FormulaToStringPercentage (mSpeedBuff, upgrade, false));
        desc = desc.Replace ("[hps]", FormulaToStringHitpoint (mHPS, upgrade));
        desc = desc.Replace ("[duration]", FormulaToString (mDuration, upgrade, "0.0"));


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
        case "speed_buff":
            mSpeedBuff.Read (fields [0]);
            break;
        case "hps":
            mHPS.Read (fields [0]);
            break;
        }
    }
}
