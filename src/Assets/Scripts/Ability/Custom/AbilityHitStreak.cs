/*
 * Counts the owning player's consecutive hits and resets the count when they miss. Init zeroes the
 * counter and subscribes to Hit and MissShot. Each handler ignores events for other players.
 * Streak and buff formulas are read from config, and the description is returned unchanged.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilityHitStreak : AbilityBase
{
    int mCount;

    Formula mStreak = new Formula();
    Formula mDamageBuff = new Formula();
    
    public AbilityHitStreak()
    {

    }

    protected override void Init()
    {
        // Zeroed here so re-initialising an instance starts a fresh streak.
        mCount = 0;

        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, 
            OnHit);

        Events.Subscribe<Player>(EventEnum.MissShot,
            OnMissShot);
    }

    protected override void Clear()
    {
        base.Clear();
    }

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        if (dealer == player)
        {
            // Every Hit event for this player counts, whatever the damage source.
            ++mCount;
        }
    }

    void OnMissShot(Player shooter)
    {
        if (shooter == player)
        {
            // A single miss drops the streak to zero.
            mCount = 0;
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    /// <summary>
    /// Reads the "streak" and "buff" keys after the base class's keys.
    /// </summary>
    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "streak":
                {
                    mStreak.Read(fields[0]);
                    break;
                }

            case "buff":
                {
                    mDamageBuff.Read(fields[0]);
                    break;
                }
        }
    }
};
