/*
 * Fully reloads the owning player when they land a final blow with dealt damage. Init subscribes
 * to Hit events, and the handler keeps only this player's Dealt hits that are marked as the final
 * blow.
 */
using System;
using DataStructure;

public class AbilityReloadOnKill : AbilityBase
{
    public AbilityReloadOnKill()
    {

    }

    protected override void Init()
    {
        Events.Subscribe<Player, ShellDamage>(
            EventEnum.Hit,
            OnHit);
    }

    protected override void Clear()
    {
        base.Clear();
    }


    void OnHit(Player dealer, ShellDamage damage)
    {
        if (dealer == player)
        {
            // Both checks must pass: hits from other sources, or hits that do not finish the
            // target, change nothing.
            if (damage.mSource == ShellDamage.Source.Dealt
                && damage.mFinalBlow)
            {
                player.SetCompletelyReloaded(0);
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // This class has no keys of its own; only the base class parses config.
        base.SerializeLine(key, fields);
    }
};
