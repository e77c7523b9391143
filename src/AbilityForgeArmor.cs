/*
 * Grants a timed armor state that can end early. Init optionally creates one temporary modifier of
 * a configurable augment type, with a value of 0. Activation sets that modifier to the buff value
 * and attaches a visual to the player model; deactivation sets it back to 0 and removes the
 * visual, so the modifier is reused rather than re-added. While unleashing, the window ends early
 * once the player has had a shield during this activation and the shield has then dropped to zero.
 * mShieldApplied carries that "shield seen" state between ticks.
 */
using System.IO;
using UnityEngine;

public class AbilityForgeArmor : AbilityBase
{
    /// <summary>
    /// Stays null when buff_type is out of range, so every use checks it first.
    /// </summary>
    private AttributeModifier.TemporaryModifier mMod = null;
    private bool mShieldApplied = false;

    private GameObject mEffect = null;

    private Formula mCharge = new Formula ();
    private Formula mDuration = new Formula ();
    private Formula mShield = new Formula ();
    /// <summary>
    /// -1 means no buff; the "buff_type" key replaces it with an augment index.
    /// </summary>
    private int mBuffType = -1;
    private Formula mBuff = new Formula ();

    private CooldownSystem mCooldown = new CooldownSystem ();
    
    protected override void Init ()
    {
        // For example, a buff_type of -1, or one equal to or above NumOfAugmentType, skips the
        // modifier entirely. Otherwise the modifier starts at 0, so it has no effect until
        // activation.
        if (mBuffType >= 0 && mBuffType < (int)AugmentType.NumOfAugmentType) {
            mMod = player.modifier.AddTemporaryModifier ((AugmentType)mBuffType, 0f, -1f);
        }

        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // The second argument sets the unleash window from the duration formula; Tick later reads
        // it back through unleashDuration for the display.
        mCooldown.Setup (cooldown, mDuration.Evaluate (player, this));
        mCooldown.Reset ();

        ABM.Prepare ("effects", "ability_forge_armor");
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }

    protected override void Clear()
    {
        if (mEffect) {
            Object.DestroyImmediate (mEffect);
        }
        mEffect = null;
    }

    public override void Tick(float timeslice)
    {
        CooldownStatus state = mCooldown.Tick (RealTime.deltaTime);
        switch (state) {
        case CooldownStatus.OnActivate:
            if (mMod != null) {
                mMod.mValue = mBuff.Evaluate (player, this);
            }
            GameObject prefab = ABM.Load <GameObject>("effects", "ability_forge_armor");
            if (prefab) {
                // Any earlier instance is destroyed first, so repeated activations never leave two
                // visuals on the model.
                if (mEffect) {
                    Object.DestroyImmediate(mEffect);
                }
                mEffect = Object.Instantiate (prefab);
                mEffect.transform.SetParent (player.model.transform, false);
            }
            // Reset on each activation so that a shield seen during an earlier activation cannot
            // end this one.
            mShieldApplied = false;
            if (mUI) {
                mUI.SetTriggered(true);
            }
            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, mCooldown.unleashDuration);
            }
            break;

        case CooldownStatus.OnDeactivate:
            if (mMod != null) {
                mMod.mValue = 0f;
            }
            if (mUI) {
                mUI.SetTriggered(false);
            }
            if (mEffect) {
                Object.DestroyImmediate(mEffect);
            }
            mEffect = null;

            if (player.isLocalPlayer) {
                AbilityDisplay.HideAbility(kind);
            }
            break;

        case CooldownStatus.Unleashing:
            // Example: shield is 0 on the first ticks, so nothing happens; shield becomes 50, so
            // the flag is set; shield falls back to 0, so EndUnleashing is called. If no shield
            // ever appears, the window runs its full duration.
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

    /// <summary>
    /// The press only sends the ability kind to the server; the state change happens when
    /// TriggerOnServer runs.
    /// </summary>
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
        desc = desc.Replace ("[buff]", FormulaToStringPercentage (mBuff, upgrade, false));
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
        case "buff_type":
            // int.Parse throws on text that is not an integer.
            mBuffType = int.Parse (fields [0]);
            break;
        case "buff":
            mBuff.Read (fields [0]);
            break;
        }
    }
}
