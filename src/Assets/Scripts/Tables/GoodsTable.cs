/*
 * Parses the Goods text into rows keyed by kind, in a static dictionary; Get returns null for an
 * unknown kind.
 */
using System.Collections.Generic;
using System.IO;

public class GoodsTable : Table
{
	public class Data
	{
		public short mKind;
		public SpecialCategory mType;
		public string mNameKey;
		public string mDescKey;
		public string mQuantifierKey;
		public int mAmount;
		public int mPrice;
	}

	protected override string assetname
	{
		get { return "Goods"; }
	}

	public override void Load(string text)
	{
		// A reload replaces the rows; lines with fewer than two tokens are skipped, and a bad
		// number or a duplicate kind throws, keeping the earlier rows.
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
				// The category is stored as a short code and cast without a range check.
				data.mType = (SpecialCategory)short.Parse(tokens[n++]);
				data.mNameKey = tokens[n++];
				data.mDescKey = tokens[n++];
				data.mQuantifierKey = tokens[n++];
				data.mAmount = int.Parse(tokens[n++]);
				data.mPrice = int.Parse(tokens[n++]);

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
}
