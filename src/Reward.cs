/*
 * Reads one 12-byte reward (type, short parameter, long parameter) and turns it into a localized
 * label for display.
 */
using System.IO;

namespace DataStructure
{
	public class Reward
	{
		public RewardType mType;
		public short mShortParam;
		public long mLongParam;

		public bool IsTank
		{
			get { return mType == RewardType.Tank; }
		}

		public bool IsExterior
		{
			get { return mType == RewardType.Exterior; }
		}

		public void Read(BinaryReader br)
		{
			mType = (RewardType)br.ReadInt16();
			mShortParam = br.ReadInt16();
			mLongParam = br.ReadInt64();
		}

		/// <summary>
		/// Gold, diamond and ticket rewards use fixed keys. Mastery, tank, staff and exterior look
		/// up the kind in mShortParam in their tables, and mastery appends a suffix key after the
		/// tank name. Chests have labels only for parameters 1 and 3, and every other case yields
		/// an empty string.
		/// </summary>
		public override string ToString()
		{
			switch (mType)
			{
				case RewardType.Gold:
					return Localization2.Get("shop_gold");
				case RewardType.Diamond:
					return Localization2.Get("shop_diamond");
				case RewardType.Mastery:
					{
						TankTable.Data tank = TankTable.Get(mShortParam);
						return Localization2.Get(tank.mNameKey) + Localization2.Get("mastery");
					}
				case RewardType.Tank:
					{
						TankTable.Data tank = TankTable.Get(mShortParam);
						return Localization2.Get(tank.mNameKey);
					}
				case RewardType.Staff:
					{
						StaffTable.Data staff = StaffTable.Get(mShortParam);
						return Localization2.Get(staff.mNameId);
					}
				case RewardType.Exterior:
					{
						ExteriorTable.Data exterior = ExteriorTable.Get(mShortParam);
						return Localization2.Get(exterior.mNameKey);
					}
				case RewardType.Ticket:
					{
						return Localization2.Get("tickets");
					}
				case RewardType.Chest:
					{
						if (mShortParam == 1)
							return Localization2.Get("chest_1");

						if (mShortParam == 3)
							return Localization2.Get("chest_3");
						break;
					}
				default:
					break;
			}

			return string.Empty;
		}
	}
}
