/*
 * Loads crew fusion experience rows by level and rating, and estimates the level a crew reaches
 * with a given amount of experience.
 */
using System.Collections.Generic;
using System.IO;

public class CrewFusionTable : Table
{
	public class Data
	{
		public short mLevel;
		public short mRating;
		public long mUpgradeExperience;
		public long mMaterialExperience;
	}

	public CrewFusionTable() { }

	protected override string assetname
	{
		get { return "CrewFusion"; }
	}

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
				data.mLevel = short.Parse(tokens[n++]);
				data.mRating = short.Parse(tokens[n++]);
				data.mUpgradeExperience = long.Parse(tokens[n++]);
				data.mMaterialExperience = long.Parse(tokens[n++]);

				mDataList.Add(data);
			}
		}

		sr.Close();
	}

	static List<Data> mDataList = new List<Data>();

	/// <summary>
	/// Linear scan; returns null if no row matches both level and rating.
	/// </summary>
	public static Data GetCost(short level, short rating)
	{
		foreach (Data data in mDataList)
		{
			if (data.mLevel == level && data.mRating == rating)
				return data;
		}
		return null;
	}

	/// <summary>
	/// Adds upgrade costs from the crew's level upward within its rating, in file order. It returns
	/// the first level whose running total exceeds exp or whose cost is zero, or -1 if none does.
	/// For example, if level 3 costs 100 and level 4 costs 200, exp 250 gives totals of 100 then
	/// 300, so the result is 4.
	/// </summary>
	public static int GetUpToLevel(Instance.Crew crew, long exp)
	{
		long totalCost = 0;
		foreach (Data data in mDataList)
		{
			if (data.mLevel >= crew.mLevel &&
				data.mRating == crew.data.mRating)
			{
				if (data.mUpgradeExperience == 0)
					return data.mLevel;

				totalCost += data.mUpgradeExperience;
				if (totalCost > exp)
					return data.mLevel;
			}
		}
		return -1;
	}
}
