/*
 * Tracks a three-level damage charge that builds while the player's first reload ratio is above 1.
 * Tick starts the charge at level 0 and adds real time. It moves to the next level once that
 * level's duration, scaled by 1 minus mCoeff, has passed, and it stops at level 2. Each level
 * change sets a damage modifier and, when there is an ultimate, the ultimate's per-hit
 * coefficient. When the ratio falls to 1 or below, the modifier is zeroed and the level goes back
 * to -1. Other abilities read the state through the public properties.
 */
using UnityEngine;
using DataStructure;

public class AbilityChargeTD : AbilityBase
{
	private const int numCharges = 3;
	private AttributeModifier.TemporaryModifier mModDamage;
	private AbilityUltimate mUltimate;
	private bool mChargeStarted;
	private float mChargeDuration;
	private int mChargeLevel;
	private float mCoeff;

	/// <summary>
	/// Both arrays are indexed by charge level 0 to 2. They are filled by the "damage" and "time"
	/// lines, and each of those lines needs three fields.
	/// </summary>
	private Formula[] mDamageBuff = new Formula[numCharges];
	private Formula[] mDuration = new Formula[numCharges];

	private float mTotalDuration;
	private float mTotalCharge;

	public float totalRatio
	{
		get
		{
			// Level 2 is the top level, so the ratio reads full.
			if(mChargeLevel >= 2)
			{
				return 1f;
			}
			else
			{
				float reloadTime = player.ReloadTime(0);
				// With durations summing to 6, coeff 0, reload time 2, ratio 1 and 1.5 seconds
				// charged, the result is (1.5+2)/(6+2) = 0.4375.
				return (mTotalCharge + player.reloadRatio[0] * reloadTime) / (mTotalDuration * (1f - mCoeff) + reloadTime);
			}
		}
	}
	public int chargeLevel { get { return mChargeLevel; } }
	public bool atMaxCharge { get { return mChargeLevel == 2; } }
	public Formula maxDamageBuff { get { return mDamageBuff[2]; } }
	public Formula maxDuration { get { return mDuration[2]; } }
	public float damageBuff
	{
		get
		{
			// The level is clamped because it sits at -1 while the player is not charging.
			int level = mChargeLevel;
			if(level > 2)
			{
				level = 2;
			}
			else if(level < 0)
			{
				level = 0;
			}

			return mDamageBuff[level].Evaluate(player, this);
		}
	}

	public float damagePecent
	{
		get
		{
			int level = mChargeLevel;
			if(level > 2)
			{
				level = 2;
			}
			else if(level < 0)
			{
				level = 0;
			}

			float original = mDamageBuff[level].Evaluate(player, this);
			float max = mDamageBuff[2].Evaluate(player, this);
			// With a level buff of 0.2 and a max buff of 0.5, the result is 1.2/1.5 = 0.8.
			float percent = (1f + original) / (1f + max);

			return percent;
		}
	}

	protected override void Init ()
	{
		mUltimate = player.GetUltimate();
		mModDamage = player.modifier.AddTemporaryModifier(AugmentType.Damage, 0f, -1f);

		mTotalDuration = 0f;
		for(int i = 0; i < numCharges; i++)
		{
			// Summed once at Init, over all three levels.
			mTotalDuration += mDuration[i].Evaluate(player, this);
		}
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.reloadTime.text = GameUtility.Bold("0");
	}

	public override void Tick (float timeslice)
	{
		bool isCharging = player.reloadRatio[0] > 1f;
		bool isCharged = mChargeLevel >= 2;
		if(isCharging)
		{
			if(!mChargeStarted)
			{
				mChargeStarted = true;
				mTotalCharge = 0f;
				SetChargeLevel(0);
			}

			if(!isCharged)
			{
				// Uses RealTime.deltaTime rather than timeslice.
				float slice = RealTime.deltaTime;
				mChargeDuration += slice;
				mTotalCharge += slice;
				// Waits on the next level's time. For example, a duration of 1.0 with coeff 0.25
				// reaches level 1 after 0.75 seconds.
				if(mChargeDuration > mDuration[mChargeLevel + 1].Evaluate(player, this) * (1f - mCoeff))
				{
					SetChargeLevel((short)(mChargeLevel + 1));
					isCharged = mChargeLevel >= 2;
				}
			}
		}
		else
		{
			if(mChargeStarted)
			{
				mChargeStarted = false;
				mTotalCharge = mChargeDuration = 0f;
				mModDamage.mValue = 0f;
			}

			// A level of -1 means not charging; damageBuff and damagePecent clamp it to 0.
			mChargeLevel = -1;
		}
	}

	private void SetChargeLevel(short level)
	{
		mChargeDuration = 0f;
		mChargeLevel = level;
		float damage = mDamageBuff[mChargeLevel].Evaluate(player, null);
		mModDamage.mValue = damage;

		if(mUltimate != null)
		{
			// A damage buff of 0.3 sets the coefficient to 1.3.
			mUltimate.SetPerHitCoeff(1f + damage);
		}
	}

	public void SetCoeff(float coeff)
	{
		mCoeff = coeff;
	}

	//Text
	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch(key)
		{
			case "damage":
			{
				for(int i = 0; i < numCharges; i++)
				{
					mDamageBuff[i] = new Formula();
					mDamageBuff[i].Read(fields[i]);
				}
				break;
			}
			case "time":
			{
				for(int i = 0; i < numCharges; i++)
				{
					mDuration[i] = new Formula();
					mDuration[i].Read(fields[i]);
				}
				break;
			}
		}
	}
}
