/*
 * Stacks a buff for each kill by the owning player, up to a repeat cap. Init registers one
 * modifier of the configured type at 0 and subscribes to Kill events. OnKill raises the stack,
 * caps it and sets the modifier to buff times stacks. Nothing in this class lowers the stack
 * count, so stacks last for the life of the instance.
 */
using UnityEngine;
using System.Xml.Serialization;
using DataStructure;

public class AbilityStockpileOnKill : AbilityBase
{
    AttributeModifier.TemporaryModifier mMod;
    int mCurrentRepeat;

    int mBuffType = -1;
    Formula mBuff = new Formula();
    Formula mRepeat = new Formula();

    public AbilityStockpileOnKill()
    {

    }

    protected override void Init()
    {
        // mBuffType must already be parsed, since the modifier's type is fixed here.
        mMod = player.modifier.AddTemporaryModifier((AugmentType)mBuffType, 0, -1);

        Events.Subscribe<Player, Player>(EventEnum.Kill,
            OnKill);
    }

    protected override void Clear()
    {
        base.Clear();
    }

    void OnKill(Player killer, Player victim)
    {
        if (killer == player)
        {
            ++mCurrentRepeat;
            // With repeat 2 and buff 0.05, kills give 0.05, then 0.1, and further kills stay at
            // 0.1.
            mCurrentRepeat = Mathf.Min((int)mRepeat.Evaluate(player, this), mCurrentRepeat);

            float finalBuff = mBuff.Evaluate(player, this) * mCurrentRepeat;
            mMod.mValue = finalBuff;

            if (mBuffType == 0)
            {
                // For type 0, the ailment is reapplied on each kill and its end time is not kept.
                player.ApplyAilment(AilmentType.DamageUp, 99999, Player.AilmentApplyMethod.Compare);
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade));
        desc = desc.Replace("[repeat]", FormulaToString(mRepeat, upgrade, "N0"));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "buff_type":
                {
                    mBuffType = int.Parse(fields[0]);
                    break;
                }
            
            case "buff":
                {
                    mBuff.Read(fields[0]);
                    break;
                }

            case "repeat":
                {
                    mRepeat.Read(fields[0]);
                    break;
                }
        }
    }
};
