/*
 * Maps each tank kind to a single handbook token. Rows of kind and value go into a static
 * dictionary that Get searches, returning null for unknown kinds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TankHandbookTable : Table
{
	public class Data
	{
		public short mKind;
		public string mHandbook;
	}
	
	protected override string assetname { get { return "TankHandbook"; } }
	
	private const int NonDeployableSplit = 100;
	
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
			data.mKind = short.Parse(tokens[index++]);
			// Tokens after the second are ignored, so the handbook value cannot contain spaces.
			data.mHandbook = tokens[index++];
			// A repeated kind makes Dictionary.Add throw.
			mDataList.Add(data.mKind, data);
		}
		
		reader.Close();
	}	
	
	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}	
}
