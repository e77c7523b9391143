/*
 * Loads reinforcement cost rows of phase, rating, points and gold into a static list. GetCost
 * scans in file order and returns the first row matching both phase and rating, or null when none
 * does.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TankReinforceTable : Table
{
	public class Data
	{
		public short mPhase;
		public short mRating;
		public long mPoint;
		public long mGold;
	}
	
	protected override string assetname { get { return "TankReinforce"; } }
	
	public override void Load(string text)
	{
		mDataList.Clear();
		StringReader reader = new StringReader(text);
		string line = null;
		string[] tokens = null;
		
		while (true)
		{
			line = reader.ReadLine();
			if (line == null) break;
			
			// parse words
			tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			// Rows that pass this check still need all four tokens.
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mPhase = short.Parse(tokens[index++]);
			data.mRating = short.Parse(tokens[index++]);
			data.mPoint = long.Parse(tokens[index++]);
			data.mGold = long.Parse(tokens[index++]);
			// Duplicate rows are kept, but GetCost only ever returns the first of them.
			mDataList.Add(data);
		}
		
		reader.Close();		
	}
	
	private static List<Data> mDataList = new List<Data>();
	public static Data GetCost(short phase, short rating)
	{
		foreach (Data data in mDataList)
		{
			if (data.mPhase == phase && data.mRating == rating)
				return data;
		}
		
		return null;
	}	
}
