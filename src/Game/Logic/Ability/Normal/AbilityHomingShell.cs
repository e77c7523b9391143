/*
 * Implements a shot ability that fires a homing shell, with a pull taken from config, once the
 * trigger is confirmed. Init computes the cooldown with no active duration and preloads the trail
 * effect. OnTrigger asks AbilityShoot to send the shoot message, and TriggerOnServer starts the
 * cooldown. Tick fires the shot on activation through Dispatch. ApplySpecialShellMovement and
 * SetShell create and configure the HomingShell component that carries the shot.
 */
using System.IO;
using UnityEngine;

public class AbilityHomingShell : AbilityShoot
{
    Formula mCharge = new Formula();
    Formula mPull = new Formula();

    public AbilityHomingShell()
    {
    }

    protected override void Init()
    {
        float cd = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // The active duration is 0, so the shot happens at the OnActivate transition and nothing
        // runs over time.
        mCooldown.Setup(cd, 0);
        mCooldown.Reset();

        ABM.Prepare("effects", "shell_homing");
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
                }
                player.PlayerAbilityFireEffect(kind);
                // Here Dispatch runs on every player's instance, unlike the leech and piercing
                // abilities, which dispatch only for the local player.
                Dispatch(false, 0);
                break;
            case CooldownStatus.OnDeactivate:
                if (mUI)
                {
                    mUI.SetTriggered(false);
                }
                break;
        }
        if (mUI)
        {
            // Refreshed every tick: the button is enabled only while aiming has a lock-on that is
            // complete.
            mUI.GetComponent<UIButton2>().isEnabled = AimingController.lockon && AimingController.lockonComplete;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

    override protected void OnTrigger()
    {
        if (mCooldown.ready)
        {
            SendShootMessage(true);
        }
    }

    override public Shell ApplySpecialShellMovement()
    {
        var go = new GameObject("_HomingShell", typeof(HomingShell));
        return go.GetComponent<HomingShell>();
    }

    public override void SetShell(Shell shell)
    {
        var hs = shell as HomingShell;
        if (hs)
        {
            // Only the pull comes from config, and the other three parameters are 0. If the shell
            // is not a HomingShell, nothing is set.
            hs.Setup(0, 0, 0, mPull.Evaluate(player, this));
            var go = ABM.Load<GameObject>("effects", "shell_homing");
            if (go)
            {
                hs.SetTrailTemplate(go);
            }
        }
    }

    override protected string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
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
            case "pull":
                mPull.Read(fields[0]);
                break;
        }
    }

}
