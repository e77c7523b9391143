/*
 * Holds subweapon definitions keyed by kind and turns one of them into level-scaled combat stats.
 * Stats looks up the subweapon, then its ammo row in AmmoTable. It passes each ammo base value,
 * with an increment scaled by level, to MathU.Buffed. Applicable tests a class bitmask.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Result of SubweaponTable.Stats for one subweapon kind at one level.
/// </summary>
public class SubweaponStats
{
	public int mMinDamage;
	public int mMaxDamage;
	public int mPenetration;
	public int mMagazine;
	public float mReloadTime;
	public float mMinSpread;
	public float mMaxSpread;
}

public class SubweaponTable : Table
{
	public class Data
	{
		public short mKind;
		public string mNameId;
		public string mImageId;
		public short mRating;
		public short mApplicableClass;
		public short mAmmoKind;
		public float mDamageIncrement;
		public float mPenetrationIncrement;
		public float mMagazineIncrement;
		public float mReloadTimeIncrement;
		public float mSpreadIncrement;
		public short mSkillKind;
		public bool mHidden;
	}
	
	protected override string assetname { get { return "Subweapon"; } }
	
	public override void Load(string text)
	{
		mDataList.Clear();
		StringReader reader = new StringReader(text);
		string line = null;
		string[] tokens = null;
		
		while (true)
		{
			line = reader.ReadLine();
			if (line == null) break;
			
			// parse words
			tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			// Every kept row needs all thirteen columns, in the order they are read below.
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mKind = short.Parse(tokens[index++]);
			data.mNameId = tokens[index++];
			data.mImageId = tokens[index++];
			data.mRating = short.Parse(tokens[index++]);
			data.mApplicableClass = short.Parse(tokens[index++]);
			data.mAmmoKind = short.Parse(tokens[index++]);
			data.mDamageIncrement = float.Parse(tokens[index++]);
			data.mPenetrationIncrement = float.Parse(tokens[index++]);
			data.mMagazineIncrement = float.Parse(tokens[index++]);
			data.mReloadTimeIncrement = float.Parse(tokens[index++]);
			data.mSpreadIncrement = float.Parse(tokens[index++]);			
			data.mSkillKind = short.Parse(tokens[index++]);
			// Any value above zero marks the entry hidden. A value of 0 or a negative number
			// leaves it visible.
			data.mHidden = int.Parse(tokens[index++]) > 0;
			
			mDataList.Add(data.mKind, data);
		}
		
		reader.Close();
	}
	
	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}
	
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}
	
	/// <summary>
	/// Returns null when either the subweapon kind or its ammo kind has no row, so callers must
	/// check the result before using it.
	/// </summary>
	public static SubweaponStats Stats(short kind, short level)
	{
		Data data = Get(kind);
		AmmoTable.Data ammoData = null;
		if (data != null )
			ammoData = AmmoTable.Get(data.mAmmoKind);
		if (data!=null && ammoData!=null)
		{
			SubweaponStats stats = new SubweaponStats();
			// At level 1 the increment passed is zero. At level 4 with a damage increment of 0.05,
			// the amount passed is 3 * 0.05 = 0.15.
			stats.mMinDamage = MathU.Buffed(ammoData.mMinDamage, (level-1) * data.mDamageIncrement);
			stats.mMaxDamage = MathU.Buffed(ammoData.mMaxDamage, (level-1) * data.mDamageIncrement);
			stats.mPenetration = MathU.Buffed(ammoData.mPenetration, (level-1) * data.mPenetrationIncrement);
			// The ammo magazine size is cast to int before scaling.
			stats.mMagazine = MathU.Buffed((int)ammoData.mAmmoPerMagazine, (level-1) * data.mMagazineIncrement);
			// Reload time and both spreads pass the negated amount, because smaller values are the
			// better ones for these stats.
			stats.mReloadTime = MathU.Buffed(ammoData.mReloadTime, -(level-1) * data.mReloadTimeIncrement); // less is better
			stats.mMinSpread = MathU.Buffed(ammoData.mMinSpread, -(level-1) * data.mSpreadIncrement); 
			stats.mMaxSpread = MathU.Buffed(ammoData.mFireSpread, -(level-1) * data.mSpreadIncrement); 
			return stats;
		}
		
		return null;		
	}	

	public static bool Applicable(Data data, short tankKind, VehicleClass tankClass)
	{
		// Shifts 1 left by the class value and masks the result. Class 2 gives mask 4, so
		// mApplicableClass 5 (binary 101) passes and 3 (binary 011) does not.
		if ((data.mApplicableClass & (1 << (int)tankClass)) == 0)
			return false;
		
		return true;
	}
}
