/*
 * Reads a sectioned rewards text into static lists and single entries, then answers lookups from
 * them. A line with exactly one word names the current section, and each following line with more
 * words is parsed by that section's layout. Rows under an unknown name, or before any header,
 * match no case and are skipped. Most layouts end in a count followed by that many reward triples
 * of type, short parameter and long parameter. Until Load has run, the getters see empty lists and
 * null entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class RewardTable : Table
{
	/// <summary>
	/// A Calendar row is one reward triple followed by its day number; lookup matches on that day.
	/// </summary>
	public class CalendarRewardInfo
	{
		public short						  mDays;
		public DataStructure.Reward			mReward = new DataStructure.Reward();
	}
	
	/// <summary>
	/// A Login row is a reward triple, a day count, then a flag column where any nonzero value
	/// marks the entry special.
	/// </summary>
	public class LoginRewardInfo
	{
		public short						  mDays;
		public bool							mIsSpecial;
		public DataStructure.Reward			mReward = new DataStructure.Reward();
	}

	/// <summary>
	/// A CheckIn row is kind, type, days and a count mNum, followed by exactly mNum reward triples.
	/// </summary>
	public class CheckInRewardInfo
	{
		public short						mKind;
		public short						mType;			// 0: monthly rewards, 1: accrued reward
		public short						mDays;			// for mType 0, this is day of the month. for mType 1, this is accumulated days.
		public short						mNum;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	/// <summary>
	/// An Activity row is its index, a count, then that many reward triples; lookups match on
	/// mIndex.
	/// </summary>
	public class ActivityRewardInfo
	{
		public short						mIndex;
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	/// <summary>
	/// A Raffle row is index, weight, then a single reward triple.
	/// </summary>
	public class RaffleRewardInfo
	{
		public short						mIndex;
		public int							mWeight;
		public DataStructure.Reward			mReward = new DataStructure.Reward();
	}
	
	/// <summary>
	/// A Sales row is index, original price, current price, a count, then that many reward triples;
	/// both prices are parsed as 64-bit integers.
	/// </summary>
	public class SalesInfo
	{
		public short						mIndex;
		public long							mOriginalPrice;
		public long							mCurrentPrice;
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	/// <summary>
	/// A FirstRecharge row holds only the count and its triples; mIndex is not read from the text.
	/// </summary>
	public class FirstChargeInfo
	{
		public short						mIndex;
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	/// <summary>
	/// BlueVIP and QQHall sections without a level use a count-then-triples row and keep a single
	/// instance per section.
	/// </summary>
	public class BlueVipNew
	{
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	/// <summary>
	/// Level sections add a leading level number before the count and keep one entry per row.
	/// </summary>
	public class BlueVipLevel
	{
		public short						mLevel;
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	public class BlueVipDaily
	{
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	public class BlueVipDailySuper
	{
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	public class BlueVipDailyYear
	{
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	public class QQHallNew
	{
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	public class QQHallDaily
	{
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}
	
	public class QQHallLevel
	{
		public short						mLevel;
		public short						mRewardCount;
		public List<DataStructure.Reward>	mRewards = new List<DataStructure.Reward>();
	}

	private static List<CalendarRewardInfo> mCalendarRewards 	= new List<CalendarRewardInfo>();
	private static List<LoginRewardInfo>	mLoginRewards		= new List<LoginRewardInfo>();
	private static List<CheckInRewardInfo>	mCheckInRewards		= new List<CheckInRewardInfo>();
	private static List<ActivityRewardInfo>	mActivityRewards	= new List<ActivityRewardInfo>();
	private static List<RaffleRewardInfo>	mRaffleRewards		= new List<RaffleRewardInfo>();
	private static List<SalesInfo>			mSalesRewards		= new List<SalesInfo>();
	private static List<FirstChargeInfo>	mFirstChargeRewards	= new List<FirstChargeInfo>();
	/// <summary>
	/// Largest day number seen among monthly (type 0) check-in rows; it stays 0 when there are
	/// none.
	/// </summary>
	private static short					mCheckInPeriod		= 0;
	
	/// <summary>
	/// Each row of a single-instance section replaces the stored object, so only the last row in
	/// that section survives; the field is null until such a row is loaded.
	/// </summary>
	private static BlueVipNew 				mBlueVIPRewardsNew;
	private static BlueVipDaily 			mBlueVIPRewardsDaily;
	private static BlueVipDailySuper		mBlueVIPRewardsDailySuper;
	private static BlueVipDailyYear 		mBlueVIPRewardsDailyYear;
	/// <summary>
	/// Level entries are kept in load order, which GetNextBlueVipRewardLevel and
	/// GetNextQQHallRewardLevel depend on.
	/// </summary>
	private static List<BlueVipLevel>		mBlueVIPRewardsLevel = new List<BlueVipLevel>();
	private static QQHallNew 				mQQHallNewRewards;
	private static QQHallDaily 				mQQHallDailyRewards;
	private static List<QQHallLevel>		mQQHallLevelRewards = new List<QQHallLevel>();

	public RewardTable()
		: base()
	{ }
	
	protected override string assetname{
		get{ return "Rewards"; }
	}
	
	public override void Load( string text)
	{
		mCalendarRewards.Clear();
		mLoginRewards.Clear();
		mCheckInRewards.Clear();
		mActivityRewards.Clear();
		mRaffleRewards.Clear();
		
		mSalesRewards.Clear();
		mFirstChargeRewards.Clear();
		StringReader reader = new StringReader( text);
		// Starting from an empty category means rows before the first header fall through the
		// switch without being parsed.
		string category = string.Empty;
		
		while( true)
		{
			string line = reader.ReadLine();
			if( line == null)	break;
			
			string[] words = line.Split( Separator, StringSplitOptions.RemoveEmptyEntries);
			
			// A one-word line only switches the section; the check below needs more than one word,
			// so the header itself is never parsed as a row.
			if( words.Length == 1)	category = words[ 0];
			
			if( words.Length > 1 && category != null){
				int index = 0;
				switch( category)
				{
				case "Calendar":
					CalendarRewardInfo cReward = new CalendarRewardInfo();
					// Every reward type is parsed as a short and cast to RewardType, so an unknown
					// number still loads as an unnamed enum value.
					cReward.mReward.mType 		= (RewardType)Int16.Parse( words[ index++]);
					cReward.mReward.mShortParam	= Int16.Parse( words[ index++]);
					cReward.mReward.mLongParam 	= Int64.Parse( words[ index++]);
					cReward.mDays 				= Int16.Parse( words[ index++]);
					
					mCalendarRewards.Add( cReward);
					break;
				case "Login":
					LoginRewardInfo lReward = new LoginRewardInfo();
					lReward.mReward.mType 		= (RewardType)Int16.Parse( words[ index++]);
					lReward.mReward.mShortParam = Int16.Parse( words[ index++]);
					lReward.mReward.mLongParam 	= Int64.Parse( words[ index++]);
					lReward.mDays 				= Int16.Parse( words[ index++]);
					
					// The flag is parsed as a number, not a boolean word, so the column must hold
					// digits.
					short is_special			= Int16.Parse( words[ index++]);
					
					lReward.mIsSpecial			= ( is_special == 0) ? false : true;
					
					mLoginRewards.Add( lReward);
					break;
				case "CheckIn":
					CheckInRewardInfo checkInReward = new CheckInRewardInfo();
					checkInReward.mKind 	= Int16.Parse( words[ index++]);
					checkInReward.mType 	= Int16.Parse( words[ index++]);
					checkInReward.mDays 	= Int16.Parse( words[ index++]);
					checkInReward.mNum		= Int16.Parse( words[ index++]);
					
					// mNum decides how many triples are read; e.g. mNum 2 reads words 4 through 9.
					// Fewer words than declared throws IndexOutOfRangeException, and extra words
					// are ignored.
					for( int i = 0; i < checkInReward.mNum; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam 	= Int16.Parse( words[ index++]);
						r.mLongParam 	= Int64.Parse( words[ index++]);
						
						checkInReward.mRewards.Add( r);
					}
					
					mCheckInRewards.Add( checkInReward);
					
					// Only monthly rows raise the period; e.g. monthly rows for days 1 to 30 give
					// 30, while accrued (type 1) rows of any length leave it unchanged.
					if( checkInReward.mType == 0 && checkInReward.mDays > mCheckInPeriod)	mCheckInPeriod = checkInReward.mDays;
					break;

				case "Activity":
					ActivityRewardInfo aReward	= new ActivityRewardInfo();
					aReward.mIndex		= Int16.Parse( words[ index++]);
					aReward.mRewardCount= Int16.Parse( words[ index++]);
					
					// As with check-ins, the declared count must match the triples present on the
					// row or parsing throws.
					for( int i = 0; i < aReward.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
						
						aReward.mRewards.Add( r);
					}
					
					mActivityRewards.Add( aReward);
					break;
				case "Raffle":
					RaffleRewardInfo rReward	= new RaffleRewardInfo();
					
					rReward.mIndex		= Int16.Parse( words[ index++]);
					// The weight is read as a 32-bit integer, unlike the short fields around it.
					rReward.mWeight		= Int32.Parse( words[ index++]);
					rReward.mReward.mType= (RewardType)Int16.Parse( words[ index++]);
					rReward.mReward.mShortParam = Int16.Parse( words[ index++]);
					rReward.mReward.mLongParam 	= Int64.Parse( words[ index++]);
					
					mRaffleRewards.Add( rReward);
					break;
					
				case "Sales":
					SalesInfo salesInfo = new SalesInfo();
					salesInfo.mIndex		= Int16.Parse( words[ index++]);
					salesInfo.mOriginalPrice = Int64.Parse(words[ index++]);
					salesInfo.mCurrentPrice = Int64.Parse(words[ index++]);
					salesInfo.mRewardCount	= Int16.Parse( words[ index++]);
					
					for( int i = 0; i < salesInfo.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
						
						salesInfo.mRewards.Add( r);
					}
					
					mSalesRewards.Add( salesInfo);
					break;
					
				case "FirstRecharge":
					FirstChargeInfo firstChargeInfo = new FirstChargeInfo();
					// Fixed at 0 so that GetFirstChargeReward(0) matches the entry.
					firstChargeInfo.mIndex			= 0;
					firstChargeInfo.mRewardCount	= Int16.Parse( words[ index++]);
					
					for( int i = 0; i < firstChargeInfo.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
						
						firstChargeInfo.mRewards.Add( r);
					}
					
					mFirstChargeRewards.Add(firstChargeInfo);
					break;
					
				case "BlueVIP_New":
					// Assigning a fresh object here drops any earlier row from the same section.
					mBlueVIPRewardsNew = new BlueVipNew();
					mBlueVIPRewardsNew.mRewardCount	= Int16.Parse( words[ index++]);
					
					for( int i = 0; i < mBlueVIPRewardsNew.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
						
						mBlueVIPRewardsNew.mRewards.Add( r);
					}
					break;
					
				case "BlueVIP_Level":
					// Level rows are appended rather than replaced, so several levels can coexist.
					var blueVipLv = new BlueVipLevel();
					blueVipLv.mLevel 		= Int16.Parse( words[ index++]);
					blueVipLv.mRewardCount	= Int16.Parse( words[ index++]);
					
					for( int i = 0; i < blueVipLv.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
						
						blueVipLv.mRewards.Add( r);
					}
					mBlueVIPRewardsLevel.Add(blueVipLv);
					break;
					
				case "BlueVIP_Daily":
					mBlueVIPRewardsDaily = new BlueVipDaily();
					mBlueVIPRewardsDaily.mRewardCount	= Int16.Parse( words[ index++]);
				
					for( int i = 0; i < mBlueVIPRewardsDaily.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
					
						mBlueVIPRewardsDaily.mRewards.Add( r);
					}
					break;
					
				case "BlueVIP_Daily_Super":
					mBlueVIPRewardsDailySuper = new BlueVipDailySuper();
					mBlueVIPRewardsDailySuper.mRewardCount	= Int16.Parse( words[ index++]);
				
					for( int i = 0; i < mBlueVIPRewardsDailySuper.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
					
						mBlueVIPRewardsDailySuper.mRewards.Add( r);
					}
					break;
					
				case "BlueVIP_Daily_Year":
					mBlueVIPRewardsDailyYear = new BlueVipDailyYear();
					mBlueVIPRewardsDailyYear.mRewardCount	= Int16.Parse( words[ index++]);
				
					for( int i = 0; i < mBlueVIPRewardsDailyYear.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
					
						mBlueVIPRewardsDailyYear.mRewards.Add( r);
					}
					break;
					
				case "QQHall_New":
					// QQHall single-instance sections follow the same replace-on-each-row rule as
					// the BlueVIP ones.
					mQQHallNewRewards = new QQHallNew();
					mQQHallNewRewards.mRewardCount		= Int16.Parse( words[ index++]);
				
					for( int i = 0; i < mQQHallNewRewards.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
					
						mQQHallNewRewards.mRewards.Add( r);
					}
					break;
					
				case "QQHall_Daily":
					mQQHallDailyRewards = new QQHallDaily();
					mQQHallDailyRewards.mRewardCount	= Int16.Parse( words[ index++]);
				
					for( int i = 0; i < mQQHallDailyRewards.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
					
						mQQHallDailyRewards.mRewards.Add( r);
					}
					break;
					
				case "QQHall_Level":
					var qqHallLv = new QQHallLevel();
					qqHallLv.mLevel 		= Int16.Parse( words[ index++]);
					qqHallLv.mRewardCount	= Int16.Parse( words[ index++]);
					
					for( int i = 0; i < qqHallLv.mRewardCount; ++i){
						DataStructure.Reward r = new DataStructure.Reward();
						r.mType 		= (RewardType)Int16.Parse( words[ index++]);
						r.mShortParam	= Int16.Parse( words[ index++]);
						r.mLongParam	= Int64.Parse( words[ index++]);
						
						qqHallLv.mRewards.Add( r);
					}
					mQQHallLevelRewards.Add(qqHallLv);
					break;
				}
			}
		}
		
		reader.Close();
	}

	/// <summary>
	/// Returns the first row whose day equals the argument, or null when no row matches.
	/// </summary>
	public static CalendarRewardInfo CalendarReward( short days)
	{
		foreach( CalendarRewardInfo info in mCalendarRewards){
			if( info.mDays == days)	return info;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the stored list itself, so a caller that changes it changes what later lookups see.
	/// </summary>
	public static List<CalendarRewardInfo> FullCalendarRewards()
	{
		return mCalendarRewards;
	}

	/// <summary>
	/// Indexes by position in load order, not by any parsed field; negative or out-of-range values
	/// give null.
	/// </summary>
	public static LoginRewardInfo LoginReward( short kind)
	{
		if( kind < 0 || kind >= mLoginRewards.Count)	return null;
		
		return mLoginRewards[ kind];
	}
	
	public static List<LoginRewardInfo> FullLoginRewards()
	{
		return mLoginRewards;
	}

	/// <summary>
	/// The range check uses the list count before searching by mIndex, so only kinds from 0 to
	/// Count-1 can be found; e.g. three rows indexed 1, 2, 3 make kind 3 return null.
	/// </summary>
	public static ActivityRewardInfo ActivityReward( short kind)
	{
		if( kind < 0 || kind >= mActivityRewards.Count)	return null;
		
		for( int i = 0; i < mActivityRewards.Count; ++i){
			if( mActivityRewards[ i].mIndex == kind)	return mActivityRewards[ i];
		}
		
		return null;
	}
	
	public static List<ActivityRewardInfo> FullActivityRewards()
	{
		return mActivityRewards;
	}

	/// <summary>
	/// Matches the first row with this kind, whatever its type.
	/// </summary>
	public static CheckInRewardInfo CheckInReward( short kind)
	{
		foreach( CheckInRewardInfo info in mCheckInRewards){
			if( info.mKind == kind)	return info;
		}
		
		return null;
	}

	/// <summary>
	/// Only accrued (type 1) rows with this exact day count match.
	/// </summary>
	public static CheckInRewardInfo CheckInLongTermReward( short days)
	{
		foreach( CheckInRewardInfo info in mCheckInRewards){
			if( info.mType == 1 && info.mDays == days)	return info;
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first raffle row with this index, or null.
	/// </summary>
	public static RaffleRewardInfo GetRaffleReward( short index)
	{
		foreach( RaffleRewardInfo info in mRaffleRewards){
			if( info.mIndex == index)	return info;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the first sales row with this index, or null.
	/// </summary>
	public static SalesInfo GetSalesReward( short index)
	{
		foreach( SalesInfo info in mSalesRewards){
			if( info.mIndex == index)	return info;
		}
		
		return null;
	}

	public static List<RaffleRewardInfo> FullRaffleRewards()
	{
		return mRaffleRewards;
	}

	public static List<SalesInfo> FullSalesRewards()
	{
		return mSalesRewards;
	}

	/// <summary>
	/// Any nonzero index returns null at once; index 0 returns the first FirstRecharge row, since
	/// every such row has mIndex 0.
	/// </summary>
	public static FirstChargeInfo GetFirstChargeReward( short index)
	{
		if(index != 0)
		{
			return null;
		}
		foreach( FirstChargeInfo info in mFirstChargeRewards){
			if(info.mIndex == index)
			{
				return info;
			}
		}
		
		return null;
	}
	
	public static List<CheckInRewardInfo> FullCheckInRewards()
	{
		return mCheckInRewards;
	}
	
	public static short checkInPeriod{
		get{ return mCheckInPeriod;}
	}
	
	public static BlueVipNew BlueVipRewardNew{
		get{ return mBlueVIPRewardsNew;}
	}
	
	public static BlueVipDaily BlueVipRewardDaily{
		get{ return mBlueVIPRewardsDaily;}
	}
	
	public static BlueVipDailySuper BlueVipRewardDailySuper{
		get{ return mBlueVIPRewardsDailySuper;}
	}
	
	public static BlueVipDailyYear BlueVipRewardDailyYear{
		get{ return mBlueVIPRewardsDailyYear;}
	}
	
	/// <summary>
	/// List.Find returns the first row at this level, or null when there is none.
	/// </summary>
	public static BlueVipLevel GetBlueVipLevelReward(short lv)
	{
		return mBlueVIPRewardsLevel.Find(x => x.mLevel == lv);
	}

	/// <summary>
	/// Returns the level of the first row in load order that is above curLevel, which is the next
	/// higher level only when rows are listed in ascending order; e.g. levels 1, 3, 5 with curLevel
	/// 3 give 5, and curLevel 5 gives 5, since no higher level exists.
	/// </summary>
	public static short GetNextBlueVipRewardLevel(short curLevel)
	{
		short nextLv = curLevel;
		for(int i = 0; i < mBlueVIPRewardsLevel.Count; i++)
		{
			if(mBlueVIPRewardsLevel[i].mLevel > curLevel)
			{
				nextLv = mBlueVIPRewardsLevel[i].mLevel;
				break;
			}
		}
		return nextLv;
	}
	
	public static QQHallNew QQHallRewardNew{
		get{ return mQQHallNewRewards;}
	}
	
	public static QQHallDaily QQHallRewardDaily{
		get{ return mQQHallDailyRewards;}
	}
	
	public static QQHallLevel GetQQHallLevelReward(short level)
	{
		return mQQHallLevelRewards.Find(x => x.mLevel == level);
	}
	
	/// <summary>
	/// Same scan as the BlueVIP version over the QQHall level rows; a result equal to curLevel
	/// means no higher level was found.
	/// </summary>
	public static short GetNextQQHallRewardLevel(short curLevel)
	{
		short nextLv = curLevel;
		for(int i = 0; i < mQQHallLevelRewards.Count; i++)
		{
			if(mQQHallLevelRewards[i].mLevel > curLevel)
			{
				nextLv = mQQHallLevelRewards[i].mLevel;
				break;
			}
		}
		return nextLv;
	}
}
