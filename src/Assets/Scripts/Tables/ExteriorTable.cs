/*
 * Parses the Exterior text into rows keyed by kind, in a static dictionary shared by every
 * instance; Get looks up one kind and GetByTank gathers the rows of one tank.
 */
using System.Collections.Generic;
using System.IO;

public class ExteriorTable : Table
{
	public class Data
	{
		public short mKind;
		public string mNameKey;
		public short mTankKind;
		public short mAppearanceKind;
		public AugmentType mAugmentType;
		public float mAugmentData;
		public long mTicket;
	}

	protected override string assetname
	{
		get { return "Exterior"; }
	}

	public override void Load(string text)
	{
		// Clearing first makes a reload replace the table; a line with fewer than two tokens is
		// skipped, and a bad number or a repeated kind throws, keeping the rows read so far.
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
				data.mTankKind = short.Parse(tokens[n++]);
				data.mAppearanceKind = short.Parse(tokens[n++]);
				data.mAugmentType = (AugmentType)short.Parse(tokens[n++]);
				data.mAugmentData = float.Parse(tokens[n++]);
				data.mTicket = long.Parse(tokens[n++]);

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
	/// Returns a new list, empty when no row matches, in the dictionary's enumeration order.
	/// </summary>
	public static List<Data> GetByTank(short tankKind)
	{
		List<Data> list = new List<Data>();
		foreach (Data data in mDataList.Values)
		{
			if (data.mTankKind == tankKind)
				list.Add(data);
		}
		return list;
	}
}
