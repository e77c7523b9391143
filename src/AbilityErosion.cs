/*
 * Gives the player a shot that lowers the armor of whatever it hits. A UI press calls the
 * OnTrigger callback, and TriggerOnServer marks the cooldown as triggered. On the next Tick whose
 * cooldown status is OnActivate, the owning client fires through Dispatch. OnHit then reacts to
 * any Hit event in which this player dealt damage with this ability's kind: the target gets the
 * Eroded ailment and a timed armor modifier. Init evaluates the charge formula, so SerializeLine
 * must have filled the formulas before Init runs.
 */
using System.IO;
using UnityEngine;

public class AbilityErosion : AbilityShoot
{
    private Formula mCharge = new Formula ();
    private Formula mErosion = new Formula ();
    private Formula mDuration = new Formula ();
    
    protected override void Init ()
    {
        // The cooldown length is the configured charge value passed through the player's
        // AbilityCooldown modifier, so cooldown augments change it once, at Init.
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup (cooldown);
        mCooldown.Reset ();
        
        // Both effect assets are prepared here; SetShell loads the trail later.
        ABM.Prepare ("effects", "shell_erosion");
        ABM.Prepare ("effects", "ability_erosion_debuff");
        // The subscription receives every Hit event in the game; OnHit does the filtering.
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }

    public override void Tick(float timeslice)
    {
        // The cooldown advances by real frame time, not by the timeslice argument.
        switch (mCooldown.Tick (RealTime.deltaTime)) {
        case CooldownStatus.OnActivate:
            if (mUI) {
                mUI.SetTriggered (true);
            }
            // Only the owning client shows the ability and dispatches the shot; other copies only
            // update their UI state.
            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, 0);
                player.PlayerAbilityFireEffect (kind);
                Dispatch (false, 0f);
            }
            break;
        case CooldownStatus.OnDeactivate:
            if (mUI) {
                mUI.SetTriggered (false);
            }
            break;
        }
    }
    
    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered ();
    }
    
    public override void SetShell(Shell shell)
    {
        GameObject trailPrefab = ABM.Load <GameObject>("effects", "shell_erosion");
        if (trailPrefab) {
            shell.SetTrailTemplate (trailPrefab);
        }
    }

    private void OnHit (Player dealer, DataStructure.ShellDamage damage)
    {
        // Both checks are needed: the dealer check drops other players' hits, and the source check
        // drops this player's ordinary shots or other abilities.
        if (dealer == player && damage.mSourceData == kind) {
            Player target = Player.Get (damage.mTakerId);
            if (target) {
                // Duration is evaluated once and reused, so the ailment and the armor modifier get
                // the same length.
                float duration = mDuration.Evaluate (player, this);
                target.ApplyAilment (AilmentType.Eroded, duration, Player.AilmentApplyMethod.Compare);
                target.modifier.AddTemporaryModifier (AugmentType.Armor, mErosion.Evaluate (player, this), duration);
            }
        }
    }

    protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace ("[damage]", FormulaToStringDamage (mDamage, upgrade));
        desc = desc.Replace ("[erosion]", FormulaToStringPercentage (mErosion, upgrade, true));
        desc = desc.Replace ("[duration]", FormulaToString (mDuration, upgrade, "0.0"));

        return desc;
    }
    
    protected override void SerializeLine (string key, string[] fields)
    {
        // Keys shared with the base ability are handled first; keys that match no case here are
        // ignored.
        base.SerializeLine (key, fields);
        
        switch (key) {
        case "cooldown":
            mCharge.Read (fields [0]);
            break;
        case "speed":
            mSpeed.Read (fields [0]);
            break;
        case "damage":
            mDamage.Read (fields [0]);
            break;
        case "erosion":
            mErosion.Read (fields [0]);
            break;
        case "duration":
            mDuration.Read (fields [0]);
            break;
        }
    }
}
