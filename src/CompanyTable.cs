/*
 * Loads company level rows (level, member cap, upgrade cost) into a list kept in file order.
 */
using System.Collections.Generic;
using System.IO;

public class CompanyTable : Table
{
	public class Data
	{
		public ushort mLevel;
		public short mMaxMember;
		public int mUpgradeCost;
	}

	public CompanyTable() { }

	protected override string assetname
	{
		get { return "Company"; }
	}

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
				data.mLevel = ushort.Parse(tokens[n++]);
				data.mMaxMember = short.Parse(tokens[n++]);
				data.mUpgradeCost = int.Parse(tokens[n++]);

				mDataList.Add(data);
			}
		}

		sr.Close();
	}

	static List<Data> mDataList = new List<Data>();

	/// <summary>
	/// Returns the first row with exactly this level, or null.
	/// </summary>
	public static Data Get(ushort lv)
	{
		return mDataList.Find(x => x.mLevel == lv);
	}

	/// <summary>
	/// Returns the first row, in file order, whose level exceeds curLv, so it yields the next level
	/// only if the rows ascend. With levels 1, 2, 3, curLv 2 gives row 3 and curLv 3 gives null.
	/// </summary>
	public static Data GetNext(ushort curLv)
	{
		Data data = null;
		for (int i = 0; i < mDataList.Count; ++i)
		{
			if (mDataList[i].mLevel > curLv)
			{
				data = mDataList[i];
				break;
			}
		}

		return data;
	}
}
