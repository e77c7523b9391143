/*
 * Counts the owning player's regular shots in a cycle of mNumber. OnFire increments the counter
 * for non-ability shots by this player. On every mNumber-th shot the counter wraps to zero.
 * mNumber and the buff formula come from config and are also substituted into the description.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilityLuckyNumber : AbilityBase
{
    int mNumber;
    int mCount;

    Formula mBuff = new Formula();

    public AbilityLuckyNumber()
    {

    }

    protected override void Init()
    {
        mCount = 0;

        Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire,
            OnFire);
    }

    protected override void Clear()
    {
        base.Clear();
    }


    void OnFire(Synchronizer.Firing firing)
    {
        if (firing.mPlayer == player
            && !firing.mIsAbility)
        {
            ++mCount;
            // mNumber is the modulus and must be nonzero before the first shot; with 3, shots set
            // the count to 1, 2, then 3, which resets to 0.
            if (mCount % mNumber == 0)
            {
                mCount = 0;
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[number]", mNumber.ToString());
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "number":
                {
                    // Stays 0 if the "number" key is missing.
                    mNumber = int.Parse(fields[0]);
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
