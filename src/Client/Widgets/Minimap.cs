/*
 * Draws the battle minimap: Start loads the map's texture, scale and center and, in King of the
 * Hill, places one flag per capture point. Once a controlled player exists, LateUpdate creates a
 * marker for each player on first sight, then moves and hides the markers each frame. It also
 * colours the flags by who holds them, builds pickup markers once and shows them by view range.
 * Every marker uses the same mapping: the world x and z offset from the map center, times
 * pixelSize / range.
 */
using System.Collections.Generic;
using UnityEngine;

public class Minimap : MonoBehaviour
{
	const float SpotDuration = 5.0f;

	public float range;
	public float pixelSize;

	public GameObject pawnTemplate;
	public GameObject obtainableTemplate;

	public UITexture image;
	public Transform captureFlag;

	private Player mControlledPlayer;
	private Transform mControlledPlayerPose;
	private Transform mCapturePointPose;

	private Dictionary<short, Pawn> mPawns = new Dictionary<short, Pawn>();
	private List<ObtainableSpot> mObtainables = new List<ObtainableSpot>();
	private List<UISprite> mCaptures = new List<UISprite>();

	private Vector3 mMapCenter = Vector3.zero;

	private static readonly Color captureColorG = new Color32(140, 227, 074, 255);
	private static readonly Color captureColorR = new Color32(250, 60, 061, 255);

	private static GameObject mInstance = null;
	public static GameObject instance { get { return mInstance; } }

	class Pawn
	{
		public Transform mPlayerPose;
		public Transform mPawnPose;
		public UISprite mPawnWidget;
	}

	class ObtainableSpot
	{
		public Obtainable mSource;
		public UISprite mWidget;
		public bool mAvailable;
		public Vector3 mPosition;
	}

	void Awake()
	{
		mInstance = gameObject;
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	void Start()
	{
		MapTable.Data mapData = MapTable.Get(Matchup.map);
		if(mapData != null)
		{
			ABM.Bind("ui/battle/minimaps", mapData.mName, image);
			// range is half the minimap scale, so a point range units from the center lands
			// pixelSize pixels out; e.g. with range 200 and pixelSize 100, a world x offset of 100
			// gives 50.
			range = mapData.mMinimapScale * 0.5f;
			mMapCenter = mapData.mMapCenter;
			if(Matchup.meta == GameMeta.KingOfTheHill)
			{
				captureFlag.gameObject.SetActive(true);
				for(int i = 0; i < mapData.mCapturePoint.Count; i++)
				{
					GameObject go = captureFlag.gameObject;
					// The scene's flag serves the first point; later points get clones under the
					// same parent.
					if(i > 0)
					{
						go = UnityEngine.Object.Instantiate(captureFlag.gameObject) as GameObject;
						go.transform.SetParent(captureFlag.transform.parent, false);
					}
					Vector3 worldPos = mapData.mCapturePoint[i] - mMapCenter;
					Vector3 miniPos = new Vector3(pixelSize * worldPos.x / range, pixelSize * worldPos.z / range, 0);
					go.transform.localPosition = miniPos;
					mCaptures.Add(go.GetComponent<UISprite>());
				}
			}
			else
			{
				captureFlag.gameObject.SetActive(false);
			}
		}
	}

	void LateUpdate()
	{
		if(mControlledPlayer == null)
		{
			mControlledPlayer = Player.controlled;
			if(mControlledPlayer != null)
			{
				mControlledPlayerPose = mControlledPlayer.transform;
			}
		}

		if(mControlledPlayer != null)
		{
			foreach(Player player in Player.map.Values)
			{
				Pawn pawn;
				if(!mPawns.TryGetValue(player.playerID, out pawn))
				{
					GameObject go = Instantiate(pawnTemplate) as GameObject;
					pawn = new Pawn();
					pawn.mPlayerPose = player.transform;
					pawn.mPawnPose = go.transform;
					pawn.mPawnWidget = go.GetComponent<UISprite>();
					pawn.mPawnPose.SetParent(transform, false);

					// Marker sprite is chosen once, when the marker is created, and is not
					// recomputed afterwards.
					if(player == mControlledPlayer)
					{
						pawn.mPawnWidget.spriteName = "minimap_self";
					}
					else if(player.generalInfo.mTeam == mControlledPlayer.generalInfo.mTeam)
					{
						pawn.mPawnWidget.spriteName = "minimap_ally";
					}
					else
					{
						pawn.mPawnWidget.spriteName = "minimap_foe";
					}
					pawn.mPawnWidget.MakePixelPerfect();

					mPawns.Add(player.playerID, pawn);
				}

				// Dead players are hidden, and opponents are also hidden unless the local player
				// can see them; teammates stay shown while alive.
				bool visible = true;
				if(!player.alive)
				{
					visible = false;
				}
				if(player.generalInfo.mTeam != mControlledPlayer.generalInfo.mTeam)
				{
					if(!player.visibleByLocalPlayer)
					{
						visible = false;
					}
				}
				pawn.mPawnWidget.enabled = visible;

				Vector3 position = pawn.mPlayerPose.position - mMapCenter;
				Vector3 mapPosition = new Vector3(pixelSize * position.x / range, pixelSize * position.z / range, 0);
				pawn.mPawnPose.localPosition = mapPosition;
				if(player == mControlledPlayer)
				{
					// Only the own marker rotates; the yaw is negated to turn world rotation about
					// the up axis into rotation about the screen's forward axis.
					float rot = -mControlledPlayerPose.localEulerAngles.y;
					pawn.mPawnPose.localRotation = Quaternion.AngleAxis(rot, Vector3.forward);
				}
			}

			KingOfTheHill kingOfTheHill = GameMetaBase.current as KingOfTheHill;
			if(kingOfTheHill != null)
			{
				// Captured-by values are compared with the team number minus one, and -1 shows
				// neutral white; e.g. team 2 holds a point when GetCapturedBy returns 1.
				int team = Player.controlled.generalInfo.mTeam - 1;
				for(int i = 0; i < mCaptures.Count; i++)
				{
					int capturedBy = kingOfTheHill.GetCapturedBy(i);
					if(capturedBy == -1)
					{
						mCaptures[i].color = Color.white;
					}
					else if(capturedBy == team)
					{
						mCaptures[i].color = captureColorG;
					}
					else
					{
						mCaptures[i].color = captureColorR;
					}
				}
			}

			// Pickup markers are built once, on the first frame with a controlled player; if
			// Obtainable.all is still empty then, this retries every frame.
			if(mObtainables.Count == 0)
			{
				foreach(Obtainable source in Obtainable.all)
				{
					ObtainableSpot spot = new ObtainableSpot();
					GameObject go = Instantiate(obtainableTemplate) as GameObject;
					go.transform.SetParent(transform, false);
					spot.mSource = source;
					spot.mWidget = go.GetComponent<UISprite>();
					spot.mAvailable = false;
					spot.mPosition = source.transform.position;
					mObtainables.Add(spot);
					Vector3 position = spot.mPosition - mMapCenter;
					Vector3 mapPosition = new Vector3(pixelSize * position.x / range, pixelSize * position.z / range, 0);
					go.transform.localPosition = mapPosition;
				}
			}

			float viewRange = mControlledPlayer.attributes.mViewRange;
			// Squaring the range lets the check compare squared distances without a square root.
			viewRange *= viewRange;
			foreach(var spot in mObtainables)
			{
				bool visible = (mControlledPlayerPose.position - spot.mPosition).sqrMagnitude < viewRange;
				if(visible)
				{
					if(!spot.mWidget.enabled)
					{
						spot.mWidget.enabled = true;
					}
				}
				else
				{
					if(spot.mWidget.enabled)
					{
						spot.mWidget.enabled = false;
					}
				}

				if(spot.mSource.up)
				{
					// Sprite changes only on an up/down transition; since mAvailable starts false,
					// a spot that starts down keeps the template's sprite until it first comes up.
					if(!spot.mAvailable)
					{
						spot.mWidget.spriteName = "obtainable_up";
					}
					spot.mAvailable = true;
				}
				else
				{
					if(spot.mAvailable)
					{
						spot.mWidget.spriteName = "obtainable_down";
					}
					spot.mAvailable = false;
				}
			}
		}
	}
}
