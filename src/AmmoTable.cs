/*
 * Parses a text table of ammunition parameters into a static dictionary keyed by kind, which Get
 * serves once Load has run. Each line is split on the Table base's Separator and read by position:
 * a kind, a weapon type, ten floats of speed and spread tuning, five integers for damage, price
 * and penetration, then critical, ammo counts, reload time and fire interval.
 */
using System.Collections.Generic;
using System.IO;

public class AmmoTable : Table
{
	/// <summary>
	/// One parsed line; the fields follow the same order as their columns.
	/// </summary>
	public class Data
	{
		public short mKind;
		public WeaponType mType;
		public float mDispatchSpeed;
		public float mMinSpread;
		public float mMaxSpread;
		public float mFireSpread;
		public float mFireSpread2;
		public float mRotateSpread;
		public float mHitTakenSpread;
		public float mMoveSpread;
		public float mAimSpeed;
		public float mScopedSpread;
		public int mMinDamage;
		public int mMaxDamage;
		public int mGold;
		public int mCost;
		public int mPenetration;
		public float mCritical;
		public short mAmmoLoad;
		public short mAmmoPerMagazine;
		public float mReloadTime;
		public float mFireInterval;
	}

	public AmmoTable() { }

	protected override string assetname
	{
		get { return "Ammo"; }
	}

	/// <summary>
	/// Clears the shared dictionary first, so a second Load replaces the data instead of merging
	/// it. Lines with fewer than two tokens are skipped. Every other line needs all 22 columns, or
	/// indexing throws, and Parse throws on a malformed number.
	/// </summary>
	public override void Load(string text)
	{
		mDataList.Clear();

		StringReader sr = new StringReader(text);
		while (true)
		{
			string line = sr.ReadLine();
			if (line == null) break;

			string[] tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length > 1)
			{
				int n = 0;
				Data data = new Data();
				data.mKind = short.Parse(tokens[n++]);
				data.mType = (WeaponType)short.Parse(tokens[n++]);
				data.mDispatchSpeed = float.Parse(tokens[n++]);
				data.mMinSpread = float.Parse(tokens[n++]);
				data.mMaxSpread = float.Parse(tokens[n++]);
				data.mFireSpread = float.Parse(tokens[n++]);
				data.mFireSpread2 = float.Parse(tokens[n++]);
				data.mRotateSpread = float.Parse(tokens[n++]);
				data.mHitTakenSpread = float.Parse(tokens[n++]);
				data.mMoveSpread = float.Parse(tokens[n++]);
				data.mAimSpeed = float.Parse(tokens[n++]);
				data.mScopedSpread = float.Parse(tokens[n++]);
				data.mMinDamage = int.Parse(tokens[n++]);
				data.mMaxDamage = int.Parse(tokens[n++]);
				data.mGold = int.Parse(tokens[n++]);
				data.mCost = int.Parse(tokens[n++]);
				data.mPenetration = int.Parse(tokens[n++]);
				data.mCritical = float.Parse(tokens[n++]);
				data.mAmmoLoad = short.Parse(tokens[n++]);
				data.mAmmoPerMagazine = short.Parse(tokens[n++]);
				data.mReloadTime = float.Parse(tokens[n++]);
				data.mFireInterval = float.Parse(tokens[n++]);

				// Dictionary.Add throws if two lines share a kind.
				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	/// <summary>
	/// Returns null for an unknown kind instead of throwing.
	/// </summary>
	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}
}
