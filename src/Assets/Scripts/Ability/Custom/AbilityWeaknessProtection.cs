/*
 * Reads an armor partition number and a reduction formula from config. It holds a handler for hits
 * taken that matches hits on the owning player against that partition.
 */
using UnityEngine;
using System.Xml.Serialization;
using DataStructure;

public class AbilityWeaknessProtection : AbilityBase
{
    short mPartition;
    Formula mReduction = new Formula();
    
    public AbilityWeaknessProtection()
    {

    }

    protected override void Init()
    {

    }

    protected override void Clear()
    {
        base.Clear();
    }


    void OnHitTaken(Player receiver, ShellDamage damage)
    {
        if (receiver == player)
        {
            // The hit part is cast through ArmorPart.Partition to short to compare with the
            // configured partition number.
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
            case "part":
                {
                    // A non-numeric "part" field makes short.Parse throw.
                    mPartition = short.Parse(fields[0]);
                    break;
                }

            case "reduction":
                {
                    mReduction.Read(fields[0]);
                    break;
                }
        }
    }
};
