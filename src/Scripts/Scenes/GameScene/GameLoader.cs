/*
 * Sets up the scene for a match. On its first Update it additively loads the mode's scene, creates
 * a Player object for each matchup entry, spawns obtainable objects for the map and starts an
 * asynchronous map request. Later Updates copy the request's progress into loadProgression and set
 * the static loaded flag once the request is finished and Pregame.done is true. After that, each
 * Update runs CheckPlayerLoader to build objects for players added to Matchup later.
 * SwitchVehicleModelForPlayer is a separate iterator that replaces a player's vehicle model.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

// Loads slow resources like maps of any game mode, applies matchup data, and has global method of loading a player.
public class GameLoader : MonoBehaviour
{
	public GameObject	PlayerTemplate;
	public GameObject	PlayerTagTemplate;
	public Transform	tagPanel;

	private bool		mMapLoadStarted;
	private ABM.Request	mAsyncMapRequest;
	private string		mMapName;

	private static bool	mMapLoaded;

	/// <summary>
	/// The static flags outlive this object, so they are reset here and the next match starts
	/// unloaded at progress 0.
	/// </summary>
	void	OnDestroy()
	{
		loadProgression = 0.0f;
		mMapLoaded = false;
		mMapLoadStarted = false;
	}

	public static bool	loaded { get { return mMapLoaded; } }
	public static float	loadProgression;

	void	Update()
	{
		if (!mMapLoadStarted)
			LoadMatchupImpl();

		if (!mMapLoaded)
		{
			loadProgression = mAsyncMapRequest.progress;
			if (mAsyncMapRequest.finished && Pregame.done)
				mMapLoaded = true;
		}
		else
			CheckPlayerLoader();
	}

	/// <summary>
	/// Returns at once when the counts match. Otherwise it creates a player, a tag and a
	/// PlayerSpawn event for each matchup id missing from Player.map. When play has already begun,
	/// the new tag is told that the game is loaded.
	/// </summary>
	public void	CheckPlayerLoader()
	{
		if (Matchup.players.Count == Player.map.Count)
			return;

        foreach (var item in Matchup.players)
        {
            if (!Player.map.ContainsKey(item.Key))
            {
 			    Player		p = LoadPlayerImpl(item.Key, item.Value);
			    GameObject	tag = CreatePlayerTag(p);
                if (GameFlow.serverState == GameFlow.ServerState.Playing)
                {
                    var playerTag = tag.GetComponent<PlayerTag>();
                    playerTag.OnGameLoaded();
                }

			    Events.Invoke<Player, GameObject>(EventEnum.PlayerSpawn, p, tag);
            }
        }
	}

	/// <summary>
	/// The flag is set first so this runs only once. Deathmatch and KingOfTheHill metas load their
	/// scenes. An undefined meta loads a tutorial scene by mode, and tutorials skip obtainables.
	/// </summary>
	private void	LoadMatchupImpl()
	{
		bool	tutorial = false;

		mMapLoadStarted = true;

        GameMeta type = Matchup.meta;
        switch (type)
        {
            case GameMeta.Deathmatch:
				SceneManager.LoadScene("Deathmatch", LoadSceneMode.Additive);
                break;
            case GameMeta.KingOfTheHill:
				SceneManager.LoadScene("KingOfTheHill", LoadSceneMode.Additive);
                break;
            case GameMeta.Undefined:
            {
                switch (Matchup.mode)
                {
					case GameMode.TutorialControls:
						SceneManager.LoadScene("TutorialControls", LoadSceneMode.Additive);
						tutorial = true;
						break;
					case GameMode.TutorialRehearsal:
						SceneManager.LoadScene("TutorialRehearsal", LoadSceneMode.Additive);
						tutorial = true;
						break;
                }
                break;
            }
        }

		foreach (var item in Matchup.players)
		{
			Player	p = LoadPlayerImpl(item.Key, item.Value);
			// The local player takes over the audio listener from the main camera and gets no tag.
			// Every other player gets a tag.
			if (item.Value.mAccountID == LocalAccount.Data.mAccountID)
			{
				DestroyImmediate(Camera.main.GetComponent<AudioListener>());
				p.gameObject.AddComponent<AudioListener>();
			}
			else
				CreatePlayerTag(p);
		}

		MapTable.Data	map = MapTable.Get(Matchup.map);
		mMapName = map.mName;

		if (!tutorial)
		{
			// Load all obtainables' classes only, but not a mesh.
			short	obtainableID = 0;
			// Obtainable ids are assigned in map list order starting at 0.
			foreach (var item in map.mObtainables)
			{
				GameObject		go = new GameObject("_Obtainable", new Type[] { typeof(Obtainable) });
				Obtainable		obtainable = go.GetComponent<Obtainable>();
				obtainable.Set(obtainableID, item);
				++obtainableID;
			}
		}

		mAsyncMapRequest = ABM.PrepareLevel("stages/" + Matchup.map, mMapName);
	}

	private Player	LoadPlayerImpl(short playerID, DataStructure.GamePlayer playerData)
	{
		GameObject		go = Instantiate(PlayerTemplate) as GameObject;
		go.name = "Player" + playerID;

		Player	player = go.GetComponent<Player>();
		player.Set(playerID, playerData);

		// Only the local account's player gets LocalPlayerMovement, added if it is not already
		// present.
		if (playerData.mAccountID == LocalAccount.Data.mAccountID)
			NGUITools.AddMissingComponent<LocalPlayerMovement>(go);

		return player;
	}

	private GameObject	CreatePlayerTag(Player player)
	{
		GameObject	tag = Instantiate(PlayerTagTemplate) as GameObject;
		tag.GetComponent<PlayerTag>().Set(player);

		// Passing false keeps the tag's local transform values under the panel.
		tag.transform.SetParent(tagPanel.transform, false);

		return tag;
	}

	/// <summary>
	/// Meant to run as a coroutine. After each yield it reads the produced object through
	/// Coroutines.GetOutput. When no model is produced, it does nothing and raises no event.
	/// </summary>
	public static IEnumerable	SwitchVehicleModelForPlayer(GameObject go, Player player, short kind, short exteriorKind)
	{
        yield return VehicleUtils.InstantiateByTankKind(kind, exteriorKind, false, true);
        var	newModel = Coroutines.GetOutput<GameObject>(go, 1);
		if (newModel != null)
		{
			if (player.model != null)
				DestroyImmediate(player.model);
			newModel.name = "Model";
			player.model = newModel;
			newModel.transform.SetParent(player.transform, false);

            yield return VehicleUtils.InstantiateDecalAOByTankKind(kind, exteriorKind, true, false);
            var	decal = Coroutines.GetOutput<GameObject>(go, 1);
			if (decal)
			{
				decal.SetActive(true);
				decal.name = "DecalAO";
				decal.transform.SetParent(newModel.transform, false);
				Vector3	position = decal.transform.localPosition;
				// The decal sits at height 0.03 under the model, keeping its x and z.
				position.y = 0.03f;
				decal.transform.localPosition = position;
			}

			// The whole player hierarchy takes the team layer, or the self layer for the local
			// account.
			int	layer = Layers.GetTeamLayer(player.generalInfo.mTeam);
			if (player.generalInfo.mAccountID == LocalAccount.Data.mAccountID)
				layer = Layers.selfLayer;
			GameUtility.RecursiveSetLayer(player.transform, layer);

			TankAnimation	ta = newModel.GetComponent<TankAnimation>();
			if (ta)
			{
				ta.enabled = true;
				ta.Setup();
			}

			// NOTE: Common colliders must be here.
			var	colliders = new List<Collider>();
			GameUtility.CollectComponents<Collider>(newModel.transform, colliders);
			foreach (var collider in colliders)
				collider.isTrigger = false;

			Events.Invoke<Player, short>(EventEnum.SwitchVehicleAppeared, player, kind);
		}
	}
}
