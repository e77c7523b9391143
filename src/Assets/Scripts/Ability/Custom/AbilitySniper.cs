/*
 * Holds a threshold and a damage-raise formula read from config. It fills the threshold into the
 * description as a plain number and the buff as a percentage. It subscribes to no events.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilitySniper : AbilityBase
{
	Formula mThreshold = new Formula();
	Formula mDamageRaise = new Formula();
	
	public AbilitySniper()
	{

	}

	protected override void Init()
	{

	}

	protected override void Clear()
	{
		base.Clear();
	}

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[threshold]", FormulaToString(mThreshold, upgrade));
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mDamageRaise, upgrade));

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

            case "buff":
                {
                    // The "buff" key fills mDamageRaise.
                    mDamageRaise.Read(fields[0]);
                    break;
                }
        }
    }
};
