/*
 * A map pickup that gives a player a temporary ability, registered in a static list for lookup by
 * id. Set positions it and adds a pedestal; until a sync arrives, Update sends an ObtainableSync
 * request for its id every second. Sync stores the current type and shows its effect. Grabbed
 * gives the grabbing player an ability of the old type, reads the next type and hides the effect
 * for a 30 second local cooldown, after which Update shows it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Obtainable : MonoBehaviour 
{
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy; Get scans it and returns the first id match or
	/// null.
	/// </summary>
	static private List<Obtainable> mInstances = new List<Obtainable>();	
	
	MapTable.ObtainableInfo mInfo;

	short mId;
	bool mDetermined;
	MapTable.ObtainableType mCurrentType;

	/// <summary>
	/// Starts at 0, so the first request goes out on the first Update.
	/// </summary>
	float mSyncTimer;	

	bool mUpForGrab;
	const float cooldown = 30f;
	float mCooldownTimer;

	GameObject mPedestal;
	GameObject mEffect;

	static public List<Obtainable> all
	{
		get { return mInstances; }
	}

	public MapTable.ObtainableInfo info
	{
		get { return mInfo;}
	}

	public bool up
	{
		get { return mUpForGrab; }
	}

	void Awake()
	{
		mInstances.Add(this);
	}

	void OnDestroy()
	{
		mInstances.Remove(this);
	}
	
	void Update()
	{
		if(!mDetermined)
		{
			mSyncTimer -= Time.deltaTime;
			if(mSyncTimer < 0)
			{
				/// Sync request timed out
				NetPacket packet = NetPacket.Create(UserMessage.ObtainableSync, false);
				packet.Push(mId);
				Servers.Forward.Send(packet, false);
				mSyncTimer = 1f; // retry every second
			}
		}
		else
		{
			if(!mUpForGrab)
			{
				/// On Cooling Down
				mCooldownTimer -= Time.deltaTime;
				if(mCooldownTimer < 0)
				{
					mUpForGrab = true;
					InstantiateEffect();
				}
			}
		}
	}	

	public void Set(short id, MapTable.ObtainableInfo info)
	{		
		mId = id;
		mInfo = info;

		transform.localPosition = info.mLocation;		

		GameObject prefab0 = ABM.Load<GameObject>("effects", "temporary_ability_pedestal");
		if(prefab0)
		{
			mPedestal = Instantiate(prefab0);
			mPedestal.transform.SetParent(transform, false); 
		}
	}

	public void Sync(System.IO.BinaryReader br)
	{		
		mCurrentType = (MapTable.ObtainableType)br.ReadInt16();
		mDetermined = true;

		mUpForGrab = true;
		if(mUpForGrab)
		{
			InstantiateEffect();
		}
	}

	public void Grabbed(System.IO.BinaryReader br)
	{	
		/// Tell player to obtain current item

		short playerID = br.ReadInt16();
		Player player = Player.Get(playerID);

		if(player)
		{
			AbilityBase origin = player.GetAbility(AbilityKind.Obtain);
			if(origin)
			{
				player.RemoveAbility(origin);
			}
			// The ability uses the current type before the next type is read from the stream
			// below, so this order matters.
			AbilityObtainable ability = AbilityBase.TryLoadEquipable(AbilityKind.Obtain, 0, player.gameObject, player) as AbilityObtainable;		
			player.AddAbility(ability);
			ability.SetType(mCurrentType);
			ability.PreActivate();
		}
	
		/// Sync new obtainable

		mCurrentType = (MapTable.ObtainableType)br.ReadInt16();	
		mDetermined = true;

		/// Cool down local instance

		mUpForGrab 	  = false;
		mCooldownTimer = cooldown;

		if(mEffect != null)
		{
			DestroyImmediate(mEffect);
		}
		mEffect = null;		
	}

	void InstantiateEffect()
	{
		if(mEffect != null)
		{
			DestroyImmediate(mEffect);
		}
		mEffect = null;

		// The effect prefab name is built from the numeric type value.
		GameObject prefab = ABM.Load<GameObject>("effects", "temporary_ability_"+((int)mCurrentType).ToString());
		if(prefab)
		{
			mEffect = Instantiate(prefab);
			mEffect.transform.SetParent(transform, false);			
		}	
	}

	static public Obtainable Get(short id)
	{
		foreach(var obtainable in mInstances)
		{
			if(obtainable.mId == id) return obtainable;
		}
		return null;
	}	
}
