/*
 * Looks up layer numbers by name on first use and caches them in static fields, then combines them
 * into bit masks. A cached value of 0 counts as not yet looked up, so a name that resolves to 0 is
 * looked up again on every access.
 */
using UnityEngine;

public class Layers : MonoBehaviour
{
	static int mTerrainLayer = 0;
	static public int terrainLayer
	{
		get {
			if( mTerrainLayer == 0 )
				mTerrainLayer = LayerMask.NameToLayer("Terrain");
			return mTerrainLayer;
		}
	}
	
	static public int terrainLayerMask
	{
		// Layer 0 is always included. For example, a Terrain layer of 8 gives 256 | 1 = 257.
		get { return ( ( 1 << terrainLayer ) | (1<<0) ); }
	}
	
	static int mSelfLayer = 0;
	static public int selfLayer
	{
		get {
			if( mSelfLayer == 0 )
				mSelfLayer = LayerMask.NameToLayer("Self");
			return mSelfLayer;
		}
	}
	
	const int maxTeams = 2;
	static int[] mTeamLayer = new int[maxTeams];
	static public int GetTeamLayer( int team )
	{
		// Teams run from 1 to maxTeams and are stored at index team-1. A team above maxTeams
		// returns layer 0.
		if( team > maxTeams )
			return 0;
			
		if( mTeamLayer[team-1] == 0 )
			mTeamLayer[team-1] = LayerMask.NameToLayer( "Team"+team );
			
		return mTeamLayer[team-1];
	}
	
	static int mPlayerLayerMask = 0;
	static public int playerLayerMask
	{
		get {
			if( mPlayerLayerMask == 0 )
			{
				// This mask is built once, when it is first read, from the self layer and every
				// team layer.
				mPlayerLayerMask = (1 << selfLayer);
		        for( int i = 1; i <= maxTeams; ++i )
		            mPlayerLayerMask |= (1 << GetTeamLayer(i));
			}			
		
			return mPlayerLayerMask;
		}
	}
	
	static public int GetTeamLayerMask( int team )
	{
		return 1 << GetTeamLayer(team);
	}
}
