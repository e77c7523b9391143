/*
 * Fires an ability shell on a cooldown that, on a damaging hit, caps the victim's speed and
 * freezes them for a configured time. Init sizes the cooldown and subscribes OnHit to the global
 * Hit event, and TriggerOnServer marks the cooldown triggered. On activation, Tick lights the
 * button, has the owner's client display and dispatch the shell, and plays the fire effect. OnHit
 * then applies the slow, the Frozen ailment and a matching visual.
 */
using System.IO;
using UnityEngine;

public class AbilitySlowshot : AbilityShoot
{
    Formula mCharge = new Formula();
    Formula mSlowing = new Formula();
    Formula mDuration = new Formula();

    protected override void Init()
    {
        // Computed once through the owner's cooldown augments; 0 is passed where the timed
        // abilities pass a duration.
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, 0);
        mCooldown.Reset();
        // A static subscription, so hits from every player arrive here and OnHit filters them.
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
            // Only the owner's client shows the banner and dispatches; every copy plays the fire
            // effect.
            if (player.isLocalPlayer)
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

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // Requires this owner, an ability source of this kind and more than 0 damage, so a hit
        // dealing 0 leaves the victim unaffected.
        if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind && damage.mDamage > 0)
        {
            Player taker = Player.Get(damage.mTakerId);
            if (taker != null)
            {
                // One duration is given to the speed cap, the ailment and the effect lifetime,
                // e.g. 2 s for all three.
                float duration = mDuration.Evaluate(player, this);
                // Adds a new timed SpeedLimit modifier on the victim for each qualifying hit, with
                // its strength taken from the 'slowing' formula.
                taker.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), duration);
                taker.ApplyAilment(AilmentType.Frozen, duration, Player.AilmentApplyMethod.Compare);
                GameObject pfb = ABM.Load<GameObject>("effects", "ability_slowing");
                if(pfb != null)
                {
                    GameObject go = GameObject.Instantiate(pfb);
                    go.transform.SetParent(taker.model.transform, false);
                    GameObject.Destroy(go, duration);
                }
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade = null)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }
    protected override void SerializeLine(string key, string[] fields)
    {
        // Matched keys read only fields[0], so an empty fields array throws.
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
        case "slowing":
            mSlowing.Read(fields[0]);
            break;
        case "duration":
            mDuration.Read(fields[0]);
            break;
        }
    }
}
