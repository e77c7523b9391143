/*
 * Fires a ranged shot with its own trail. The cooldown is set up from the charge formula alone,
 * with no unleash window. On activation, every copy plays the fire effect and updates the UI, but
 * only the owning client calls Dispatch, passing the range evaluated at that moment. SerializeLine
 * reads the cooldown, speed, range, damage and tag bonus values.
 */
using System.IO;
using UnityEngine;

public class AbilityTaggedShot : AbilityShoot
{
    private Formula mCharge = new Formula();
    private Formula mRange = new Formula();
    private Formula mTagBonus = new Formula();
    
    protected override void Init ()
    {
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // A single-argument Setup, unlike the timed abilities, which pass a duration.
        mCooldown.Setup (cooldown);
        mCooldown.Reset ();
    }
    
    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }
    
    /// <summary>
    /// Empty, but still called on deactivation, which keeps the same cleanup point as the other
    /// abilities.
    /// </summary>
    protected override void ClearEffects()
    {}
    
    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick (RealTime.deltaTime)) {
        case CooldownStatus.OnActivate:
            // Runs on every copy of the player, not only the owner.
            player.PlayerAbilityFireEffect (kind);
            if (mUI) {
                mUI.SetTriggered (true);
            }
            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, 0f);
                // Range is evaluated at fire time, so modifiers active at that moment apply.
                Dispatch (true, mRange.Evaluate(player, this));
            }
            break;
        case CooldownStatus.OnDeactivate:
            if (mUI) {
                mUI.SetTriggered (false);
            }
            ClearEffects ();
            break;
        }
    }
    
    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered ();
    }
    
    public override void SetShell(Shell shell)
    {
        GameObject trailPrefab = ABM.Load <GameObject>("effects", "ability_deadeye_trail");
        if (trailPrefab) {
            shell.SetTrailTemplate (trailPrefab);
        }
    }

    protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace ("[damage]", FormulaToStringDamage (mDamage, upgrade));
        // The tag bonus appears only in the description text here.
        desc = desc.Replace ("[tag_bonus]", FormulaToStringPercentage (mTagBonus, upgrade, false));

        return desc;
    }
    
    protected override void SerializeLine (string key, string[] fields)
    {
        base.SerializeLine (key, fields);

        switch (key) {
        case "cooldown":
            mCharge.Read (fields [0]);
            break;
        case "speed":
            mSpeed.Read (fields [0]);
            break;
        case "range":
            mRange.Read (fields [0]);
            break;
        case "damage":
            mDamage.Read (fields [0]);
            break;
        case "tag_bonus":
            mTagBonus.Read (fields [0]);
            break;
        }
    }
}
