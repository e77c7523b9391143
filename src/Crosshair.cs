/*
 * Draws the local player's aim marker and an aim line in the world. Each LateUpdate it casts a ray
 * along the aim from the cannon, projects the hit point (or the full-range point) to screen space
 * and moves the marker there. It also drives the aim line or grenade arc, which is rebuilt on each
 * vehicle switch and dropped on death. Each Update sizes a ring of 72 pooled unit widgets to the
 * current spread, colours a reload-progress slice of them, and shows a throttled distance to the
 * locked-on target. Non-lite instances need InitializeUnits, run from Start, before the per-frame
 * methods touch mUnits.
 */
using System;
using UnityEngine;
//using Events = Networked.Events;


public class Crosshair : MonoBehaviour 
{
	/// <summary>
	/// AoE radius used to highlight players near the grenade arc's end point; set to 10 whenever a
	/// grenade line is built.
	/// </summary>
	public static float	grenadeAoERadius;

	/// <summary>
	/// One pooled widget of the spread ring; mDirection is the unit's rotated up vector, scaled by
	/// the spread radius to place it.
	/// </summary>
	private class Unit
	{
		public GameObject	mGO;
		public UIWidget		mWidget;
		public Transform	mPose;
		public Vector3		mDirection;
	}

	private static readonly Color	LineColorWithAmmo = new Color32(0x17, 0xec, 0x17, 0x40);
	private static readonly Color	LineColorWithoutAmmo = new Color32(0xec, 0x17, 0x17, 0x20);

	const int		maxNumUnits = 72;

	/// <summary>
	/// Static handle to the live crosshair's GameObject, set in Awake and cleared in OnDestroy.
	/// </summary>
	static GameObject	mInstance = null;

	public Transform	continueousRoot;
	public UIRingTexture	reloadRing;
	public UIRingTexture	backgroundRing;
	public UILabel		distanceLabel;
	public Transform	distanceWarning;
	public Transform	unitRoot;
	public GameObject	unitTemplate;
	public Color		unitCol0;
	public Color		unitCol1;
	public Color		unitCol2;
	public GameObject	maingun;
	public bool		showReload;
	public bool		lite;

	public static GameObject	instance	{ get { return mInstance; } }

	Transform	mPose;
	Unit[]		mUnits = new Unit[maxNumUnits];
	int		mNumUnits = 0;
	/// <summary>
	/// Count of leading units currently painted with a reach colour, so RefreshUnitReload repaints
	/// only the range that changed.
	/// </summary>
	int		mNumGreenUnits = 0;
	Camera		mMainCamera;
	/// <summary>
	/// Reachability last used to colour the units; a flip triggers a repaint of the coloured slice.
	/// </summary>
	bool		mReachable = false;
	float		mDistanceUpdateTimer = 0;
	LineConnecter	mLine;
	int		mSelfLayerMask;
	bool		mIsGrenade = false;
	/// <summary>
	/// Squared weapon range after augments, compared against sqrMagnitude to avoid a square root;
	/// e.g. augmented range 50 stores 2500.
	/// </summary>
	float		mWeaponRangeSq;

	void Awake()
	{
		mInstance = gameObject;

		mPose = transform;

		mMainCamera = Camera.main;
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	void Start()
	{
		if (!lite)
		{
			maingun.SetActive(true);

			distanceLabel.text = String.Empty;

			InitializeUnits();
		}

		Events.Subscribe<Player>(EventEnum.Death, OnDeath);
		Events.Subscribe<Player, short>(EventEnum.SwitchVehicleAppeared, OnSwitchVehicleAppeared);
		if (Player.controlled != null && Player.controlled.model != null)
		{
			// Applies the current vehicle directly, covering a vehicle that appeared before this
			// subscription.
			OnSwitchVehicleAppeared(Player.controlled, Player.controlled.currentVehicleKind);
		}

		if (!Defines.TouchControl)
		{
			// Without touch control the marker widget is fully transparent; the aim line is still
			// drawn.
			GetComponent<UIRect>().alpha = 0.0f;
		}

		// The raycast uses the complement of this mask, so hits on the bit-4 layer and on the self
		// layer are ignored.
		mSelfLayerMask = 4 | (1 << Layers.selfLayer);
	}

	void Update()
	{
		if (!lite)
		{
			UpdateSpread();
			UpdateReload();
			UpdateDistance();

			// A lock-on swaps the continuous ring for the segmented unit ring; the activeSelf
			// checks avoid redundant SetActive calls every frame.
			if (AimingController.lockon)
			{
				if (continueousRoot.gameObject.activeSelf)	continueousRoot.gameObject.SetActive(false);
				if (!unitRoot.gameObject.activeSelf)		unitRoot.gameObject.SetActive(true);
			}
			else
			{
				if (!continueousRoot.gameObject.activeSelf)	continueousRoot.gameObject.SetActive(true);
				if (unitRoot.gameObject.activeSelf)		unitRoot.gameObject.SetActive(false);
			}
		}
	}

	void LateUpdate()
	{
		// Runs after every Update of the frame, so the marker uses the aim and camera state those
		// calls left.
		UpdatePosition();
	}

	void OnDeath(Player player)
	{
		if (player.isLocalPlayer)
		{
			if (mLine)
			{
				mLine.Remove();
			}
			mLine = null;
		}
	}

	void OnSwitchVehicleAppeared(Player player, short kind)
	{
		if (player.isLocalPlayer)
		{
			// The old line is removed before a new one is built, so at most one exists.
			if (mLine)
			{
				mLine.Remove();
			}

			// Touch control gets no aim line at all.
			if (!Defines.TouchControl)
			{
				mIsGrenade = player.weapons[0].mType == WeaponType.GrenadeLauncher;

				if (mIsGrenade)
				{
					mLine = LineConnecter.CreateParabola(player.model.transform,
											player.tank.cannon,
											0.35f,
											new[]{ABM.Load<Material>("effects", "Mat_Aim_Line_Grenade")});
					mLine.AccountForCollision();
					mLine.ShowEndPoint(	ABM.Load<GameObject>("effects", "Aim_Highlight_Grenade"),
								ABM.Load<Material>("effects", "Mat_Aim_Highlight_Grenade"));
					grenadeAoERadius = 10f;
				}
				else
				{
					mLine = LineConnecter.Create(	player.model.transform,
									player.tank.cannon,
									0.1f,
									new[]{ABM.Load<Material>("effects", "Mat_Aim_Line")});
					mLine.ShowEndPoint(	ABM.Load<GameObject>("effects", "Aim_Highlight"),
								ABM.Load<Material>("effects", "Mat_Aim_Highlight"));
					mWeaponRangeSq = player.modifier.ModifyAttribute(AugmentType.Range,
											player.attributes.mRange);
					mWeaponRangeSq *= mWeaponRangeSq;
				}
			}
		}
	}

	void UpdatePosition()
	{
		Vector3	worldPos = Vector3.zero;
		Player	player = Player.controlled;

		if (player)
		{
			Tank	tank = player.tank;
			// Yaw from aimAngle goes into x and z, pitch sine into y; worldPos defaults to the
			// point at the attribute range along this direction.
			Vector3	aimDir = new Vector3(Mathf.Sin(AimingController.aimAngle * Mathf.Deg2Rad),
						     Mathf.Sin(AimingController.aimPitch * Mathf.Deg2Rad),
						     Mathf.Cos(AimingController.aimAngle * Mathf.Deg2Rad));

			worldPos = player.tank.cannonPosition + aimDir * player.attributes.mRange;

			RaycastHit	hit;
			if (Physics.Raycast(new Ray( player.tank.cannonPosition, 
						     aimDir ), 
						     out hit,
						     AimingController.aimRange,
						     ~mSelfLayerMask))
			{
				// A hit within aimRange pulls the point back to the hit distance.
				worldPos = hit.distance * aimDir + player.tank.cannonPosition;
			}

			Vector3	objectToTarget = worldPos - tank.cannonPosition;
			// A point behind the camera is not projected; the marker is parked at invisibleSS
			// instead.
			if (Vector3.Dot(objectToTarget, mMainCamera.transform.forward) > 0)
			{
				Vector3	viewPos = Vector3.zero;
				viewPos = mMainCamera.WorldToViewportPoint(worldPos);
				// Converts viewport 0..1 to FixedScreen units centred on the screen: viewport
				// (0.5, 0.5) maps to (0, 0), and x = 1 maps to width / 2.
				Vector3	screenPos = new Vector3(FixedScreen.width * viewPos.x - FixedScreen.width * 0.5f,
								FixedScreen.height * viewPos.y - FixedScreen.height * 0.5f,
							 	0f);

				mPose.localPosition = screenPos;
			}
			else
			{
				mPose.localPosition = GameUtility.invisibleSS;
			}

			if (mLine)
			{
				// The line tint shows whether the first weapon's magazine is empty.
				if (player.magazine[0] == 0)
				{
					mLine.SetTint(LineColorWithoutAmmo);
				}
				else
				{
					mLine.SetTint(LineColorWithAmmo);
				}

				if (mIsGrenade)
				{
					// The grenade target lies grenadeRange along the aim, flattened to ground
					// height 0.
					worldPos = aimDir * AimingController.grenadeRange + player.tank.cannonPosition;
					worldPos.y = 0;
					Vector3	src = player.tank.cannonPosition;
					Vector3	dest = worldPos;

					Vector3	dir = dest - src;
					float	destYaw = Mathf.Atan2(dir.x, dir.z);

					double	destPitch;
					float	shellSpeed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed,
									player.weapons[0].mDispatchSpeed);
					MathU.CalcGrenadeAngle(	src.x, src.y, src.z,
								dest.x, dest.y, dest.z,
								-100f, shellSpeed,
								out destPitch);
					Vector3	direction = new Vector3(Mathf.Sin(destYaw) * Mathf.Cos((float)destPitch),
									Mathf.Sin((float)destPitch),
									Mathf.Cos(destYaw) * Mathf.Cos((float)destPitch));
					float	ss = shellSpeed * direction.y;
					// Flight time down to y = 0 under gravity 100 is (vy + sqrt(vy² + 200·y0)) /
					// 100; e.g. vy = 0 and y0 = 2 give sqrt(400) / 100 = 0.2 s.
					float	parabolaDur = (ss + Mathf.Sqrt(ss * ss - 2 * -100f * src.y)) / 100;
					mLine.SetEndPoint(direction, shellSpeed, -100f, 0, parabolaDur);

					Vector3	aoeCenter = mLine.parabolaEndPoint;
					// Every living player within grenadeAoERadius of the arc's end gets its
					// outline marked effective; a radius of 10 is compared against a squared
					// distance of 100.
					foreach (Player p in Player.map.Values)
					{
						if (!p.alive)
						{
							continue;
						}
						Vector3	toAoE = p.cachedTransform.position - aoeCenter;
						if (toAoE.sqrMagnitude < grenadeAoERadius * grenadeAoERadius)
						{
							if (p.outline != null)
							{
								p.outline.mEffective = true;
							}
						}
					}
				}
				else
				{
					mLine.SetEndPoint( worldPos, false );

					if (AimingController.onPlayer != null)
					{
						// The hovered player is marked only when its tank centre lies inside the
						// weapon range of the controlled player.
						if ((AimingController.onPlayer.tank.centerPosition - Player.controlled.cachedTransform.position).sqrMagnitude
							< mWeaponRangeSq)
						{
							if (AimingController.onPlayer.outline != null)
							{
								AimingController.onPlayer.outline.mEffective = true;
							}
						}
					}
				}
			}
		}
	}

	void UpdateSpread()
	{
		// The spread angle becomes a diameter in UI units: tan(spread) · 2 · 2200, times 10·zoom³
		// + 1 in first person. E.g. 1° in third person gives about 76.8, so the rings are 74 and
		// 76 wide and the units sit at radius 38.4.
		float	spread = Mathf.Tan(Spreading.spread * Mathf.Deg2Rad) * 2;
		float	zoomLevel = CameraController.main.zoomLevel;
		zoomLevel = zoomLevel * zoomLevel * zoomLevel;
		float	fuzzyZoom = 1f;
		if (CameraController.firstPerson)
		{
			fuzzyZoom *= (10f * zoomLevel + 1f);
		}
		spread *= (2200f) * fuzzyZoom;

		RefreshUnitSpread(spread * 0.5f);
		backgroundRing.width = (int)spread - 2;
		reloadRing.width = (int)spread;
	}

	void UpdateReload()
	{
		// A partial reload is shown only during a long reload with an empty magazine and
		// showReload set; otherwise every unit shows full.
		if (Player.controlled.longReload[0] &&
		    Player.controlled.magazine[0] == 0 &&
		    showReload)
		{
			RefreshUnitReload(Player.controlled.reloadRatio[0]);
			reloadRing.fillAmount = Player.controlled.reloadRatio[0];
		}
		else
		{
			RefreshUnitReload(1f);
			reloadRing.fillAmount = 1f;
		}
	}

	void UpdateDistance()
	{
		mDistanceUpdateTimer += Time.deltaTime;
		if (mDistanceUpdateTimer > 0.15f)
		{
			mDistanceUpdateTimer -= 0.15f;

			if (AimingController.lockon && Player.controlled && !mIsGrenade)
			{
				float	distance = (AimingController.lockon.tank.centerPosition - Player.controlled.tank.centerPosition).magnitude;
				distanceLabel.text = GameUtility.Bold(((int)distance).ToString() + Localization2.Get("unit_meter"));
				distanceLabel.color = AimingController.lockon.reachableByLocalPlayer ? unitCol1 : unitCol2;
				distanceWarning.gameObject.SetActive(!AimingController.lockon.reachableByLocalPlayer);
			}
			else
			{
				distanceLabel.text = String.Empty;
				distanceWarning.gameObject.SetActive(false);
			}
		}
	}

	void RefreshUnitSpread(float radius)
	{
		for (int i = 0; i < mNumUnits; ++i)
		{
			mUnits[i].mPose.localPosition = mUnits[i].mDirection * radius;
		}
	}

	void RefreshUnitReload(float progress)
	{
		// Number of leading units to colour; e.g. 24 units at progress 0.3 give ceil(7.2) = 8.
		int	sliceToReload = Mathf.Clamp(Mathf.CeilToInt(progress * mNumUnits), 0, mNumUnits);

		// Growing paints the newly covered units with the current reach colour.
		if (sliceToReload > mNumGreenUnits)
		{
			Color	color = mReachable ? unitCol1 : unitCol2;
			for (int i = mNumGreenUnits; i < sliceToReload; ++i)
			{
				mUnits[i].mWidget.color = color;
			}
		}
		// Shrinking resets the uncovered tail to unitCol0.
		if (sliceToReload < mNumGreenUnits)
		{
			for (int i = sliceToReload; i < mNumGreenUnits; ++i)
			{
				mUnits[i].mWidget.color = unitCol0;
			}
		}

		// Reachable only with a lock-on the local player can reach; a change repaints the whole
		// coloured slice.
		bool	reachable = AimingController.lockon && AimingController.lockon.reachableByLocalPlayer;
		if (mReachable != reachable)
		{
			Color	color = reachable ? unitCol1 : unitCol2;
			for (int i = 0; i < sliceToReload; ++i)
			{
				mUnits[i].mWidget.color = color;
			}
			mReachable = reachable;
		}

		mNumGreenUnits = sliceToReload;
	}

	void SetUnits(int num)
	{
		// Rebuilds the layout only when the count changes; num must not exceed maxNumUnits.
		if (num != mNumUnits)
		{
			mNumUnits = num;
			float	interval = 360f / num;
			float	angle = 360f;

			int	i;
			for (i = 0; i < num; ++i)
			{
				mUnits[i].mGO.SetActive(true);
				// Units start at 360° and step backward by 360/num around the view axis, e.g. 15°
				// for 24 units; each resulting up vector is cached as that unit's spread
				// direction.
				mUnits[i].mPose.localRotation = Quaternion.AngleAxis( angle, Vector3.forward );
				mUnits[i].mDirection = mUnits[i].mPose.up;
				angle -= interval;
			}

			// Pool entries past num are hidden.
			for (; i < maxNumUnits; ++i)
			{
				mUnits[i].mGO.SetActive(false);
			}
		}
	}

	void	InitializeUnits()
	{
		for (int i = 0; i < maxNumUnits; ++i)
		{
			mUnits[i] = new Unit();
			// All 72 are created once; SetParent with false keeps the template's local transform
			// under unitRoot.
			mUnits[i].mGO = Instantiate(unitTemplate) as GameObject;
			mUnits[i].mWidget = mUnits[i].mGO.GetComponent<UIWidget>();
			mUnits[i].mWidget.color = unitCol0;
			mUnits[i].mPose = mUnits[i].mGO.transform;
			mUnits[i].mPose.SetParent(unitRoot, false);
		}

		// 24 units are shown by default.
		SetUnits(24);
	}
}
