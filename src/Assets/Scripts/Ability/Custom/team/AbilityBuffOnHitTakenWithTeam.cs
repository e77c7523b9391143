/*
 * Applies a configured buff when the ability triggers on the server and shows the vengeance effect
 * on the player model for the buff's duration. The BuffModule receives every config line, and this
 * class also reads a cutoff formula. ClearEffects destroys the effect early if it still exists.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class AbilityBuffOnHitTakenWithTeam : AbilityBase
{
    GameObject mEffect;
    Formula mCutoff = new Formula();
    
    BuffModule mBuffModule = new BuffModule(string.Empty);
    
    public AbilityBuffOnHitTakenWithTeam()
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
        mBuffModule.Apply(player, this);

        // A new trigger replaces mEffect; the earlier effect still ends through its own timed
        // Destroy.
        mEffect = InstantiateEffect("ability_vengeance");
        if (mEffect)
        {
            mEffect.transform.SetParent(player.model.transform, false);
            UnityEngine.Object.Destroy(mEffect, mBuffModule.GetDuration());
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        // The module parses its keys before this class checks for "cutoff".
        mBuffModule.SerializeLine(key, fields);

        switch (key)
        {
            case "cutoff":
                {
                    mCutoff.Read(fields[0]);
                    break;
                }
        }
    }
};
