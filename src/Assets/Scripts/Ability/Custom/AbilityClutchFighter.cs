/*
 * Gives a one-time buff when the owning player's HP ratio falls below a threshold. Tick counts a
 * timer down and runs the check every checkInterval seconds rather than every frame. Once the
 * check passes, mApplied latches true and Tick returns early from then on. The buff type comes
 * from config as an AugmentType number, and its amount is evaluated with the current HP ratio
 * supplied as custom value 1. Variant 5 also parents a visual effect to the player model, which
 * ClearEffects destroys.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilityClutchFighter : AbilityBase
{
    /// <summary>
    /// Set only when the buff is applied and never cleared in this class, so the buff fires at most
    /// once per instance.
    /// </summary>
    bool mApplied;
    float mTimer;
    const float checkInterval = 0.1f;
    GameObject mEffect;

    Formula mThreshold = new Formula();
    
    int mBuffType = -1;
    Formula mBuff = new Formula();
    Formula mBuffDuration = new Formula();

    public AbilityClutchFighter()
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

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);
        
        if (mApplied)
        {
            return;
        }

        // mTimer starts at 0, so the first check runs on the first Tick; with 0.016 s frames,
        // later checks land every 7th frame (0.1 minus 7 × 0.016 first drops below 0).
        mTimer -= timeslice;
        if (mTimer < 0)
        {
            mTimer = checkInterval;

            // Example: hp 30 of max 120 gives 0.25, which passes a threshold of 0.3.
            float ratio = (float)player.hp / player.attributes.mMaxHP;
            if (ratio < mThreshold.Evaluate(player, this))
            {
                mApplied = true;

                float duration = mBuffDuration.Evaluate(player, this);
                // Durations under 0.2 s are replaced with -1, the duration these abilities pass
                // for modifiers they keep indefinitely.
                if (duration < 0.2f)
                {
                    duration = -1;
                }

                // The ratio is stored before Evaluate so the buff formula can read the remaining
                // health.
                mBuff.SetCustomValue(1, ratio);
                player.modifier.AddTemporaryModifier((AugmentType)mBuffType, mBuff.Evaluate(player, this),
                                                    duration);

                if (variant == 5)
                {
                    mEffect = InstantiateEffect("ability_clutch_fighter_defense");
                    if (mEffect)
                    {
                        mEffect.transform.SetParent(player.model.transform, false);
                    }
                }
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade, true));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "threshold":
                {
                    mThreshold.Read(fields[0]);
                    break;
                }

            case "buff_type":
                {
                    // Cast to AugmentType when the buff is applied; stays -1 if the key is absent.
                    mBuffType = int.Parse(fields[0]);
                    break;
                }

            case "buff":
                {
                    mBuff.Read(fields[0]);
                    break;
                }

            case "buff_duration":
                {
                    mBuffDuration.Read(fields[0]);
                    break;
                }
        }
    }
};
