/*
 * Applies two configured buffs when the ability triggers on the server. For variants 1 and 2 it
 * also attaches a timed visual effect to the player model. Both BuffModules see every config line;
 * the first is built with an empty string and the second with "_2". The effect's lifetime follows
 * the first buff's duration, and ClearEffects destroys any effect still alive.
 */
using UnityEngine;
using System.Xml.Serialization;
using DataStructure;
using System.IO;

public class AbilityBuffOnHitTakenPart : AbilityBase
{
    const int numParts = 3;
    int[] mValidParts = new int[numParts];

    BuffModule mBuff1 = new BuffModule(string.Empty);
    BuffModule mBuff2 = new BuffModule("_2");

    GameObject mEffect;

    public AbilityBuffOnHitTakenPart()
    {

    }

    protected override void Init()
    {

    }

    protected override void Clear()
    {
        base.Clear();
    }

    protected override void ClearEffects()
    {
        if (mEffect)
        {
            UnityEngine.Object.Destroy(mEffect);
        }

        mEffect = null;
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mBuff1.Apply(player, this);
        mBuff2.Apply(player, this);

        // Other variants apply both buffs with no effect.
        if (variant == 1)
        {
            mEffect = InstantiateEffect("ability_buff_hit_taken_spd");
            if (mEffect)
            {
                mEffect.transform.SetParent(player.model.transform, false);
                // The lifetime comes from mBuff1 only, although both buffs are applied.
                UnityEngine.Object.Destroy(mEffect, mBuff1.GetDuration());
            }
        }
       
        else if (variant == 2)
        {
            mEffect = InstantiateEffect("ability_clutch_fighter_defense");
            if (mEffect)
            {
                mEffect.transform.SetParent(player.model.transform, false);
                UnityEngine.Object.Destroy(mEffect, mBuff1.GetDuration());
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

        // Each line goes to both modules before the "part" key is checked.
        mBuff1.SerializeLine(key, fields);
        mBuff2.SerializeLine(key, fields);

        switch (key)
        {
            case "part":
                {
                    for (int i = 0; i < numParts; ++i)
                    {
                        // Needs at least three fields; any beyond the third are ignored.
                        mValidParts[i] = int.Parse(fields[i]);
                    }
                    break;
                }
        }
    }
};
