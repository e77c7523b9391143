/*
 * On a server trigger, attaches the vengeance effect to the player's model and keeps it until
 * ClearEffects destroys it. The death count, buff type and buff formula are read from config and
 * only stored here.
 */
using UnityEngine;
using System.IO;

public class AbilityVengeance : AbilityBase
{
    private int mDeathCount;
    private int mBuffType;
    private Formula mBuff = new Formula();
    private GameObject mEffect;

    public AbilityVengeance()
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
        mEffect = InstantiateEffect("ability_vengeance");
        if (mEffect)
        {
            // No timed destroy is scheduled, so the effect stays until ClearEffects runs.
            mEffect.transform.SetParent(player.model.transform, false);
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
            // int.Parse throws on a non-integer 'count' or 'buff_type' field, while 'buff' is read
            // as a formula.
            case "count": mDeathCount = int.Parse(fields[0]); break;
            case "buff_type": mBuffType = int.Parse(fields[0]); break;
            case "buff": mBuff.Read(fields[0]); break;
        }
    }
}
