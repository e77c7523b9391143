/*
 * Fires an ability shell on a cooldown and, when that shell hits someone, attaches a burning
 * effect to the victim for the whole damage-over-time span. Init sizes the cooldown and subscribes
 * OnHit to the global Hit event, and TriggerOnServer marks the cooldown triggered. On activation,
 * Tick plays the fire effect, and the owner's client shows the banner and dispatches the shell.
 * All values come from config lines parsed by SerializeLine.
 */
using System.IO;
using UnityEngine;

public class AbilityFirebomb : AbilityShoot
{
    Formula mCharge = new Formula();

    Formula mDotDamage = new Formula();
    Formula mDotTimes = new Formula();
    Formula mDotInterval = new Formula();

    protected override void Init()
    {
        // The cooldown is the configured charge time passed through the owner's ability-cooldown
        // augments and is computed once here. The 'cooldown' line must already have been read for
        // its value to apply. Setup gets 0 where the timed abilities pass their duration.
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, 0);
        mCooldown.Reset();
        // Events.Subscribe is a static call, so OnHit receives hits dealt by every player, not
        // just this ability's owner.
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
        // Requests the prefab ahead of time so OnHit can load it on a hit; Load may still return
        // nothing, which OnHit checks.
        ABM.Prepare("effects", "ability_firebomb");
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
            player.PlayerAbilityFireEffect(kind);
            if(mUI)
            {
                mUI.SetTriggered(true);
            }
            // Every copy plays the fire effect above, but only the owner's client shows the
            // ability banner and calls Dispatch.
            if(player.isLocalPlayer)
            {
                AbilityDisplay.DisplayAbility(this, 0);
                Dispatch(false, 0);
            }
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

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // Keeps only hits from this owner's shell of this ability kind; there is no damage check
        // here, so a hit dealing 0 still gets the effect.
        if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind)
        {
            // create dot effect on taker.
            Player taker = Player.Get(damage.mTakerId);
            GameObject pfb = ABM.Load<GameObject>("effects", "ability_firebomb");
            if(taker != null && pfb)
            {
                GameObject go = Instantiate(pfb);
                go.transform.SetParent(taker.model.transform, false);
                // The effect lives for interval times count, e.g. 0.5 s between ticks over 6 ticks
                // keeps it for 3 s.
                GameObject.Destroy(go, mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this));
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade = null)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[dotdamage]", FormulaToStringDotDamage(mDotDamage, mDotTimes, upgrade));
        desc = desc.Replace("[duration]", FormulaToStringDotDuration(mDotInterval, mDotTimes, upgrade));
        return desc;
    }

    protected override void SerializeLine(string key, string [] fields)
    {
        // The base reads its own keys first. Only fields[0] is read, so a matched key with an
        // empty fields array throws IndexOutOfRangeException, and unmatched keys are ignored here.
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
        case "dot":
            mDotDamage.Read(fields[0]);
            break;
        case "dottimes":
            mDotTimes.Read(fields[0]);
            break;
        case "dotinterval":
            mDotInterval.Read(fields[0]);
            break;
        }
    }
}
