/*
 * Leaderboard record types; Read takes one entry from a binary stream in a fixed field order,
 * ending with the vip block.
 */
using System.IO;
using System.Text;

public enum LeaderboardType : short
{
	LadderPoint = 0,
}

public class LeaderboardSeason
{
	public short mIndex;
	public long mStartTime;
	public long mDeadline;
}

public class LeaderBoardEntry
{
	public int mAccountID;
	public string mName;
	public int mRank;
	public short mLevel;
	public short mAvatar;
	public int mScore;
	public DataStructure.BlueVipInfo mBlueVip = new DataStructure.BlueVipInfo();

	public void Read(BinaryReader br)
	{
		mAccountID = br.ReadInt32();
		// The name is a fixed 34 bytes, 17 UTF-16 code units, decoded and then trimmed.
		mName = GameUtility.TrimString(Encoding.Unicode.GetString(br.ReadBytes(34)));
		mRank = br.ReadInt32();
		mLevel = br.ReadInt16();
		mAvatar = br.ReadInt16();
		mScore = br.ReadInt32();
		mBlueVip.Read(br);
	}
}
