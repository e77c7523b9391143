/*
 * Grants the owning player a damage bonus after they activate an ability, and removes it on their
 * next regular shot. Init creates one damage modifier at value 0 and subscribes to ability-trigger
 * and fire events. The trigger handler sets the modifier from the buff formula and applies a
 * DamageUp ailment. The fire handler zeroes the modifier and removes that ailment, using the end
 * time ApplyAilment returned.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilityChargeOnAbilityActivation : AbilityBase
{
    /// <summary>
    /// Added once in Init with value 0 and duration -1; afterwards only its mValue changes.
    /// </summary>
    AttributeModifier.TemporaryModifier mModDamage;

    Formula mDamageBuff = new Formula();

    /// <summary>
    /// End time returned by ApplyAilment, handed back to RemoveAilment in EndEffect.
    /// </summary>
    float mEndTime;

    public AbilityChargeOnAbilityActivation()
    {

    }

    protected override void Init()
    {
        mModDamage = player.modifier.AddTemporaryModifier(AugmentType.Damage, 0, -1);

        Events.Subscribe<Player, short>(EventEnum.AbilityTrigger,
            OnAbilityTrigger);

        Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire,
            OnFire);
    }

    protected override void Clear()
    {
        base.Clear();
    }

    void OnAbilityTrigger(Player dealer, short kind)
    {
        if (dealer == player)
        {
            // BarrelBoost activations and ultimates never start the buff.
            if (kind == (short)AbilityEnum.BarrelBoost)
                return;

            var ability = dealer.GetAbility(kind);
            if (ability is AbilityUltimate)
                return;

            // Re-evaluated on each activation, so a second activation overwrites the value rather
            // than adding to it.
            mModDamage.mValue = mDamageBuff.Evaluate(player, this);
            mEndTime = player.ApplyAilment(AilmentType.DamageUp, 999, Player.AilmentApplyMethod.Compare);
        }
    }

    void OnFire(Synchronizer.Firing firing)
    {
        if (firing.mPlayer == player
            && !firing.mIsAbility)
        {
            // Runs on every regular shot by the owner, whether or not a buff is active.
            EndEffect();
        }
    }

    void EndEffect()
    {
        player.RemoveAilment(AilmentType.DamageUp, mEndTime);
        mModDamage.mValue = 0;
    }
    
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mDamageBuff, upgrade));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "buff":
                {
                    mDamageBuff.Read(fields[0]);
                    break;
                }
        }
    }
    
};
