/*
 * Reads an ailment number and a buff formula from config and shows the buff as a percentage in the
 * description. It holds a hit handler that looks up the hit player by id and checks whether they
 * carry that ailment.
 */
using UnityEngine;
using System.Xml.Serialization;
using DataStructure;

public class AbilityPreyOnAilment : AbilityBase
{
    /// <summary>
    /// Stays -1 until the "ailment" key is read; it is cast to AilmentType when checked.
    /// </summary>
    int mAilment = -1;
    Formula mBuff = new Formula();
    
    public AbilityPreyOnAilment()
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
            // The victim is looked up from the damage's taker id, and only for hits the owning
            // player dealt.
            var victim = Player.Get(damage.mTakerId);
            if (victim.HasAilment((AilmentType)mAilment))
            {

            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "ailment":
                {
                    mAilment = int.Parse(fields[0]);
                    break;
                }

            case "buff":
                {
                    mBuff.Read(fields[0]);
                    break;
                }
        }
    }
};
