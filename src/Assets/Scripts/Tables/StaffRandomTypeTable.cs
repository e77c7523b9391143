/*
 * Loads rows of slot, rating, a count and that many type ids into a static list. getData returns
 * the first row whose slot and rating both match, or null when none does.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


public class StaffRandomTypeTable : Table
{
	public class Data
	{
		public List<short>	mTypes = new List<short>();
		
		public short		mSlot;
		public short		mRating;
		public short		mNumTypes;		
	}
	
	protected override string assetname { get { return "StaffRandomType"; } }
	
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
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mSlot = short.Parse(tokens[index++]);
			data.mRating = short.Parse(tokens[index++]);
			// mNumTypes decides how many more tokens are read: the row "2 3 4 10 11 12 13" gives
			// slot 2, rating 3 and types 10, 11, 12 and 13.
			data.mNumTypes = short.Parse(tokens[index++]);
			
			for (int iter = 0; iter < data.mNumTypes; ++iter)
			{
				short type = short.Parse(tokens[index++]);
				data.mTypes.Add(type);
			}
			
			// Rows are kept in file order with no duplicate check, so the earlier of two matching
			// rows is the one getData returns.
			mDataList.Add(data);
		}
		
		reader.Close();
	}
	
	private static List<Data> mDataList = new List<Data>();
	public static Data getData(short slot, short rating)
	{
		foreach(Data data in mDataList)
		{
			if (data.mSlot == slot && data.mRating == rating)
				return data;
		}
		
		return null;
	}
}
