/// <summary>
/// Adds no behavior of its own: Init and Clear do nothing, descriptions pass through unchanged, and
/// parsing defers to the base.
/// </summary>
public class AbilitySelfHeal : AbilityBase
{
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
		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine(key, fields);
	}
}
