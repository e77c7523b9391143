/*
 * Reads rows of a level plus four augmentation floats into a static dictionary keyed by level. Get
 * returns the row for a level, or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TankLevelTable : Table
{
	private const int MaxAugmentation = 4;

	public class Data
	{
		public short mLevel;
		public float[] mAugmentData = new float[MaxAugmentation];
	}
	
	protected override string assetname { get { return "TankLevel"; } }
	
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
			// Every kept row must have five tokens, because the loop below reads MaxAugmentation
			// values after the level.
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mLevel = short.Parse(tokens[index++]);
			
			for (int iter = 0; iter < MaxAugmentation; ++iter)
				data.mAugmentData[iter] = float.Parse(tokens[index++]);
			// Levels must be unique, since Dictionary.Add throws on a repeat.
			mDataList.Add(data.mLevel, data);
		}
		
		reader.Close();
	}	
	
	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	public static Data Get(short level)
	{
		Data data = null;
		mDataList.TryGetValue(level, out data);
		return data;
	}
}
