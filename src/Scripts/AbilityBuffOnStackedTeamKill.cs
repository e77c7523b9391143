/*
 * Applies the configured buff on a server trigger and attaches the vengeance effect to the
 * player's model. Unlike the hit-count variant, the effect gets no timed destroy, so it stays
 * until ClearEffects runs. 'count' is parsed into mDeathCount, which is only stored here.
 */
using UnityEngine;
using System.IO;

public class AbilityBuffOnStackedTeamKill : AbilityBase
{
    private int mDeathCount;
    private GameObject mEffect;
    private BuffModule mBuffModule = new BuffModule(string.Empty);

    public AbilityBuffOnStackedTeamKill()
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
        mBuffModule.Apply(player, this);
        mEffect = InstantiateEffect("ability_vengeance");
        if (mEffect)
        {
            // No destroy is scheduled here, so removal depends on ClearEffects.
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
        mBuffModule.SerializeLine(key, fields);
        switch (key)
        {
            // int.Parse throws a FormatException on a non-integer field.
            case "count": mDeathCount = int.Parse(fields[0]); break;
        }
    }
}
