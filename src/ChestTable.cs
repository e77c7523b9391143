/*
 * Parses chest definitions into a static dictionary keyed by kind. Each chest carries a variable
 * number of loot groups.
 */
using System.Collections.Generic;
using System.IO;

public class ChestTable : Table
{
	/// <summary>
	/// One loot entry: group, chance, partition, and an amount range stored as longs.
	/// </summary>
	public class LootGroup
	{
		public short mGroup;
		public float mPecent;
		public short mPartition;
		public long mAmountMin;
		public long mAmountMax;
	}

	public class Data
	{
		public short mKind;
		public bool mSkipOpen;
		public short mQuality;
		public short mLootsLength;
		public List<LootGroup> mLoots = new List<LootGroup>();
	}

	public ChestTable() { }

	protected override string assetname
	{
		get { return "Chest"; }
	}

	/// <summary>
	/// Each line holds kind, skip flag, quality and a loot count, then five columns per loot. A
	/// count of 2 therefore needs 4 + 10 = 14 tokens. The skip flag is true for any value above
	/// zero, and a duplicate kind makes Add throw.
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
				data.mSkipOpen = short.Parse(tokens[n++]) > 0;
				data.mQuality = short.Parse(tokens[n++]);

				data.mLootsLength = short.Parse(tokens[n++]);
				for (int i = 0; i < data.mLootsLength; i++)
				{
					LootGroup loot = new LootGroup();
					loot.mGroup = short.Parse(tokens[n++]);
					loot.mPecent = float.Parse(tokens[n++]);
					loot.mPartition = short.Parse(tokens[n++]);
					loot.mAmountMin = long.Parse(tokens[n++]);
					loot.mAmountMax = long.Parse(tokens[n++]);
					data.mLoots.Add(loot);
				}

				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	/// <summary>
	/// Null when the kind is absent.
	/// </summary>
	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}
    
	/// <summary>
	/// Returns the live dictionary, which the next Load clears.
	/// </summary>
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}
}
