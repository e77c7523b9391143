/*
 * Applies the configured buff to its player when the server triggers it, and shows an effect on
 * the player's model for the buff's duration. The 'count' value is parsed from config into
 * mHitCount, which is only stored here.
 */
using UnityEngine;
using System.IO;

public class AbilityBuffOnStackedHit : AbilityBase
{
    private int mHitCount;
    private GameObject mEffect;
    private BuffModule mBuff = new BuffModule(string.Empty);

    public AbilityBuffOnStackedHit()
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
            GameObject.Destroy(mEffect);
        }
        mEffect = null;
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mBuff.Apply(player, this);
        mEffect = InstantiateEffect("ability_vengeance");
        if (mEffect)
        {
            mEffect.transform.SetParent(player.model.transform, false);
            // The effect is destroyed after the buff's duration so it matches the buff, and
            // ClearEffects can destroy it earlier.
            GameObject.Destroy(mEffect, mBuff.GetDuration());
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        mBuff.SerializeLine(key, fields);
        switch (key)
        {
            // int.Parse throws a FormatException on a non-integer field, while the buff module's
            // formula fields are read separately.
            case "count": mHitCount = int.Parse(fields[0]); break;
        }
    }
}
