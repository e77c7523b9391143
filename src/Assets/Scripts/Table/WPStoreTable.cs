/*
 * Parses store rows of ID, type, kind and price from text into a static list, skipping empty lines
 * and lines starting with a "//" token. Get searches with FindLast, so when IDs repeat the last
 * row wins and an unknown ID gives null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class WPStoreTable : Table 
{
	static List<Data> mDataList = new List<Data>();
	
	public static List<Data> AllData { get { return mDataList; } }
	protected override string assetname { get { return "WPStore"; } }
	
	public class Data
	{
		public short mID;
		public short mType;
		public short mKind;
		public int mPrice;
	}

	public override void Load(string text)
	{
		mDataList.Clear();
		
		StringReader sr = new StringReader(text);
		
		Data instance = null;
		string szBuffer = null;
		string[] items = null;
		
		//read line
		while( (szBuffer=sr.ReadLine()) != null )
		{
			int index = 0;
			int i = 0;
			
			items = szBuffer.Split(Table.Separator, System.StringSplitOptions.RemoveEmptyEntries);
			
			if (items.Length <= 0 || items[0] == "//")
			{
				continue;
			}
			
			instance = new Data();
			
			instance.mID = short.Parse(items[index++]);
			instance.mType = short.Parse(items[index++]);
			instance.mKind = short.Parse(items[index++]);
			// Tokens after the fourth are ignored; fewer than four throw on the index.
			instance.mPrice = int.Parse(items[index++]);
			
			mDataList.Add(instance);	
			
			++i;
		}
		
		sr.Close();
	}
	
	
	public static Data Get(short ID)
	{
		return mDataList.FindLast
			(delegate (WPStoreTable.Data x) { return x.mID == ID; } );
	}
}
