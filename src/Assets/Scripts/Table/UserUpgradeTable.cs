/*
 * Parses the per-level upgrade table from text into a static dictionary keyed by level. Each line
 * with more than one token reads level, experience and a reward count, then that many triples of
 * type, short and long values; Get returns null for a level without a row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class UserUpgradeTable : Table
{
	public class Data
	{
		public short mLevel;
		/// <summary>
		/// Read by the account panel as the experience needed to pass this level.
		/// </summary>
		public long mExp;
		public short mRewardsCount;
		public List<DataStructure.Reward> mRewards = new List<DataStructure.Reward>();
	}

	static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	protected override string assetname { get { return "UserUpgrade"; } }

	public override void Load(string text)
	{
		mDataList.Clear();

		StringReader sr = new StringReader(text);
		string line = null;
		while( (line=sr.ReadLine()) != null )
		{
			string[] items = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			// Blank or single-token lines are skipped; a malformed number throws from Parse, and
			// too few tokens throw on the index.
			if( items.Length > 1 )
			{
				int index = 0;
				Data instance = new Data();

				instance.mLevel = short.Parse(items[index++]);
				instance.mExp = long.Parse(items[index++]);
				instance.mRewardsCount = short.Parse(items[index++]);
				
				for( int i=0; i<instance.mRewardsCount; i++ )
				{
					DataStructure.Reward reward = new DataStructure.Reward();
					reward.mType = (RewardType)short.Parse(items[index++]);
					reward.mShortParam = short.Parse(items[index++]);
					reward.mLongParam = long.Parse(items[index++]);
					
					instance.mRewards.Add(reward);
				}
				

				// A repeated level throws, since Dictionary.Add rejects duplicate keys.
				mDataList.Add(instance.mLevel, instance);
			}
		}
		sr.Close();
	}


	public static Data Get(short level)
	{
		Data info = null;
		mDataList.TryGetValue(level, out info);
		return info;
	}

	public static ICollection<Data> GetAll()
	{
		return mDataList.Values;
	}
}
