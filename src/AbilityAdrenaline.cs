/// <summary>
/// Holds a damage-buff formula read from the "buff" config line and shows it as a percentage in the
/// ability description; its Init and Clear add no behavior of their own.
/// </summary>
public class AbilityAssassinate : AbilityBase
{
	private Formula mDamageBuff = new Formula();

	protected override void Init ()
	{
	}

	protected override void Clear ()
	{
		base.Clear();
	}

	//Text
	protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[buff]", FormulaToStringPercentage(mDamageBuff, upgrade, false));

		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch(key)
		{
			case "buff":		mDamageBuff.Read(fields[0]); break;
		}
	}
}
