/*
 * Keeps one damage modifier on the owner. Its value is recomputed every time the owner is hit,
 * from a formula fed with the owner's current health fraction.
 */
using UnityEngine;

public class AbilityReversal : AbilityBase
{
    AttributeModifier.TemporaryModifier mModifierDamage;
    Formula mDamageBuff = new Formula();

    protected override void Init()
    {
        // Created once with value 0 and only its mValue is rewritten afterwards, so the ability
        // adds nothing until the first hit.
        mModifierDamage = player.modifier.AddTemporaryModifier(AugmentType.Damage, 0, -1);
        // Subscribe for the event so as soon as player is about to take damage, modify self damage.
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, OnHitTaken);
        // Seeds custom value 1, the same slot that OnHitTaken overwrites with the health ratio.
        mDamageBuff.SetCustomValue(1, 0.25f/* fix value */);
    }

    void OnHitTaken(Player taker, DataStructure.ShellDamage damage)
    {
        if(taker == player && player.hp > 0)
        {
            // The float cast keeps the division fractional, so 30 of 120 hp gives 0.25. Hits taken
            // at 0 hp or below are skipped, and the buff keeps its last value.
            float ratio = ((float)player.hp) / player.attributes.mMaxHP;
            mDamageBuff.SetCustomValue(1, ratio);
            mModifierDamage.mValue = mDamageBuff.Evaluate(player, this);
        }
    }

    protected override void SerializeLine(string key, string [] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "damage":
            mDamageBuff.Read(fields[0]);
            break;
        }
    }
}
