/*
 * Parses the Mastery table text into a static dictionary keyed by mKind and answers lookups from
 * it: one row by kind, the rows of one tank kind sorted by kind, and the highest level a point
 * total has reached. Load must run before any lookup. The dictionary is static, so every instance
 * of the table shares it.
 */
using System.Collections.Generic;
using System.IO;

public class MasteryTable : Table
{
	public class Data
	{
		public short mKind;
		public short mTankKind;
		public short mRequireMent;
		public short mSkillKind;
		public short mSkillVisiable;
		public List<DataStructure.Reward> mRewards = new List<DataStructure.Reward>();
	}

	protected override string assetname
	{
		get { return "Mastery"; }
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
			// Lines with fewer than two tokens, such as blank ones, are skipped. Any other line
			// needs five shorts, a reward count, then three tokens per reward, or parsing throws.
			if (tokens.Length > 1)
			{
				int n = 0;
				Data data = new Data();
				data.mKind = short.Parse(tokens[n++]);
				data.mTankKind = short.Parse(tokens[n++]);
				data.mRequireMent = short.Parse(tokens[n++]);
				data.mSkillKind = short.Parse(tokens[n++]);
				data.mSkillVisiable = short.Parse(tokens[n++]);

				short count = short.Parse(tokens[n++]);
				for (int i = 0; i < count; ++i)
				{
					DataStructure.Reward reward = new DataStructure.Reward();
					reward.mType = (RewardType)short.Parse(tokens[n++]);
					reward.mShortParam = short.Parse(tokens[n++]);
					reward.mLongParam = long.Parse(tokens[n++]);
					data.mRewards.Add(reward);
				}

				// Add throws on a repeated mKind, so kinds must be unique in the text.
				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}

	public static List<Data> GetOwnedMasteryList(short tankKind)
	{
		List<Data> list = new List<Data>();
		foreach (Data data in mDataList.Values)
		{
			if (data.mTankKind == tankKind)
				list.Add(data);
		}
		list.Sort((a, b) => a.mKind.CompareTo(b.mKind));
		return list;
	}

	public static Data GetByVehicleidAndPoint(short tankKind, long mastery)
	{
		Data result = null;
		foreach (Data data in GetOwnedMasteryList(tankKind))
		{
			// Rows come sorted by kind, so the last row whose requirement is met wins. With
			// requirements 0, 100 and 300 and 150 points, the 100 row is returned; below every
			// requirement the result is null.
			if (mastery >= data.mRequireMent)
				result = data;
		}
		return result;
	}
}
