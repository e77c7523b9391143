/*
 * Parses ladder levels with their rewards into a static list sorted by level; lookups search that
 * list by level, segment or points.
 */
using System.Collections.Generic;
using System.IO;

public class LadderTable : Table
{
	public class Data
	{
		public short mLevel;
		public short mSegment;
		public short mGrade;
		public string mNameKey;
		public int mRequirement;
		public short mRewardCount;
		public List<DataStructure.Reward> mRewards = new List<DataStructure.Reward>();
		public short mSeasonRewardCount;
		public List<DataStructure.Reward> mSeasonRewards = new List<DataStructure.Reward>();
	}

	protected override string assetname
	{
		get { return "Ladder"; }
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
				data.mSegment = short.Parse(tokens[n++]);
				data.mGrade = short.Parse(tokens[n++]);
				data.mNameKey = tokens[n++];
				data.mRequirement = int.Parse(tokens[n++]);
				data.mRewardCount = short.Parse(tokens[n++]);
				// Each reward takes three tokens after its count, so a count of 2 reads six tokens
				// before the season reward count.
				ReadRewards(tokens, ref n, data.mRewardCount, data.mRewards);
				data.mSeasonRewardCount = short.Parse(tokens[n++]);
				ReadRewards(tokens, ref n, data.mSeasonRewardCount, data.mSeasonRewards);

				mDataList.Add(data);
			}
		}

		sr.Close();
		// Sorting by level makes the first entry the lowest level, which GetWithPoints starts
		// from.
		mDataList.Sort((a, b) => a.mLevel.CompareTo(b.mLevel));
	}

	private static void ReadRewards(string[] tokens, ref int n, short count, List<DataStructure.Reward> rewards)
	{
		for (int i = 0; i < count; ++i)
		{
			DataStructure.Reward reward = new DataStructure.Reward();
			reward.mType = (RewardType)short.Parse(tokens[n++]);
			reward.mShortParam = short.Parse(tokens[n++]);
			reward.mLongParam = long.Parse(tokens[n++]);
			rewards.Add(reward);
		}
	}

	private static List<Data> mDataList = new List<Data>();

	public static int TotalLv
	{
		get { return mDataList.Count; }
	}

	/// <summary>
	/// First row with that level, or null.
	/// </summary>
	public static Data Get(int level)
	{
		return mDataList.Find(x => x.mLevel == level);
	}

	// a level spans the points above its requirement; roundDown keeps a point that sits on a requirement in the lower level
	public static Data GetWithPoints(int point, bool roundDown)
	{
		// Trace with requirements 0, 100 and 200: 150 gives the 100 level; 100 gives the 0 level
		// with roundDown and the 100 level without it. An empty table gives null, and a point
		// below every requirement still gives the first level.
		Data result = mDataList.Count > 0 ? mDataList[0] : null;
		foreach (Data data in mDataList)
		{
			if (data.mRequirement > result.mRequirement && (data.mRequirement < point || (!roundDown && data.mRequirement == point)))
				result = data;
		}
		return result;
	}

	/// <summary>
	/// First row in level order with that segment, or null.
	/// </summary>
	public static Data GetBySegment(int segment)
	{
		return mDataList.Find(x => x.mSegment == segment);
	}

	/// <summary>
	/// The live list; a later Load clears and refills it.
	/// </summary>
	public static List<Data> GetAll()
	{
		return mDataList;
	}
}
