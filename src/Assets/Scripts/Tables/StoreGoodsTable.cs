/*
 * Parses store goods rows into a static dictionary keyed by a string id. Each row holds a name,
 * price and description, then a counted list of rewards given as triples of type, short parameter
 * and long parameter. Get returns null for unknown ids, and AllData exposes the dictionary
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class StoreGoodsTable : Table
{
	public class Data
	{
		public string			mID;
		public string			mName;
		public double			mPrice;
		public string			mDesc;
		public short			mItemCount;
		public List<DataStructure.Reward>			mItems = new List<DataStructure.Reward>();		
	}
	
	protected override string assetname { get { return "StoreGoods"; } }
	
	private static Dictionary<string, Data> mData = new Dictionary<string, Data>();
	
	public static Dictionary<string, Data> AllData
	{
		get { return mData; }
	}
	
	public override void Load(string text)
	{
		mData.Clear();
		StringReader reader = new StringReader(text);
		string line = null;
		string[] tokens = null;
		
		while (true)
		{
			line = reader.ReadLine();
			if (line == null) break;
			
			int index = 0;
			
			// parse words
			tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			
			// Blank lines and lines whose first token is exactly "//" are dropped. A token such as
			// "//x" is not treated as a comment here.
			if (tokens.Length <= 0 || tokens[0] == "//")
				continue;
			
			Data data = new Data();
			
			data.mID = tokens[index++];
			data.mName = tokens[index++];
			string fString = tokens[index++];
			// Parsed with the thread culture, which Table.LoadAll sets to invariant, so "0.99"
			// reads with a dot as the decimal mark.
			data.mPrice = double.Parse( fString );
			// Lines split on spaces and tabs, so the name and the description must each be a
			// single token.
			data.mDesc = tokens[index++];
			data.mItemCount = short.Parse(tokens[index++]);
			
			for (int iter = 0; iter < data.mItemCount; ++iter)
			{
				DataStructure.Reward itemData = new DataStructure.Reward();
				// Each reward takes three tokens, so an mItemCount of 2 means six tokens after the
				// count.
				itemData.mType = (RewardType) int.Parse(tokens[index++]);
				itemData.mShortParam = short.Parse(tokens[index++]);
				itemData.mLongParam = long.Parse(tokens[index++]);
				data.mItems.Add(itemData);
			}
			
			mData.Add(data.mID, data);
		}
		
		reader.Close();
	}
	
	public static Data Get(string goodsID)
	{
		if (mData.ContainsKey(goodsID))
			return mData[goodsID];
		return null;
	}
}
