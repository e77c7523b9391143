/*
 * Reads rows of a phase plus six floats (MaxPhaseGroup) into a static dictionary keyed by phase.
 * Get returns the row for a phase, or null when the phase is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TankPhaseTable : Table
{
	private const int MaxPhaseGroup = 6;

	public class Data
	{
		public short mPhase;
		public float[] mAugmentData = new float[MaxPhaseGroup];
	}
	
	protected override string assetname { get { return "TankPhase"; } }
	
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
			// Every kept row needs seven tokens: the phase, then six values.
			if (tokens.Length < 2) continue;
			
			int index = 0;
			Data data = new Data();
			data.mPhase = short.Parse(tokens[index++]);
			
			for (int iter = 0; iter < MaxPhaseGroup; ++iter)
				data.mAugmentData[iter] = float.Parse(tokens[index++]);
			// Dictionary.Add throws if a phase appears twice.
			mDataList.Add(data.mPhase, data);
		}
		
		reader.Close();
	}	
	
	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	public static Data Get(short phase)
	{
		Data data = null;
		mDataList.TryGetValue(phase, out data);
		return data;
	}	
}
