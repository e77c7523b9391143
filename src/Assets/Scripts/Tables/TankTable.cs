/*
 * Loads tank definitions keyed by kind from 36-column rows and keeps those with a kind below 100
 * in a separate deployable list. It also caches per-kind ability lists, built on demand. Load
 * resets all three stores before parsing, including destroying the cached ability host objects.
 * Get by kind, Get by name key, GetAll and deployables all return the live collections.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public partial class TankTable : Table
{
	public class Data
	{
		public short mKind;
		public string mNameKey;
		public VehicleClass mClass;
		
		public int	mScore;
		
		public float mMaxForwardSpeed;
		public float mMaxBackwardSpeed;
		public float mMaxAngularSpeed;
		public float mAcceleration;
		public float mSpeedLostRotation;
		public float mPowerTransferRate;
		public float mPowerTransferRateBack;
		public float mAngularAccel;
		public float mYawConstraint;
		public float mTurretYawSpeed;
		public float mPitchConstraintLower;
		public float mPitchConstraintHigher;
		public float mCannonPitchSpeed;
		public float mRange;
		public float mViewRange;
		public int   mMaxHP;
		public float[] mArmor = new float[6];
		public short mAmmo;
		public short mApplicableSubweapon;
		public bool  mScopable;
		public float mScopeFov;
		public short mAppearanceKind;
		public long  mPriceGold;
		public long  mPriceDiamond;
		public long  mPriceTicket;
		public short mPurchaseLevel;
		
		public short mSource;
	}
	
	protected override string assetname { get { return "Tank"; } }
	
	/// <summary>
	/// Kinds below this value are deployable: kind 42 goes into deployables, kind 100 does not.
	/// </summary>
	private const int NonDeployableSplit = 100;
	
	public override void Load(string text)
	{
		mDataList.Clear();
		mDeployableList.Clear();
		// Abilities are built from Data rows, so cached lists from an earlier load are dropped,
		// along with their host objects, before the new rows arrive.
		ClearAbilities();

		StringReader reader = new StringReader(text);
		string line = null;
		string[] tokens = null;
		
		while (true)
		{
			line = reader.ReadLine();
			if (line == null) break;
			
			// parse words
			tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mKind = short.Parse(tokens[index++]);
			data.mNameKey = tokens[index++];
			// The third column holds the class as its integer VehicleClass value.
			int type1 = int.Parse( tokens[index++] );
			data.mClass = (VehicleClass)type1;
			
			data.mScore = int.Parse( tokens[index++] );
			
			data.mMaxForwardSpeed = float.Parse(tokens[index++]);
			data.mMaxBackwardSpeed = float.Parse(tokens[index++]);
			data.mMaxAngularSpeed = float.Parse(tokens[index++]);
			data.mAcceleration = float.Parse(tokens[index++]);
			data.mSpeedLostRotation = float.Parse(tokens[index++]);
			data.mPowerTransferRate = float.Parse(tokens[index++]);
			data.mPowerTransferRateBack = float.Parse(tokens[index++]);
			data.mAngularAccel = float.Parse(tokens[index++]);
			data.mYawConstraint = float.Parse(tokens[index++]);
			data.mTurretYawSpeed = float.Parse(tokens[index++]);
			// The file lists the upper pitch limit before the lower one, and this read order has
			// to match the columns.
			data.mPitchConstraintHigher = float.Parse(tokens[index++]);
			data.mPitchConstraintLower = float.Parse(tokens[index++]);
			data.mCannonPitchSpeed = float.Parse(tokens[index++]);
			data.mRange = float.Parse(tokens[index++]);
			data.mViewRange = float.Parse(tokens[index++]);
			data.mMaxHP = int.Parse(tokens[index++]);
			
			// Six armor values follow max HP in the row.
			for (int iter = 0; iter < data.mArmor.Length; ++iter)
				data.mArmor[iter] = float.Parse(tokens[index++]);
			
			data.mAmmo = short.Parse(tokens[index++]);
			data.mApplicableSubweapon = short.Parse(tokens[index++]);
			// Any value above zero makes the tank scopable.
			data.mScopable = short.Parse(tokens[index++]) > 0;
			data.mScopeFov = float.Parse(tokens[index++]);
			data.mAppearanceKind = short.Parse(tokens[index++]);
			data.mPriceGold = long.Parse(tokens[index++]);
			data.mPriceDiamond = long.Parse(tokens[index++]);
			data.mPriceTicket = long.Parse(tokens[index++]);
			data.mPurchaseLevel = short.Parse(tokens[index++]);
			data.mSource = short.Parse(tokens[index++]);
			
			// Dictionary.Add throws on a repeated kind.
			mDataList.Add(data.mKind, data);
			
			// The deployable list keeps file order.
			if (data.mKind < NonDeployableSplit)
				mDeployableList.Add(data);
		}
		
		reader.Close();
	}
	
	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	/// <summary>
	/// Ability lists cached by tank kind, filled lazily by GetAbilities.
	/// </summary>
	private static Dictionary<short, List<AbilityBase>> mAbilitiesList = new Dictionary<short, List<AbilityBase>>();
	/// <summary>
	/// Host GameObjects for the cached abilities, kept so that ClearAbilities can destroy them.
	/// </summary>
	private static List<GameObject> mAbilitiesObjects = new List<GameObject>();

	private static List<Data> mDeployableList = new List<Data>();
	
	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}
	
	/// <summary>
	/// Scans every row for an exact mNameKey match, returning the first match in dictionary
	/// enumeration order, or null when none matches.
	/// </summary>
	public static Data Get(string name)
	{
		foreach (Data data in mDataList.Values)
		{
			if (data.mNameKey == name)
				return data;
		}
		
		return null;
	}
	
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}
	
	/// <summary>
	/// Returns the cached list when there is one. Otherwise it builds the abilities for the kind's
	/// row on a new "_Temp" GameObject, caches both and returns the list. Unknown kinds return null
	/// and cache nothing.
	/// </summary>
	public static List<AbilityBase> GetAbilities(short kind)
	{
		if (mAbilitiesList.ContainsKey(kind))
			return mAbilitiesList[kind];
		
		Data data = Get(kind);
		if (data != null)
		{
			// This object stays alive as the abilities' host until ClearAbilities destroys it.
			GameObject baseObject = new GameObject("_Temp");
			List<AbilityBase> abilities = AbilityBase.LoadCharacter(data, baseObject, null);
			mAbilitiesList.Add(kind, abilities);
			mAbilitiesObjects.Add(baseObject);
			return abilities;
		}
		
		return null;		
	}
	
	public static void ClearAbilities()
	{
		foreach (GameObject gameObject in mAbilitiesObjects)
		{
			GameObject.Destroy(gameObject);
		}
		
		mAbilitiesObjects.Clear();
		mAbilitiesList.Clear();		
	}
	
	public static List<Data> deployables
	{
		get { return mDeployableList; }
	}
	
}
