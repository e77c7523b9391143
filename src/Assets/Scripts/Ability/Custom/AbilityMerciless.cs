/*
 * Holds a threshold and a buff formula read from config and shows both as percentages in the
 * description. This class subscribes to no events.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilityMerciless : AbilityBase
{
	Formula mThreshold = new Formula();
	Formula mBuff = new Formula();
	
	public AbilityMerciless()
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
        desc = desc.Replace("[threshold]", FormulaToStringPercentage(mThreshold, upgrade));
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade));

        return desc;
    }

    /// <summary>
    /// Keys not matched here pass without error after the base class has seen them.
    /// </summary>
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
                    mBuff.Read(fields[0]);
                    break;
                }
        }
    }
};
