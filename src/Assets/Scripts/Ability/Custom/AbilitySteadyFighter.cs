/*
 * Buffs the owning player once they stay nearly still for a required time, and drops the buff as
 * soon as they move. Init registers a modifier of the configured type at 0, so SerializeLine must
 * have set mBuffType before Init runs. Tick runs a two-state machine. While inactive, it builds up
 * still time and activates once that time exceeds the requirement, setting the modifier and, for
 * types 0 and 8, applying a DamageUp or ReloadUp ailment. While active, it watches speed; on
 * movement it zeroes the modifier and removes the ailment using the stored end time.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilitySteadyFighter : AbilityBase
{
    /// <summary>
    /// Activation needs speed below 0.09 and an active buff ends only above 0.11; speeds between
    /// keep an active buff but reset the still timer.
    /// </summary>
    const float speedThreshold = 0.1f;
    bool mEffective;
    float mTimer;
    AttributeModifier.TemporaryModifier mModifier;
    Formula mRequirement = new Formula();

    int mBuffType = -1;
    Formula mBuff = new Formula();
    float mEndTime = -1;

    public AbilitySteadyFighter()
    {

    }

    protected override void Init()
    {
        mModifier = player.modifier.AddTemporaryModifier((AugmentType)mBuffType, 0, -1);
    }

    protected override void Clear()
    {
        base.Clear();
    }


    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);
        
        float speed = player.tank.GetSpeed();
        if (mEffective)
        {
            bool abort = Mathf.Abs(speed) > speedThreshold + 0.01f;
            if (abort)
            {
                // mTimer keeps its old value here, so if the next Tick already reads still, the
                // buff returns at once; otherwise the not-ready branch zeroes it.
                mEffective = false;
                mModifier.mValue = 0;

                // Only types 0 and 8 carry a matching ailment; other buff types change only the
                // modifier.
                if (mBuffType == 0)
                {
                    player.RemoveAilment(AilmentType.DamageUp, mEndTime);
                }

                else if (mBuffType == 8)
                {
                    player.RemoveAilment(AilmentType.ReloadUp, mEndTime);
                }
            }
        }
        else
        {
            bool ready = Mathf.Abs(speed) < speedThreshold - 0.01f;
            if (ready)
            {
                mTimer += timeslice;
                // The comparison is strict; with a 2 s requirement and 0.5 s ticks, activation
                // comes on the fifth still tick, at 2.5 s.
                if (mTimer > mRequirement.Evaluate(player, this))
                {
                    mEffective = true;
                    mModifier.mValue = mBuff.Evaluate(player, this);

                    if (mBuffType == 0)
                    {
                        // The ailment gets a 99999 duration and is removed explicitly on movement,
                        // using the end time returned here.
                        mEndTime = player.ApplyAilment(AilmentType.DamageUp, 99999, Player.AilmentApplyMethod.Compare);
                    }
                    else if (mBuffType == 8)
                    {
                        mEndTime = player.ApplyAilment(AilmentType.ReloadUp, 99999, Player.AilmentApplyMethod.Compare);
                    }
                }
            }
            else
            {
                // Any tick that is not still restarts the count from zero.
                mTimer = 0;
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[require]", FormulaToString(mRequirement, upgrade));
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade, true));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "require":
                {
                    mRequirement.Read(fields[0]);
                    break;
                }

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
        }
    }
};
