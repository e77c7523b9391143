/*
 * Parses standing ranges with their rewards into a static list kept in file order; GetAll returns
 * that live list.
 */
using System.Collections.Generic;
using System.IO;

public class LeaderboardRewardTable : Table
{
	public class Data
	{
		public int mMinStanding;
		public int mMaxStanding;
		public List<DataStructure.Reward> mRewards = new List<DataStructure.Reward>();
	}

	protected override string assetname
	{
		get { return "LeaderboardReward"; }
	}

	public override void Load(string text)
	{
		// A reload replaces the rows; lines with fewer than two tokens are skipped.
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
				data.mMinStanding = int.Parse(tokens[n++]);
				data.mMaxStanding = int.Parse(tokens[n++]);

				// A reward count comes first, then three tokens per reward: type, short parameter
				// and long parameter.
				short count = short.Parse(tokens[n++]);
				for (int i = 0; i < count; ++i)
				{
					DataStructure.Reward reward = new DataStructure.Reward();
					reward.mType = (RewardType)short.Parse(tokens[n++]);
					reward.mShortParam = short.Parse(tokens[n++]);
					reward.mLongParam = long.Parse(tokens[n++]);
					data.mRewards.Add(reward);
				}

				mDataList.Add(data);
			}
		}

		sr.Close();
	}

	private static List<Data> mDataList = new List<Data>();

	public static List<Data> GetAll()
	{
		return mDataList;
	}
}
