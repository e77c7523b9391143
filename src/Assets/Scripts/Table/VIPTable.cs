/*
 * Parses VIP rows from text into a static list in file order, skipping empty lines and lines whose
 * first token is "//". Each row holds level, experience, crew purchase times, crew package cells
 * and a bonus count, followed by that many bonus triples of type, short and long values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class VIPTable : Table 
{
	public class Data
	{
		public class Bonus
		{
			public enum EBonusType
			{
				Tank = 1,
				Module = 2,
				SubWeapon = 3,
				Crew = 4,
				Gold = 5,
				Silver = 6,
				Ticket = 7,

                Exterior = 8,
                CrewRaffle_Normal = 9,
                CrewRaffle_Medium = 10,
                CrewRaffle_Advance = 11,


				Count = 12,
			};

			public EBonusType mType;
			public short mShortParam;
			public long mLongParam;

			/// <summary>
			/// Reads one bonus from binary as two 16-bit integers and one 64-bit integer, 12 bytes
			/// in all.
			/// </summary>
			public void Read( BinaryReader br )
			{
				mType = (EBonusType)br.ReadInt16();
				mShortParam = br.ReadInt16();
				mLongParam = br.ReadInt64();
			}
		}

		public short mLevel;
		public long mExp;
		public short mCrewPurchaseTimes;
		public short mCrewPackageCells;
		public short mBonusCount;
		public List<Bonus> mBonus = new List<Bonus>();
	}

	static List<Data> mDataList = new List<Data>();

	public static List<Data> AllData { get { return mDataList; } }
	protected override string assetname { get { return "VIP"; } }

	public override void Load(string text)
	{
		mDataList.Clear();
		
		StringReader sr = new StringReader(text);

		Data data = null;
		string szBuffer = null;
		string[] items = null;

		//read line
		while( (szBuffer=sr.ReadLine()) != null )
		{
			int index = 0;
			int i = 0;

			items = szBuffer.Split(Table.Separator, System.StringSplitOptions.RemoveEmptyEntries);
			
			if (items.Length <= 0 || items[0] == "//")
			{
				continue;
			}

			data = new Data();

			data.mLevel = short.Parse(items[index++]);
			data.mExp = long.Parse(items[index++]);
			data.mCrewPurchaseTimes = short.Parse(items[index++]);
			data.mCrewPackageCells = short.Parse(items[index++]);
			data.mBonusCount = short.Parse(items[index++]);

			for (short j = 0; j < data.mBonusCount; ++j)
			{
				Data.Bonus bonus = new Data.Bonus();
				bonus.mType = (Data.Bonus.EBonusType)short.Parse(items[index++]);
				bonus.mShortParam = short.Parse(items[index++]);
				bonus.mLongParam = long.Parse(items[index++]);

				data.mBonus.Add(bonus);
			}

			mDataList.Add(data);

			++i;
		}

		sr.Close();
	}


	/// <summary>
	/// Looks up by position, not by mLevel, so row n of the file stands for VIP level n; levels
	/// below 1 or above the row count give null.
	/// </summary>
	public static Data Get(short vipLv)
	{
		if (vipLv >= 1 && vipLv <= mDataList.Count)
		{
			return mDataList[vipLv - 1];
		}
		return null;
	}

	/// <summary>
	/// Returns the last row whose mExp is at most exp, stopping at the first larger one, so rows
	/// must be in ascending mExp. Example: rows of 0, 100 and 500 with exp 250 give the second row;
	/// exp below the first row gives null.
	/// </summary>
	public static Data GetByExp(long exp)
	{
		Data data = null;
		for (int i=0; i<mDataList.Count; i++)
		{
			if (mDataList[i].mExp <= exp)
			{
				data = mDataList[i];
			}
			else
			{
				break;
			}
		}
		return data;
	}

}
