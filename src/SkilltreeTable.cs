/*
 * Parses skill-tree rows into a static dictionary keyed by kind, which Get and GetAll read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class SkilltreeTable : Table
{
	public class Data
	{
		public short			mKind;
		public string			mNameKey;
		public string			mIconKey;
		public short			mGrade;
		public short			mApplicableClass;
		/// <summary>
		/// Filled from ten consecutive columns after the applicable class.
		/// </summary>
		public int[]			mResearchDuration = new int[10];
		public int				mInstantCostDiamond;
		public short			mSkillKind;
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public SkilltreeTable()
		: base()
	{ }
	
	protected override string assetname{
		get{ return "Skilltree"; }
	}
	
	public override void Load( string text)
	{
		mDataList.Clear();
		
		StringReader reader = new StringReader( text);
		
		while( true){
			string line = reader.ReadLine();
			
			if( line == null)	break;
			
			string[] words = line.Split( Separator, StringSplitOptions.RemoveEmptyEntries);
			
			// A row reads kind, name key, icon key, grade, class, ten durations, diamond cost and
			// skill kind, seventeen columns in all; fewer throws.
			if( words.Length > 1){
				int index = 0;
				
				Data data = new Data();
				data.mKind			= Int16.Parse( words[ index++]);
				data.mNameKey		= words[ index++];
				data.mIconKey		= words[ index++];
				data.mGrade			= Int16.Parse( words[ index++]);
				data.mApplicableClass= Int16.Parse( words[ index++]);
				
				for( int i = 0; i < 10; ++i)	data.mResearchDuration[ i] = Int32.Parse( words[ index++]);
				
				data.mInstantCostDiamond= Int32.Parse( words[ index++]);
				data.mSkillKind		= Int16.Parse( words[ index++]);

				// A repeated kind throws ArgumentException from Dictionary.Add.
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
