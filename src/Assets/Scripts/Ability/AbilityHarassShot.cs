/*
 * Fires an ability shell on a cooldown that, on a damaging hit, stops the victim from attacking
 * for a configured time and shows an effect on them for as long. Init sizes the cooldown and
 * subscribes OnHit to the global Hit event, and TriggerOnServer marks the cooldown triggered. On
 * activation, Tick updates the button, has the owner's client display and dispatch the shot, and
 * plays the fire effect. SetShell gives each shell this ability's own trail.
 */
using System.IO;
using UnityEngine;

public class AbilityHarassShot : AbilityShoot
{
    Formula mCharge = new Formula();
    Formula mAilmentDuration = new Formula();


    protected override void Init()
    {
        // Computed once from the 'cooldown' line through the owner's cooldown augments; 0 is
        // passed where timed abilities pass a duration.
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, 0);
        mCooldown.Reset();
        // A static subscription, so OnHit sees hits from every player and has to filter them
        // itself.
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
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
            // Only the owning client shows the banner and calls Dispatch; the fire effect below
            // plays on every copy.
            if(player.isLocalPlayer)
            {
                AbilityDisplay.DisplayAbility(this, 0);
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
        // If the trail prefab cannot be loaded, the shell is left with whatever trail it already
        // had.
        GameObject go = ABM.Load<GameObject>("effects", "ability_trail_harass_shot");
        if(go)
        {
            shell.SetTrailTemplate(go);
        }
    }

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // Besides matching owner, source and ability kind, the hit must have dealt more than 0
        // damage, so a hit dealing 0 applies nothing.
        if(dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind && damage.mDamage > 0)
        {
            Player taker = Player.Get(damage.mTakerId);
            if(taker)
            {
                // cause ailment
                float duration = mAilmentDuration.Evaluate(player, this);
                taker.ApplyAilment(AilmentType.CantAttack, duration, Player.AilmentApplyMethod.Compare);
                GameObject pfbEffect = ABM.Load<GameObject>("effects", "ability_harass_missile_1");
                if(pfbEffect)
                {
                    GameObject go = GameObject.Instantiate(pfbEffect);
                    go.transform.SetParent(taker.model.transform, false);
                    Destroy(go, duration);
                }
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade = null)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        // Shown with one decimal place, e.g. 2.5.
        desc = desc.Replace("[duration]", FormulaToString(mAilmentDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // The base handles its keys first; each matched key reads only fields[0], so an empty
        // fields array throws.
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
        case "duration":
            mAilmentDuration.Read(fields[0]);
            break;
        }
    }
}
