/*
 * Grants a stacking attribute buff each time the owning player lands a normal hit. Init creates
 * one temporary modifier of the configured type at value 0 and subscribes to the Hit event. OnHit
 * restarts a timer, adds a stack up to the repeat cap and sets the modifier to buff times stacks.
 * Tick counts the timer down and zeroes both the modifier and the stacks when it runs out. Init
 * casts mBuffType, so the config lines must be parsed before it runs.
 */
using UnityEngine;
using DataStructure;

public class AbilityBuffOnHit : AbilityBase
{
	/// <summary>
	/// Stays -1 until a "buff_type" line is read.
	/// </summary>
	private int mBuffType = -1;
	private Formula mBuff = new Formula();
	private Formula mDuration = new Formula();
	private Formula mRepeat = new Formula();

	private AttributeModifier.TemporaryModifier mMod;
	private int mCurrentRepeat;
	private float mTimer;

	protected override void Init ()
	{
		mMod = player.modifier.AddTemporaryModifier((AugmentType)mBuffType, 0f, -1f);
		Events.Subscribe<Player, ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void Clear ()
	{
		base.Clear();
	}

	public override void Tick (float timeslice)
	{
		base.Tick(timeslice);

		if(mTimer > 0f)
		{
			mTimer -= timeslice;
			if(mTimer <= 0f)
			{
				// The modifier is kept and only its value is reset, so the next hit can reuse it.
				mMod.mValue = 0f;
				mCurrentRepeat = 0;
			}
		}
	}

	private void OnHit(Player dealer, ShellDamage damage)
	{
		if(dealer == player && damage.mSource == DamageSource.Normal)
		{
			float duration = mDuration.Evaluate(player, this);
			mTimer = duration;
			++mCurrentRepeat;
			// With repeat 3 and buff 0.1, hits one to four give 0.1, 0.2, 0.3 and 0.3.
			mCurrentRepeat = Mathf.Min((int)mRepeat.Evaluate(player, this), mCurrentRepeat);
			float buff = mBuff.Evaluate(player, this) * mCurrentRepeat;
			mMod.mValue = buff;
			if(mBuffType == (int)AugmentType.Damage)
			{
				player.ApplyAilment(AilmentType.DamageUp, duration, Player.AilmentApplyMethod.Compare);
			}
		}
	}

	//Text
	protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade, false));
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		desc = desc.Replace("[repeat]", FormulaToString(mRepeat, upgrade, "N0"));

		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch(key)
		{
			case "buff_type":	mBuffType = int.Parse(fields[0]); break;
			case "buff":		mBuff.Read(fields[0]); break;
			case "duration":	mDuration.Read(fields[0]); break;
			case "repeat":		mRepeat.Read(fields[0]); break;
		}
	}
}
