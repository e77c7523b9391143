/*
 * Parses shop rows into a static dictionary keyed by kind for lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class ShopTable : Table
{
	public class Data
	{
		public short				mKind;
		public short				mType;
		public short				mParentKind;
		public long					mMaxPurchase;
		public long					mGold;
		public long					mDiamond;
		/// <summary>
		/// Filled from the last six of the row's twelve columns.
		/// </summary>
		public int[]				mWeights = new int[6];
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public ShopTable()
		: base()
	{ }
	
	protected override string assetname{
		get{ return "Piece"; }
	}
	
	public override void Load( string text)
	{
		mDataList.Clear();
		
		StringReader reader = new StringReader( text);
		
		while( true){
			string line = reader.ReadLine();
			
			if( line == null)	break;
			
			string[] words = line.Split( Separator, StringSplitOptions.RemoveEmptyEntries);
			
			// A row reads kind, type, parent kind, max purchase, gold and diamond, then six
			// weights; fewer than twelve words throws.
			if( words.Length > 1){
				int index = 0;
				
				Data data = new Data();
				data.mKind			= Int16.Parse( words[ index++]);
				data.mType			= Int16.Parse( words[ index++]);
				data.mParentKind	= Int16.Parse( words[ index++]);
				data.mMaxPurchase	= Int64.Parse( words[ index++]);
				data.mGold			= Int64.Parse( words[ index++]);
				data.mDiamond		= Int64.Parse( words[ index++]);
				
				for( int i = 0; i < 6; ++i)	data.mWeights[ i] = Int32.Parse( words[ index++]);
				
				// A repeated kind makes Dictionary.Add throw ArgumentException, which ends the
				// load partway.
				mDataList.Add( data.mKind, data);
			}
		}
		
		reader.Close();
	}

	/// <summary>
	/// Returns null for an unknown kind.
	/// </summary>
	public static Data Get( short kind)
	{
		Data data	= null;
		
		mDataList.TryGetValue( kind, out data);
		
		return data;
	}
	
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}
}
