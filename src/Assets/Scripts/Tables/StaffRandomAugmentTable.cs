/*
 * Reads whitespace-separated rows, each an augment type followed by ten floats, into a static
 * dictionary keyed by that type; Get then looks rows up by type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class StaffRandomAugmentTable : Table
{
	private const int MaxAugment = 10;

	public class Data
	{
		public short mAugmentType;
		public float[] mData = new float[MaxAugment];
	}
	
	protected override string assetname { get { return "StaffRandomAugment"; } }
	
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
			// Only blank and one-token lines are skipped. Every kept row needs eleven tokens, the
			// type plus MaxAugment values, or the loop below reads past the token array.
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mAugmentType = short.Parse(tokens[index++]);
			for (int iter = 0; iter < MaxAugment; ++iter)			
				data.mData[iter] = float.Parse(tokens[index++]);
			
			// Dictionary.Add throws on a repeated type, so each type may appear only once per
			// file.
			mDataList.Add(data.mAugmentType, data);
		}
		
		reader.Close();
	}
	
	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	public static Data Get(short type)
	{
		Data data = null;
		// A missing type leaves data null, so callers get null and no exception.
		mDataList.TryGetValue(type, out data);
		return data;
	}
}
