/*
 * Caches the local player's recent battle records and, on request, another player's records, both
 * parsed from server messages. RequestOtherPlayerBattleHistory sends an account id, and the reply
 * handler replaces the other-player list and raises OtherPlayerBattleHistoryLoad.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class LocalBattleHistory : MonoBehaviour
{
	/// <summary>
	/// Size at which updates start rotating out the oldest record.
	/// </summary>
	const short mMaxHistoryNum = 10;
	
	static List<DataStructure.BattleHistory> mBattleHistory = new List<DataStructure.BattleHistory>();
	static List<DataStructure.BattleHistory> mOtherPlayerBattleHistory = new List<DataStructure.BattleHistory>();
	
	public static List<DataStructure.BattleHistory> BattleHistoryList
	{
        get
        {
            return mBattleHistory;
        }
	}
	
	public static List<DataStructure.BattleHistory> OtherPlayerBattleHistoryList
	{
        get
        {
            return mOtherPlayerBattleHistory;
        }
	}
	
	void OnDestroy()
	{
		mBattleHistory.Clear();
	}
	
    void Start()
    {
		Servers.Forward.Subscribe(UserMessage.BattleHistoryLoad, OnMsgBattleHistoryLoad);
		Servers.Forward.Subscribe(UserMessage.BattleHistoryUpdate, OnMsgBattleHistoryUpdate);
		Servers.Forward.Subscribe(UserMessage.BattleHistoryOtherPlayerLoad, OnMsgBattleHistoryOtherPlayerLoad);
    }
	
	void OnMsgBattleHistoryLoad(BinaryReader br)
	{
		short Num = br.ReadInt16();
		for(int i = 0; i < Num; ++i)
		{
			DataStructure.BattleHistory BattleHistory = new DataStructure.BattleHistory();
			BattleHistory.Read( br );
			
			mBattleHistory.Add( BattleHistory );
		}
	
	}
	
	void OnMsgBattleHistoryUpdate( BinaryReader br )
	{
		DataStructure.BattleHistory NewBattleHistory = new DataStructure.BattleHistory();
		NewBattleHistory.Read( br );
		
		// At the cap, the new record is appended, the one with mRecordId 1 is removed, and every
		// remaining id is decremented. Records 1 to 10 plus a new one become 1 to 9, and the new
		// record's id also drops by one.
		if(mBattleHistory.Count >= mMaxHistoryNum)
		{
			mBattleHistory.Add(NewBattleHistory);
			foreach(DataStructure.BattleHistory history in mBattleHistory)
			{
				if(history.mRecordId == 1)
				{
					mBattleHistory.Remove(history);
					// Leaving the loop right after Remove stops the enumerator before it runs over
					// a changed list.
					break;
				}
			}
			
			foreach(DataStructure.BattleHistory history in mBattleHistory)
			{
				history.mRecordId--;
			}
		}
		else
		{
			mBattleHistory.Add( NewBattleHistory );
		}
	}
	
	void OnMsgBattleHistoryOtherPlayerLoad( BinaryReader br )
	{	
		// Cleared first so each reply replaces the previous player's records.
		mOtherPlayerBattleHistory.Clear();
		short Num = br.ReadInt16();
		for(int i = 0; i < Num; ++i)
		{
			DataStructure.BattleHistory BattleHistory = new DataStructure.BattleHistory();
			BattleHistory.Read( br );
			
			mOtherPlayerBattleHistory.Add( BattleHistory );
		}
		
		Events.Invoke( EventEnum.OtherPlayerBattleHistoryLoad );
	}
	
	public static void RequestOtherPlayerBattleHistory( int accountId)
	{
		// The account id is the only payload.
		NetPacket request = NetPacket.Create( UserMessage.BattleHistoryOtherPlayerLoad, false );
		request.Push( accountId );
		Servers.Forward.Send( request, false );
	}
	
}
