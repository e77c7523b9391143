/*
 * Parses rank rows from text into a static list and maps a victory count to the highest rank whose
 * requirement it meets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class RankTable : Table
{
	public class Data
	{
		public short mRank;
		public int mRequirement;
	}
	
	public RankTable()
		: base()
	{ }
	
	protected override string assetname{
		get{ return "Rank"; }
	}
	
	public override void Load( string text)
	{
		mDataList.Clear();
		
		StringReader reader = new StringReader( text);
		
		while( true){
			string line = reader.ReadLine();
			
			if( line == null)	break;
			
			string[] words = line.Split( Separator, StringSplitOptions.RemoveEmptyEntries);
			
			if( words.Length > 1){
				int index = 0;
				
				// Each row with two or more words is read as rank, a skipped name column, then the
				// victory requirement, so a row with exactly two words throws on the requirement
				// read.
				Data data = new Data();
				data.mRank = Int16.Parse( words[ index++]);
				++index; // skip rank name
				data.mRequirement = Int32.Parse( words[ index++]);
				index += 3;	// skip resource rates
				
				mDataList.Add( data);
			}
		}
		
		reader.Close();
	}

	public static Data Get( short rank)
	{
		// Looks up by position in load order, not by the mRank value read from the row.
		if( 0 <= rank && rank < mDataList.Count)	return mDataList[ rank];
		
		return null;
	}
	
	public static List<Data> GetAll()
	{
		return mDataList;
	}

	public static short GetRank( int victories, short current = 0)
	{
		// Climbs one rank at a time from current while the next row's requirement is met; e.g.
		// requirements 0, 10, 25 with 12 victories and current 0 return 1.
		short idx = current;
		for( ; true; )
		{
			short i = (short)(idx + 1);
			Data data = Get( i);
			
			if( data != null && data.mRequirement <= victories)	idx = i;
			else	break;
		}
		
		return idx;		
	}
	
	private static List<Data> mDataList = new List<Data>();
}
