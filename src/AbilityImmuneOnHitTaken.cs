/*
 * Reads a chance formula from the "chance" line and shows it as a percentage in the description;
 * initialization, effect clearing and server triggering do nothing here.
 */
using System.IO;

public class AbilityImmuneOnHitTaken : AbilityBase
{
	private Formula mChance = new Formula();

	protected override void Init ()
	{
	}

	protected override void Clear ()
	{
		base.Clear();
	}

	protected override void ClearEffects ()
	{
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
	}

	//Text
	protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[chance]", FormulaToStringPercentage(mChance, upgrade, false));

		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		// Only "chance" is handled, and base.SerializeLine is not called here.
		switch(key)
		{
			case "chance":		mChance.Read(fields[0]); break;
		}
	}
}
