/*
 * Fills a tank stats panel: name and class, rating, then firepower, survivability, mobility, view
 * range and silver bonus, each as a label and a pair of progress bars. Setup loads the tank row
 * and its ammo row and resets the augment lists. Display then reads base values from those rows,
 * scales each by the augment in the matching slot through Augmented, and sizes the bars with
 * SetProgressBar. Setup must come before Display, and each Setup allows one Display because
 * Display clears mSetup. Any widget field may be left null and is then skipped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦車の性能を表示する
/// </summary>
public class AttributeDisplay : MonoBehaviour
{
	public UILabel tankName;
	public UILabel tankGrade;
	public UISprite tankClass;
	
	public UILabel  ratingLabel;
	public TexturedNumber ratingNumber;

	// Firepower
	public UILabel  dmgLabel;
	public UIProgressBar dmgProgress;
	public UIProgressBar dmgProgressAug;
	public UILabel  reloadTimeLabel;
	public UIProgressBar reloadTimeProgress;
	public UIProgressBar reloadTimeProgressAug;
	public UILabel  penLabel;
	public UIProgressBar penProgress;
	public UIProgressBar penProgressAug;
	public UILabel  minSpreadLabel;
	public UIProgressBar minSpreadProgress;
	public UIProgressBar minSpreadProgressAug;
	public UILabel  maxSpreadLabel;
	public UIProgressBar maxSpreadProgress;
	public UIProgressBar maxSpreadProgressAug;
	public UILabel  aimSpeedLabel;
	public UIProgressBar aimSpeedProgress;
	public UIProgressBar aimSpeedProgressAug;
	public UILabel  criticalLabel;
	public UIProgressBar criticalProgress;
	public UIProgressBar criticalProgressAug;
	
	// Survivability
	public UILabel  hpLabel;
	public UIProgressBar hpProgress;
	public UIProgressBar hpProgressAug;
	
	public UILabel  hullArmorLabel;
	public UIProgressBar hullArmorProgress;
	public UIProgressBar hullArmorProgressAug;
	public UILabel  turretArmorLabel;
	public UIProgressBar turretArmorProgress;
	public UIProgressBar turretArmorProgressAug;
	
	// Mobility	
	public UILabel  speedLabel;
	public UIProgressBar speedProgress;
	public UIProgressBar speedProgressAug;
	public UILabel  traverseSpeedLabel;
	public UIProgressBar traverseSpeedProgress;
	public UIProgressBar traverseSpeedProgressAug;
	
	// Camouflage
	public UILabel  viewRangeLabel;
	public UIProgressBar viewRangeProgress;
	public UIProgressBar viewRangeProgressAug;
	
	// Bonus
	public UILabel silverBonusLabel;
	public UIProgressBar silverBonusProgress;
	public UIProgressBar silverBonusProgressAug;
	
	TankTable.Data mTankData;
	AmmoTable.Data mAmmoData;
	/// <summary>
	/// Current and maximum augment fractions, indexed by casting an AugmentType to int; Setup gives
	/// each AugmentSlotCount entries.
	/// </summary>
	List<float> mAugments = new List<float>();
	List<float> mMaxAugments = new List<float>();
	
	bool mSetup;

	/// <summary>
	/// Every AugmentType used as an index in Display must be below this count or the list lookup
	/// throws.
	/// </summary>
	const int AugmentSlotCount = 31;

	public void Setup(short kind)
	{
		mSetup = true;
		mTankData = TankTable.Get(kind);
		mAmmoData = AmmoTable.Get(mTankData.mAmmo);
		mAugments.Clear();
		mMaxAugments.Clear ();

		// Each slot starts at 0, so with the slots unchanged every label shows the table's base
		// value and every bar is full.
		for(int i = 0;i < AugmentSlotCount;++i)
		{
			mAugments.Add(0);
			mMaxAugments.Add (0);
		}
	}
	
	public void ApplyGear()
	{
		if(!mSetup)
		{
			return;
		}
	}
	
	public void ApplyCrew()
	{
		return;
	}
	
	//0726 値表示させるのとゲージを一緒に描く
	public void Display ()
	{
		if(!mSetup)
		{
			return;
		}
		// Cleared here so a further Display call does nothing until Setup runs again.
		mSetup = false;
		
		SetGeneral(mTankData);

		int score = mTankData.mScore;

		if(ratingLabel != null)
		{
			ratingLabel.text = GameUtility.BoldItalic(score.ToString());
		}

		if(ratingNumber != null)
		{
			ratingNumber.Set(score, false, false);
		}	
		float aDmg = mAugments[(int)AugmentType.Damage];
		float aPRg = mAugments[(int)AugmentType.MaxPenetrationDistance];
		float aMRg = mAugments[(int)AugmentType.MinPenetrationDistance];
		if(dmgLabel != null)
		{
			// The label shows the value built from mMinDamage first: with 100 and 150 and zero
			// augments it reads "100-150".
			int minDmg = (int)Augmented(mAmmoData.mMaxDamage, aDmg + aPRg);
			int maxDmg = (int)Augmented(mAmmoData.mMinDamage, aDmg + aMRg);

			dmgLabel.text = maxDmg.ToString() + "-" + minDmg.ToString();
		}

		// The bar's maximum counts the damage augment fully and the average of the two
		// penetration-distance augments; the current value on the next line is blended the same
		// way.
		float maxAugDmg = mMaxAugments[(int)AugmentType.Damage] + (mMaxAugments[(int)AugmentType.MinPenetrationDistance] + mMaxAugments[(int)AugmentType.MaxPenetrationDistance]) * 0.5f;

		SetProgressBar((aDmg + (aPRg + aMRg) * 0.5f), maxAugDmg,dmgProgress,dmgProgressAug);
		
		float aReloadTime = mAugments[(int)AugmentType.Reload];
		if(reloadTimeLabel != null)
		{
			float value = Augmented(mAmmoData.mReloadTime, aReloadTime);
			// One decimal place followed by the localized seconds unit.
			reloadTimeLabel.text = value.ToString("0.0") + Localization2.Get("unit_second");
		}

		float maxAugReload = mMaxAugments[(int)AugmentType.Reload];
		SetProgressBar(aReloadTime,maxAugReload,reloadTimeProgress,reloadTimeProgressAug);

		float aPen = mAugments[(int)AugmentType.Penetration];
		if(penLabel != null)
		{
			int value = (int)Augmented(mAmmoData.mPenetration, aPen);
			penLabel.text = value.ToString();
		}
		float maxAugPen = mMaxAugments[(int)AugmentType.Penetration];

		SetProgressBar(aPen,maxAugPen,penProgress,penProgressAug);

		float aMinErr = mAugments[(int)AugmentType.Spread];
		if(minSpreadLabel != null)
		{
			float value = Augmented(mAmmoData.mMinSpread, aMinErr);
			minSpreadLabel.text = value.ToString("0.0");
		}

		float maxAugMinErr = mMaxAugments[(int)AugmentType.Spread];

		SetProgressBar(aMinErr,maxAugMinErr,minSpreadProgress,minSpreadProgressAug);

		float aMaxErr = mAugments[(int)AugmentType.Shield];
		if(maxSpreadLabel != null)
		{
			float value = Augmented(mAmmoData.mFireSpread, aMaxErr);
			maxSpreadLabel.text = value.ToString("0.0");
		}

		float maxAugMaxErr = mMaxAugments[(int)AugmentType.FireSpreadRate];
	
		SetProgressBar(aMaxErr,maxAugMaxErr,maxSpreadProgress,maxSpreadProgressAug);

		float aAimS= mAugments[(int)AugmentType.AimSpeed];
		if(aimSpeedLabel != null)
		{
			float value = Augmented(mAmmoData.mAimSpeed, aAimS);
			aimSpeedLabel.text = value.ToString("0.0");
		}

		float maxAugAimS = mMaxAugments[(int)AugmentType.AimSpeed];

		SetProgressBar(aAimS,maxAugAimS,aimSpeedProgress,aimSpeedProgressAug);
		
		float aCrit = mAugments[(int)AugmentType.CriticalRate];
		if(criticalLabel != null)
		{
			float value = Augmented(mAmmoData.mCritical, aCrit);
			// Turns a fraction into a truncated percentage, e.g. 0.155 becomes "15%".
			criticalLabel.text = ((int)(value * 100)).ToString() + "%";
		}

		float maxAugCrit = mMaxAugments[(int)AugmentType.CriticalRate];
		SetProgressBar(aCrit,maxAugCrit,criticalProgress,criticalProgressAug);
		
		float aHP = mAugments[(int)AugmentType.MaxHP];
		if(hpLabel != null)
		{
			int value = (int)Augmented(mTankData.mMaxHP, aHP);
			hpLabel.text = value.ToString();
		}

		float maxAugHP = mMaxAugments[(int)AugmentType.MaxHP];

		SetProgressBar(aHP,maxAugHP,hpProgress,hpProgressAug);
		
		float aArm = mAugments[(int)AugmentType.Shield];

		//0801 装甲のみ数値で表示しパーセントをゲージで表す為ケース分け
		if(hullArmorLabel != null)
		{
			// Indices 0 to 2 of mArmor fill the hull label and 3 to 5 the turret label, each as
			// three numbers joined by slashes.
			int value0 = (int)Augmented(mTankData.mArmor[0], aArm);
			int value1 = (int)Augmented(mTankData.mArmor[1], aArm);
			int value2 = (int)Augmented(mTankData.mArmor[2], aArm);

			hullArmorLabel.text = value0.ToString() + "/" + value1.ToString() + "/" + value2.ToString();
		}

		float maxHullArm = mMaxAugments[(int)AugmentType.Shield];

		SetProgressBar(aArm,maxHullArm,hullArmorProgress,hullArmorProgressAug);
		float maxTurretArm = mMaxAugments[(int)AugmentType.Shield];

		if(turretArmorLabel != null)
		{
			int value0 = (int)Augmented(mTankData.mArmor[3], aArm);
			int value1 = (int)Augmented(mTankData.mArmor[4], aArm);
			int value2 = (int)Augmented(mTankData.mArmor[5], aArm);

			turretArmorLabel.text = value0.ToString() + "/" + value1.ToString() + "/" + value2.ToString();
		}

		SetProgressBar(aArm,maxTurretArm,turretArmorProgress,turretArmorProgressAug);

		float aSpd = mAugments[(int)AugmentType.Shield];
		
		if(speedLabel != null)
		{
			float value = Augmented(mTankData.mMaxForwardSpeed, aSpd);
			// Multiplying by 3.6 turns metres per second into km/h before the kmph unit is
			// appended.
			speedLabel.text = (value * 3.6f).ToString("0.0") + Localization2.Get("kmph");
		}

		float maxAugSpd = mMaxAugments[(int)AugmentType.Speed];
		SetProgressBar(aSpd,maxAugSpd,speedProgress,speedProgressAug);
		
		float aAng = mAugments[(int)AugmentType.AngularSpeed];
		
		if(traverseSpeedLabel != null)
		{
			float value = Augmented(mTankData.mMaxAngularSpeed, aAng);
			traverseSpeedLabel.text = value.ToString("0.0");
		}

		float maxAugAng = mMaxAugments[(int)AugmentType.AngularSpeed];

		SetProgressBar(aAng ,maxAugAng ,traverseSpeedProgress ,traverseSpeedProgressAug);
		
		float aView = mAugments[(int)AugmentType.ViewedImpactRate];
		
		if(viewRangeLabel != null)
		{
			float value = Augmented(mTankData.mViewRange, aView);
			// One decimal place followed by the localized metre unit.
			viewRangeLabel.text = value.ToString("0.0") + Localization2.Get("unit_meter");
		}

		float maxAugView = mMaxAugments[(int)AugmentType.ViewedImpactRate];
		SetProgressBar(aView ,maxAugView ,viewRangeProgress ,viewRangeProgressAug);
		
		// 銀貨ブースト係数
		float aSilver = 0f;	// 常に0補正
		if(silverBonusLabel != null)
		{
			// With a base of 1 and a zero augment this reads "100%", and both bars below end up
			// full.
			float value = Augmented(1, aSilver);
			silverBonusLabel.text = ((int)(value * 100)).ToString() + "%";
		}
	
		float maxAugSilver = 0;//常に0補正

		SetProgressBar(aSilver ,maxAugSilver ,silverBonusProgress ,silverBonusProgressAug);
	}

	/// <summary>
	/// Sizes both bars against the best reachable value, 1 + maxAug. Example: maxAug 0.25 and aug
	/// 0.1 give a base bar of 1 / 1.25 = 0.8 and an augmented bar of 1.1 / 1.25 = 0.88; with both
	/// at 0 each bar is full.
	/// </summary>
	void SetProgressBar(float aug,float maxAug,UIProgressBar normalBar,UIProgressBar augBar)
	{
		if(normalBar != null)
		{
			normalBar.value = 1f / (1f + maxAug);
		}

		if(augBar != null)
		{
			augBar.value =  (1f + aug) / (1f + maxAug);
		}
	}
	
	void SetGeneral(TankTable.Data data)
	{
		if (tankName != null)
		{
			tankName.text = Localization2.GetBold(data.mNameKey);
		}
		if (tankGrade != null)
		{
			tankGrade.text = string.Empty;
		}
		if (tankClass != null)
		{
			// The sprite name is "class_" followed by the class enum's number.
			tankClass.spriteName = "class_" + ((int)data.mClass).ToString();
		}
	}

	float MaxGearAugmentation(AugmentType type, List<StaffTable.Data> applicables)
	{
		float value = 0.0f;

		return value;
	}

	float Augmentation(AugmentType type, List<Instance.Staff> applied)
	{
		float value = 0.0f;
		
		return value;
	}

	/// <summary>
	/// Scales by one plus the fraction: 200 with 0.1 gives 220, and a negative fraction lowers the
	/// value.
	/// </summary>
	float Augmented(float value, float augmentation)
	{
		return value * (1.0f + augmentation);
	}
}
