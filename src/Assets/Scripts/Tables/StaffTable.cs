/*
 * Builds a static dictionary of staff entries keyed by kind. Each entry holds a name id, a rating,
 * a slot, two pipe-joined skill lists and a counted list of augmentations. Get looks an entry up
 * by kind. GetAll returns the live dictionary itself, so changes made through it show up in every
 * later Get.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class StaffTable : Table
{
	public class Augmentation
	{
		public AugmentType mType;
		public float mBaseData;
		public float mDeltaData;
	}	
	
	public class Data
	{
		public short mKind;
		public string mNameId;
		public short mRating;
		public short mApplicableSlot;
		public short mNumAugmentations;		
		public List<Augmentation> mAugmentations = new List<Augmentation>();
		public List<short> mSkillKinds = new List<short>();
		public List<int> mSkillWeights = new List<int>();
	}
	
	protected override string assetname { get { return "Staff"; } }
	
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
			data.mNameId = tokens[index++];
			data.mRating = short.Parse(tokens[index++]);
			data.mApplicableSlot = short.Parse(tokens[index++]);
			// This single token holds pipe-joined values: "3|5|8" gives kinds 3, 5 and 8. This
			// Split keeps empty pieces, so "3||5" would fail in short.Parse.
			string[] skillKindLineTokens =tokens[index++].Split( new char[]{'|'} );
			for(int idx = 0 ; idx < skillKindLineTokens.Length; idx++)
				data.mSkillKinds.Add( short.Parse( skillKindLineTokens[idx] ) );
			
			// Weights are parsed the same way and are not checked against the number of kinds, so
			// pairing them by index depends on the data.
			string[] skillWeightLineTokens =tokens[index++].Split( new char[]{'|'} );
			for(int idx = 0 ; idx < skillWeightLineTokens.Length; idx++)
				data.mSkillWeights.Add( int.Parse( skillWeightLineTokens[idx] ) );
			
			
			// Each augmentation takes three tokens (type, base, delta), so a row with 2
			// augmentations needs 7 + 6 = 13 tokens.
			data.mNumAugmentations = short.Parse(tokens[index++]);
			
			for (int iter = 0; iter < data.mNumAugmentations; ++iter)
			{
				Augmentation augment = new Augmentation();
				augment.mType = (AugmentType)short.Parse(tokens[index++]);
				augment.mBaseData = float.Parse(tokens[index++]);
				augment.mDeltaData = float.Parse(tokens[index++]);
				data.mAugmentations.Add(augment);
			}
			
			// A repeated kind makes Dictionary.Add throw, which ends the load.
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
	
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}
}
