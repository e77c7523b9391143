/*
 * Loads crew sets, each naming a fixed number of member groups plus a list of augmentations for
 * every crew state. While loading, it also records the largest value seen for each augmentation
 * type across all sets, and GetMaxAugmentation returns that value.
 */
using System.Collections.Generic;
using System.IO;

public class CrewSetTable : Table
{
	public class Augmentation
	{
		public AugmentType mType;
		public float mData;
	}

	public class Data
	{
		public short mKind;
		public string mNameKey;
		public short[] mMembers = new short[Defines.NumCrewSetMembers];
		public short[] mNumAugmentations = new short[(int)CrewState.NumOfCrewState];
		/// <summary>
		/// Per-state lists indexed by CrewState; Load fills every slot.
		/// </summary>
		public List<Augmentation>[] mAugmentations = new List<Augmentation>[(int)CrewState.NumOfCrewState];
	}

	public CrewSetTable() { }

	protected override string assetname
	{
		get { return "CrewSet"; }
	}

	public override void Load(string text)
	{
		mDataList.Clear();

		// Resets the maxima so a reload keeps no values from earlier data. Because they start at
		// 0, a type with no values or only negative ones reports 0.
		for (int i = 0; i < (int)AugmentType.NumOfAugmentType; ++i)
			mMaxAugmentation[i] = 0.0f;

		StringReader sr = new StringReader(text);
		while (true)
		{
			string line = sr.ReadLine();
			if (line == null) break;

			string[] tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length > 1)
			{
				int n = 0;
				Data data = new Data();
				data.mKind = short.Parse(tokens[n++]);
				data.mNameKey = tokens[n++];
				// Columns are kind, name key, NumCrewSetMembers member groups, then for each state
				// a count followed by type-value pairs. For example, a state with count 2 uses
				// five tokens.
				for (int i = 0; i < Defines.NumCrewSetMembers; ++i)
					data.mMembers[i] = short.Parse(tokens[n++]);

				for (int i = 0; i < (int)CrewState.NumOfCrewState; ++i)
				{
					data.mAugmentations[i] = new List<Augmentation>();

					data.mNumAugmentations[i] = short.Parse(tokens[n++]);
					for (int j = 0; j < data.mNumAugmentations[i]; j++)
					{
						Augmentation augment = new Augmentation();
						augment.mType = (AugmentType)short.Parse(tokens[n++]);
						augment.mData = float.Parse(tokens[n++]);
						data.mAugmentations[i].Add(augment);
						if (augment.mData > mMaxAugmentation[(int)augment.mType])
							mMaxAugmentation[(int)augment.mType] = augment.mData;
					}
				}

				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	private static float[] mMaxAugmentation = new float[(int)AugmentType.NumOfAugmentType];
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

	public static float GetMaxAugmentation(AugmentType type)
	{
		return mMaxAugmentation[(int)type];
	}

	/// <summary>
	/// Scans every set's member slots. A set that holds the group in more than one slot is added
	/// once per matching slot, and the order follows dictionary enumeration.
	/// </summary>
	public static List<Data> GetDataByCrewGroup(short crewGroup)
	{
		List<Data> crewSetData = new List<Data>();
		foreach (KeyValuePair<short, Data> kvp in mDataList)
		{
			for (int i = 0; i < kvp.Value.mMembers.Length; i++)
			{
				if (kvp.Value.mMembers[i] == crewGroup)
				{
					crewSetData.Add(kvp.Value);
				}
			}
		}
		return crewSetData;
	}
}
