/// <summary>
/// While the player's ChargeTD ability is at max charge, sets a damage modifier to the "buff"
/// formula and applies a DamageUp ailment with a very long duration, keeping the value ApplyAilment
/// returns. When the charge drops below max, it zeroes the modifier and removes the ailment using
/// that stored value. An mEndTime of -1 marks the idle state. If the player has no ChargeTD
/// ability, Tick does nothing past the base call.
/// </summary>
public class AbilityChargeEnhance : AbilityBase
{
	private AbilityChargeTD mCharge;
	private float mEndTime = -1f;
	private AttributeModifier.TemporaryModifier mModifier;
	private Formula mDamageBuff = new Formula();

	protected override void Init ()
	{
		mCharge = player.GetAbility(AbilityKind.ChargeTD) as AbilityChargeTD;
		mModifier = player.modifier.AddTemporaryModifier(AugmentType.Damage, 0f, -1f);
	}

	public override void Tick (float timeslice)
	{
		base.Tick(timeslice);

		if(mCharge != null)
		{
			if(mCharge.atMaxCharge)
			{
				if(mEndTime <= 0f)
				{
					mModifier.mValue = mDamageBuff.Evaluate(player, this);
					mEndTime = player.ApplyAilment(AilmentType.DamageUp, 99999f, Player.AilmentApplyMethod.Compare);
				}
			}
			else if(mEndTime > 0f)
			{
				mModifier.mValue = 0f;
				player.RemoveAilment(AilmentType.DamageUp, mEndTime);
				mEndTime = -1f;
			}
		}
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
			case "buff":	mDamageBuff.Read(fields[0]); break;
		}
	}
}
