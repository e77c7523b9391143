/*
 * Parses skill rows into a static dictionary keyed by kind and caches ability components loaded on
 * demand. GetAbility adds to two lists in step, holding each ability and the GameObject hosting
 * it, and ClearAbilities destroys the hosts and empties both lists together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public partial class SkillTable : Table
{
	public enum SkillTrigger{
		PerBout,
		Conditional,
		Completion,
		
		MaxCount,
	}
	
	public class Augmentation
	{
		public AugmentType		mType;
		public float			mBase;
		public float			mIncrement;
	}

	public class Data
	{
		public short			mKind;
		public string			mNameId;
		public string			mDescId;
		public string			mImageId;
		public short			mAbility;
		public short			mAbilityVariant;
		/// <summary>
		/// This field uses the global-namespace SkillTrigger, not the nested enum above, and Load
		/// casts the parsed short to it.
		/// </summary>
		public global::SkillTrigger		mTrigger;
		public float			mTriggerCap;
		public float			mTriggerCapDiff;
		/// <summary>
		/// Load always fills both slots.
		/// </summary>
		public Augmentation[]	mAugmentations = new Augmentation[ 2];
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();
	
	/// <summary>
	/// Each successful GetAbility adds to this list and to mAbilityObjects at the same time,
	/// keeping them in step.
	/// </summary>
	private static List<AbilityBase> mAbilityList = new List<AbilityBase>();
	private static List<GameObject> mAbilityObjects = new List<GameObject>();

	public SkillTable()
		: base()
	{ }
	
	protected override string assetname{
		get{ return "Skill"; }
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
				
				Data data = new Data();
				data.mKind			= Int16.Parse( words[ index++]);
				data.mNameId		= words[ index++];
				data.mDescId		= words[ index++];
				data.mImageId		= words[ index++];
				
				string ability		= words[ index++];
				// The ability column may carry a variant after an underscore; e.g. "12" gives
				// ability 12 variant 0, "12_3" gives 12 and 3, and any part after the second is
				// ignored.
				string[] fa			= ability.Split( new char[]{'_'});
				
				if( fa.Length == 1){
					data.mAbility	= Int16.Parse( ability);
					data.mAbilityVariant	= 0;
				}else{
					data.mAbility	= Int16.Parse( fa[ 0]);
					data.mAbilityVariant	= Int16.Parse( fa[ 1]);
				}

				data.mTrigger		= (global::SkillTrigger)Int16.Parse( words[ index++]);
				data.mTriggerCap	= Single.Parse( words[ index++]);
				data.mTriggerCapDiff= Single.Parse( words[ index++]);
				
				// Two augmentation triples follow: type, base and increment.
				for( int i = 0; i < 2; ++i){
					Augmentation ar 		= new Augmentation();
					ar.mType				= (AugmentType)Int16.Parse( words[ index++]);
					ar.mBase				= Single.Parse( words[ index++]);
					ar.mIncrement			= Single.Parse( words[ index++]);
					
					data.mAugmentations[ i]	= ar;
				}

				// A repeated kind throws ArgumentException from Dictionary.Add.
				mDataList.Add( data.mKind, data);
			}
		}
		
		reader.Close();
	}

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

	public static AbilityBase GetAbility( short kind, short variant)
	{
		foreach( AbilityBase ab in mAbilityList){
			// A cache hit needs both kind and variant to match; entries that compare equal to null
			// are skipped.
			if( ab != null && ab.kind == kind && ab.variant == variant)	return ab;
		}

		// On a miss, a new GameObject hosts the load attempt. It is kept with the ability on
		// success and destroyed at once on failure, so a failed lookup leaves no object behind and
		// the next call retries.
		GameObject go				= new GameObject( "_Temp");
		AbilityBase loaded			= AbilityBase.TryLoadEquipable( kind, variant, go, null);
		
		if( loaded != null){
			mAbilityList.Add( loaded);
			mAbilityObjects.Add( go);
			
			return loaded;
		}else	UnityEngine.Object.DestroyImmediate( go);
		
		return null;
	}
	
	public static void ClearAbilities()
	{
		// Unity's Destroy runs at the end of the frame, but both lists are cleared right away.
		foreach( GameObject go in mAbilityObjects)	UnityEngine.Object.Destroy( go);
		
		mAbilityObjects.Clear();
		mAbilityList.Clear();
	}
}
