/*
 * Loads crew definitions into a static dictionary keyed by kind. Each crew has a rating, an
 * evolution target, a group, and a variable list of augmentations given as base and delta values.
 */
using System.Collections.Generic;
using System.IO;

public class CrewTable : Table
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
		public string mNameKey;
		public short mRating;
		public short mEvolveTo;
		public short mGroup;
		public short mRecruitable;
		public short mNumAugmentations;
		public List<Augmentation> mAugmentations = new List<Augmentation>();
	}

	public CrewTable() { }

	protected override string assetname
	{
		get { return "Crew"; }
	}

	/// <summary>
	/// Each line has seven fixed columns, then three per augmentation, so a count of 2 means 7 + 6
	/// = 13 tokens. Lines with fewer than two tokens are skipped, and a duplicate kind makes Add
	/// throw.
	/// </summary>
	public override void Load(string text)
	{
		mDataList.Clear();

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
				data.mRating = short.Parse(tokens[n++]);
				data.mEvolveTo = short.Parse(tokens[n++]);
				data.mGroup = short.Parse(tokens[n++]);
				data.mRecruitable = short.Parse(tokens[n++]);
				data.mNumAugmentations = short.Parse(tokens[n++]);
				for (int i = 0; i < data.mNumAugmentations; ++i)
				{
					Augmentation augment = new Augmentation();
					augment.mType = (AugmentType)short.Parse(tokens[n++]);
					augment.mBaseData = float.Parse(tokens[n++]);
					augment.mDeltaData = float.Parse(tokens[n++]);
					data.mAugmentations.Add(augment);
				}

				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}

	/// <summary>
	/// Exposes the live dictionary, which the next Load clears.
	/// </summary>
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}

	/// <summary>
	/// Returns the name key of the first crew, in dictionary enumeration order, whose group
	/// matches, or an empty string when none does.
	/// </summary>
	public static string GetNameKeyByGroupId(short groupid)
	{
		foreach (KeyValuePair<short, Data> x in mDataList)
		{
			if (x.Value.mGroup == groupid)
				return x.Value.mNameKey;
		}
		return string.Empty;
	}
}
