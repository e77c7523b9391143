/*
 * Parses the Quest table text into a static dictionary keyed by mKind and looks rows up by kind.
 * Quest holds the status and kind constants used with quest data. Load must run before Get finds
 * anything.
 */
using System.Collections.Generic;
using System.IO;

public class QuestTable : Table
{
	public class Quest
	{
		public static class Status
		{
			public const short Active = 0;
			public const short Finished = 1;
		}

		public static class Kind
		{
			public const short QuestReward = 100;
		}
	}

	public class Data
	{
		public short mKind;
		public short mType;
		public short mTypeData;
		public QuestGoal mCondition;
		public short mConditionData;
		public int mRequirement;
		public long mStartTime;
		public List<DataStructure.Reward> mRewards = new List<DataStructure.Reward>();
	}

	protected override string assetname
	{
		get { return "Quest"; }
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
			// Lines with fewer than two tokens are skipped. Others need seven fields, a reward
			// count and three tokens per reward.
			if (tokens.Length > 1)
			{
				int n = 0;
				Data data = new Data();
				data.mKind = short.Parse(tokens[n++]);
				data.mType = short.Parse(tokens[n++]);
				data.mTypeData = short.Parse(tokens[n++]);
				// The goal and reward type are read as shorts and cast without a range check, so
				// an unknown number becomes an unnamed enum value.
				data.mCondition = (QuestGoal)short.Parse(tokens[n++]);
				data.mConditionData = short.Parse(tokens[n++]);
				data.mRequirement = int.Parse(tokens[n++]);
				data.mStartTime = long.Parse(tokens[n++]);

				short count = short.Parse(tokens[n++]);
				for (int i = 0; i < count; ++i)
				{
					DataStructure.Reward reward = new DataStructure.Reward();
					reward.mType = (RewardType)short.Parse(tokens[n++]);
					reward.mShortParam = short.Parse(tokens[n++]);
					reward.mLongParam = long.Parse(tokens[n++]);
					data.mRewards.Add(reward);
				}

				// A repeated mKind makes Add throw, which ends the load.
				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public static Data Get(short kind)
	{
		Data data = null;
		// An unknown kind leaves data null, so callers get null.
		mDataList.TryGetValue(kind, out data);
		return data;
	}
}
