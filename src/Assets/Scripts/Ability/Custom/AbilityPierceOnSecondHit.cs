/*
 * Reads an armor partition number and a damage-buff formula from config. It holds a hit handler
 * that matches the owning player's hits against that partition.
 */
using UnityEngine;
using System.Xml.Serialization;
using DataStructure;

public class AbilityPierceOnPartition : AbilityBase
{
    short mPartition;
    Formula mDamageBuff = new Formula();
    
    public AbilityPierceOnPartition()
    {

    }

    protected override void Init()
    {

    }

    protected override void Clear()
    {
        base.Clear();
    }


    void OnHit(Player dealer, ShellDamage damage)
    {
        if (dealer == player)
        {
            // The hit part is cast to ArmorPart.Partition and back to short, so it compares with
            // the number read from config.
            var part = (ArmorPart.Partition)damage.mHitPart;
            if ((short)part == mPartition)
            {
                
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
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

            case "part":
                {
                    // Parsed as a short to match the cast in OnHit; a non-numeric field makes
                    // short.Parse throw.
                    mPartition = short.Parse(fields[0]);
                    break;
                }
        }
    }
};
