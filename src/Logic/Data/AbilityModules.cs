public partial class BuffModule
{
	/// <summary>
	/// Becomes true only once a matching buff_type line is read; until then Apply does nothing.
	/// </summary>
	private bool mIsValidBuff;

	private int mBuffType;

	private float mDuration;

	private Formula mBuff = new Formula();

	private Formula mBuffDuration = new Formula();

	private Formula mBuffChance = new Formula();

	private string mSuffix = string.Empty;

	/// <summary>
	/// The suffix is appended to every key, so suffix "_2" reads "buff_type_2", "buff_2" and so on.
	/// </summary>
	public BuffModule(string suffix)
	{
		mSuffix = suffix;
	}

	/// <summary>
	/// The duration is evaluated first and kept for GetDuration, then a temporary modifier of the
	/// buff type is added.
	/// </summary>
	public void Apply(Player player, AbilityBase ability)
	{
		if (mIsValidBuff)
		{
			mDuration = mBuffDuration.Evaluate(player, ability);
			player.modifier.AddTemporaryModifier((AugmentType)mBuffType, mBuff.Evaluate(player, ability), mDuration);
		}
	}

	public void SerializeLine(string key, string[] fields)
	{
		// Only the first field of each line is used.
		if (key == "buff_type" + mSuffix)
		{
			mBuffType = int.Parse(fields[0]);
			mIsValidBuff = true;
		}
		else if (key == "buff" + mSuffix)
		{
			mBuff.Read(fields[0]);
		}
		else if (key == "buff_duration" + mSuffix)
		{
			mBuffDuration.Read(fields[0]);
		}
		else if (key == "buff_chance" + mSuffix)
		{
			mBuffChance.Read(fields[0]);
		}
	}

	public float GetDuration()
	{
		return mDuration;
	}

	public AugmentType GetBuffType()
	{
		return (AugmentType)mBuffType;
	}
}
