/*
 * Implements a shot ability that fires a shell with a leeching trail once the trigger is
 * confirmed. Init sets a cooldown with no active duration and preloads the trail. The OnTrigger
 * that the UI calls is inherited from AbilityShoot, and TriggerOnServer starts the cooldown. Tick
 * dispatches the shot on activation. SetShell only swaps the trail template, and the leech value
 * appears in the description.
 */
using System.IO;
using UnityEngine;

public class AbilityLeech : AbilityShoot
{
    Formula mCharge = new Formula();
    Formula mLeech = new Formula();

    public AbilityLeech()
    {
    }

    protected override void Init()
    {
        float cd = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // With an active duration of 0, activation is a single instant that fires the shot.
        mCooldown.Setup(cd, 0);
        mCooldown.Reset();

        ABM.Prepare("effects", "shell_leeching");
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (mUI)
                {
                    mUI.SetTriggered(true);
                }
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this);
                    // Only the local player's instance dispatches the shot; every instance plays
                    // the fire effect.
                    Dispatch(false, 0);
                }
                player.PlayerAbilityFireEffect(kind);
                break;
            case CooldownStatus.OnDeactivate:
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

    public override void SetShell(Shell shell)
    {
        // The trail is loaded from the bundle prepared in Init. If it cannot be loaded, no trail
        // template is set.
        var go = ABM.Load<GameObject>("effects", "shell_leeching");
        if (go)
        {
            shell.SetTrailTemplate(go);
        }
    }

    override protected string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        // The leech formula is shown as a percentage, and the damage through the damage formatter.
        desc = desc.Replace("[leech]", FormulaToStringPercentage(mLeech, upgrade));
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
            case "speed":
                mSpeed.Read(fields[0]);
                break;
            case "damage":
                mDamage.Read(fields[0]);
                break;
            case "leech":
                mLeech.Read(fields[0]);
                break;
        }
    }

}
