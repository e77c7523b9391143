/*
 * Steers the local player's turret and chooses targets. LateUpdate sets a target angle and
 * distance from either the locked enemy or the camera heading, then eases the turret toward them
 * at the tank's traverse speed. It then raycasts from the cannon to find the aimed point and any
 * player under it, and sends the aim to the Synchronizer. Update periodically marks enemies
 * visible or reachable by squared distance, and target selection and unlocking depend on that
 * flag. OnSnap must run first, because it caches the player, transforms and camera that every
 * per-frame method reads. Lock state is static, so other scripts read it and can change it through
 * Unlock, ToggleNearestTarget and FlickLocking.
 */
using UnityEngine;
using System.Collections.Generic;

public class AimingController : MonoBehaviour
{

    /// <summary>
    /// Seconds between visibility passes. OverrideVisionTickrate and FallbackVisionTickrate switch
    /// it at runtime.
    /// </summary>
    private const float defaultVisionTickrate = 0.3f;
    public static readonly Vector3 FirstPersonCenter = new Vector3(0.5f, 0.5f, 512.0f);
    public static readonly Vector3 ThirdPersonCenter = new Vector3(0.5f, 0.6f, 512.0f);

    /// <summary>
    /// A grenade range is clamped between 20 and the tank's modified range, and each respawn resets
    /// it to 35.
    /// </summary>
    const float grenadeRangeMin = 20.0f;
    const float grenadeRangeDefault = 35.0f;
    public const float LockOnMaxDistance = 200.0f;
    const float AutoAimMaxRange = 500.0f;
    /// <summary>
    /// These dot thresholds are cosines of the largest horizontal angle allowed off the camera
    /// heading. For example, 0.985 is about 9.9° and the default LockOnThreshold of 0.994 is about
    /// 6.3°.
    /// </summary>
    const float AutoAimThreshold = 0.996f;
    const float LockOnMaxRange = 300.0f;
    const float AutoPitchThreshold = 0.985f;
    const float AimCompleteThreshold = 0.01f;
    /// <summary>
    /// Serves as the angle limit in degrees for lockonComplete, and also as the easing speed of the
    /// aim range when nothing is locked.
    /// </summary>
    const float LockOnCompleteThreshold = 10.0f;
    const float grenadeScrollStrength = 1.5f;

    public float LockOnThreshold = 0.994f;
    public float VisibleCushion = 0.05f;

    public bool AutoAimEnabled = true;
    public float LoseFocusThreshold;
    public float RequestThreshold;

    public float LockableFavor = 0.5f;

    /// <summary>
    /// The world point the cannon is aimed at. LateUpdate copies it into the Synchronizer input
    /// each frame.
    /// </summary>
    public static Vector3 aimedCenter = Vector3.zero;
    public static Player onPlayer = null;
    public static VehiclePart onPart = VehiclePart.HullFront;

    public static Player lockon;
    public static Player lockonAlly;
    public static Player lockable;

    /// <summary>
    /// Set from the touch-control flag in Start. When true, a lock stays until TryUnlock drops it;
    /// when false, targets are chosen again every frame.
    /// </summary>
    public static bool autoLockOn = false;

    public float AutoAimCameraEaseSpring;

    public static bool aimComplete;
    public static bool lockonComplete;
    public float unlockAngle;
    public float unlockDelay;

    public float additionalAimingStrength;

    public float additionalAimingStrengthScoped;

    public static float externalTouchStrength = 1;

    public static float aimRange
    {
        get { return mAimRange; }
    }

    public static float aimAngle
    {
        get { return mAimAngle; }
    }

    public static float aimPitch
    {
        get { return mAimPitch; }
    }

    public static float grenadeRange
    {
        get { return mGrenadeRange; }
    }

    static float mGrenadeRange = grenadeRangeDefault;

    public float defaultRange = 50;

    bool mCameraFollow = true;

    /// <summary>
    /// A world-space shift added to the locked target's center. It builds up from external gesture
    /// drags and is cleared when the lock changes or no external gesture is active.
    /// </summary>
    Vector3 mAimOffset = Vector3.zero;

    TankTable.Data mTankData;
    bool mIsTankDestroyer;
    bool mIsGrenade;

    Player mLastLockOn;

    float mGrenadeRangeMax = 100;

    public static Player autoPitchTarget = null;

    // auto aim

    static float mAimAngle = 0;
    static float mAimPitch = 0;
    static float mAimRange = 0;

    /// <summary>
    /// The world yaw in degrees (0 = +z, 90 = +x) and the distance set by AimAt or AimAtDirection,
    /// which UpdateAngles chases.
    /// </summary>
    float mTargetAngle;
    float mTargetDistance;

    /// <summary>
    /// Null until OnSnap sets it. Update and LateUpdate return early while it is null.
    /// </summary>
    Player mControlledPlayerCache;
    Transform mControlledPlayerCachePose;
    Transform mCameraPose;

    float mVisionTimer;
    static float mVisionTickrate;
    static int mSelfLayerMask;

    float mLastFramePlayerYaw;

    void Start()
    {
        autoLockOn = Defines.TouchControl;
        externalTouchStrength = 1;
        Events.Subscribe<Player>(EventEnum.Death, OnDeath);
        Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);
        Events.Subscribe<Player>(EventEnum.Snap, OnSnap);
        mVisionTickrate = defaultVisionTickrate;
        // Layer 2 is Unity's Ignore Raycast layer. Raycasts here pass the complement of this mask,
        // so they skip that layer and the player's own tank.
        mSelfLayerMask = 1 << 2 | 1 << Layers.selfLayer;
    }

    void Update()
    {
        if (mControlledPlayerCache == null)
        {
            return;
        }

        UpdateVision();
    }

    void LateUpdate()
    {
        if (GameFlow.serverState != GameFlow.ServerState.Playing)
        {
            return;
        }

        if (mControlledPlayerCache == null)
        {
            return;
        }

        if (!mControlledPlayerCache.hasSubstance)
        {
            return;
        }

        // mLastLockOn holds the previous frame's lock, so a new target starts without the old drag
        // offset.
        if (mLastLockOn != lockon)
            mAimOffset = Vector3.zero; 

        if (Player.controlled.alive)
        {
            var screenSpaceReticle = ThirdPersonCenter;

            if (CameraController.firstPerson)
            {
                screenSpaceReticle = FirstPersonCenter;
            }

            // The aim uses last frame's lock, because lock selection happens further down in this
            // method.
            UpdateAim(screenSpaceReticle, true);

            bool isInGesture = CameraController.main.GetGesture() != null;
            bool isUsingExternalGesture = CameraController.main.HasExternalGesture();

            if (!isUsingExternalGesture)
                mAimOffset = Vector3.zero;

            // UpdateAngles must run before UpdateOnPlayer, because it sets the lockonComplete
            // value that UpdateOnPlayer reads this frame.
            UpdateAngles();

            UpdateOnPlayer(Player.controlled.tank);

            Player onLockon = null;

            if (isInGesture)
            {
                lockon = null;
                lockonAlly = null;
            }
            // When we do auto aim

            if (autoLockOn)
            {
                // A lock is acquired only when none exists, so it persists until a gesture or
                // TryUnlock clears it.
                if (lockon == null && !isUsingExternalGesture)
                {
                    onLockon = ClosestInArea(mCameraPose.forward, mControlledPlayerCache, null, LockOnThreshold);
                    if (onLockon != null)
                        lockon = onLockon;
                }
            }
            else
            {
                // autoPitchTarget is set after UpdateOnPlayer has already run, so it is read on
                // the next frame.
                autoPitchTarget = ClosestInArea(mCameraPose.forward, mControlledPlayerCache, null, AutoPitchThreshold);
                lockon = ClosestInArea(mCameraPose.forward, mControlledPlayerCache, null, LockOnThreshold);
                lockonAlly = ClosestInArea(mCameraPose.forward, mControlledPlayerCache, null, LockOnThreshold, true);

            }
            TryUnlock();

            if (!AnalogStick.input && mIsTankDestroyer)
            {
                UpdateTankDestroyer();
            }

            // The camera follows only a touch-mode lock, and not while the player is dragging.
            if (autoLockOn && lockon != null && mCameraFollow && !isInGesture)
            {
                CameraController.main.SetTarget(true, lockon.tank.centerPosition + mAimOffset);
            }
            else
            {
                CameraController.main.SetTarget(false, Vector3.zero);
            }

            Synchronizer.input.mAimedCenter = aimedCenter;
        }


        mLastLockOn = lockon;
    }

    /// <summary>
    /// Sets mTargetAngle and mTargetDistance. It aims at the locked enemy plus the drag offset when
    /// auto lock-on holds a target, and otherwise along the camera's forward at defaultRange.
    /// </summary>
    void UpdateAim(Vector3 screenSpaceReticle, bool offseting)
    {
        var controlledTankCenter = Player.controlled.tank.centerPosition;
        if (!offseting)
            mAimOffset = Vector3.zero;

        var controlledPlayer = Player.controlled;

        if (controlledPlayer)
        {
            if (autoLockOn && lockon != null)
            {
                var lockonCenter = lockon.tank.centerPosition;
                var extTouch = CameraController.main.GetExternalGesture();
                if (extTouch != null)
                {
                    if (offseting)
                    {
                        var dir = lockonCenter - controlledTankCenter;
                        // dir × up gives a horizontal axis across the line to the target.
                        // Horizontal drag moves the offset along that axis and vertical drag moves
                        // it along world up, scaled by the scoped or unscoped strength.
                        var right = Vector3.Cross(dir, Vector3.up).normalized;
                        float focusMultiplier = (CameraController.firstPerson ? additionalAimingStrengthScoped : additionalAimingStrength) * externalTouchStrength;
                        mAimOffset += ( -right * extTouch.delta.x + Vector3.up * extTouch.delta.y)
                            * focusMultiplier;
                    }
                }

                lockonCenter += mAimOffset;

                AimAt(lockonCenter);
            }
            else
            {
                AimAtDirection(mCameraPose.forward);
            }
        }
    }

    void UpdateAngles()
    {
        // Range eases at 100 units/s while locked and 10 units/s otherwise. For example, going
        // from 50 to 80 unlocked takes about 3 s.
        mAimRange = Mathf.MoveTowards(mAimRange, mTargetDistance, Time.deltaTime * (lockon != null ? 100f : LockOnCompleteThreshold));

        float yaw;
        {
            var e = mControlledPlayerCachePose.localEulerAngles;
            yaw = e.y;
        }

        var yawSpeed = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.TurretTraversalSpeed, mControlledPlayerCache.attributes.mTurretYawSpeed);

        // MathU.Angle.Fit is applied to both angles before deltaAngle is taken from them.
        MathU.Angle.Fit(ref mAimAngle, ref mTargetAngle);

        var deltaAngle = mTargetAngle - mAimAngle;
        var absDelta = Mathf.Abs(deltaAngle);
        // The hull's yaw change since last frame. While locked, it adds extra turret step when the
        // hull turned the same way the turret must go.
        var compansation = MathU.Angle.Round(mLastFramePlayerYaw - yaw);

        aimComplete = absDelta < AimCompleteThreshold;

        if (!aimComplete)
        {
            // The step is the traverse speed times the frame time, capped at the remaining gap and
            // given the gap's sign. For example, 30°/s × 0.02 s = 0.6° toward a 5° gap, while a
            // 0.4° gap closes exactly.
            var k = yawSpeed * RealTime.deltaTime;

            if (lockon)
            {
                if (deltaAngle < 0)
                {
                    k += Mathf.Max(0, compansation);
                }
                if (deltaAngle > 0 )
                {
                    k -= Mathf.Min(0, compansation);
                }
            }

            if (k > absDelta)
            {
                k = absDelta;
            }

            k *= deltaAngle / absDelta;

            mAimAngle += k;
        }
        else
        {
            mAimAngle = mTargetAngle;
        }

        Spreading.SetRotating(!aimComplete);

        // Requires third person, a lock, a gap under 10°, and a drag offset with squared length
        // under 0.03.
        lockonComplete = !CameraController.firstPerson && lockon != null && absDelta < LockOnCompleteThreshold && mAimOffset.sqrMagnitude < 0.03f;

        float worldSpaceYaw;
        float worldSpacePitch;

        var aimedPosWS = Vector3.zero;
        // A point on a horizontal circle around the hull. For example, angle 90 and range 50 put
        // it 50 units along +x.
        aimedPosWS = new Vector3(Mathf.Sin(mAimAngle * Mathf.Deg2Rad), 0, Mathf.Cos(mAimAngle * Mathf.Deg2Rad));
        aimedPosWS *= mAimRange;
        aimedPosWS += mControlledPlayerCachePose.position;

        CalculateYawPitchOnTank(mControlledPlayerCache.tank, mTankData, aimedPosWS, out worldSpaceYaw, out worldSpacePitch);
        mControlledPlayerCache.tank.SetYawPitch(worldSpaceYaw, worldSpacePitch);
        Synchronizer.Aim(worldSpaceYaw, worldSpacePitch);

        mLastFramePlayerYaw = yaw;
    }

    /// <summary>
    /// Runs a pass once more than mVisionTickrate seconds have built up. Resetting the timer to
    /// zero rather than subtracting means passes are at least that far apart.
    /// </summary>
    void UpdateVision()
    {
        mVisionTimer += RealTime.deltaTime;
        if (mVisionTimer > mVisionTickrate)
        {
            mVisionTimer = 0.0f;

            short selfTeam = mControlledPlayerCache.generalInfo.mTeam;
            Vector3 selfCenter = mControlledPlayerCache.tank.centerPosition;

            float enemyVisionAttribute = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.Range, mControlledPlayerCache.attributes.mRange);
            // Both ranges are squared so they can be compared to sqrMagnitude without a square
            // root.
            enemyVisionAttribute *= enemyVisionAttribute;

            float selfVisionAttribute = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.ViewRange, mControlledPlayerCache.attributes.mViewRange);
            selfVisionAttribute *= selfVisionAttribute;

            foreach (Player player in Player.map.Values)
            {
                // The local player and teammates are always marked visible, and their reachable
                // flag is left as it was.
                if (player.isLocalPlayer || player.generalInfo.mTeam == selfTeam)
                {
                    player.visibleByLocalPlayer = true;
                    continue;
                }

                var visibleByLocalPlayer = false;
                var reachableByLocalPlayer = false;

                Vector3 otherCenter = player.tank.centerPosition;

                float dist = (otherCenter - selfCenter).sqrMagnitude;

                reachableByLocalPlayer = dist < enemyVisionAttribute;
                visibleByLocalPlayer = dist < selfVisionAttribute;

                player.visibleByLocalPlayer = visibleByLocalPlayer;
                player.reachableByLocalPlayer = reachableByLocalPlayer;
            }
        }
    }

    void UpdateTankDestroyer()
    {
    }

    /// <summary>
    /// Drops the enemy lock when the target dies or leaves view range. The ally lock is dropped
    /// only on death.
    /// </summary>
    void TryUnlock()
    {
        if (lockon != null)
        {
            if (!lockon.alive)
            {
                Unlock();
            }
            else if (!lockon.visibleByLocalPlayer)
            {
                Unlock();
            }
        }

        if ( lockonAlly != null && !lockonAlly.alive )
        {
            lockonAlly = null;
        }
    }

    void OnDeath(Player player)
    {
        if (player == Player.controlled)
        {
            lockon = null;
            lockonAlly = null;
            onPlayer = null;
            CameraController.main.SetTarget(false, Vector3.zero);
        }
    }

    void OnRespawn(Player player)
    {
        // Local Player

        if (player.isLocalPlayer)
        {
            lockon = null;
            lockonAlly = null;
            // Presetting the timer makes the next Update run a visibility pass at once.
            mVisionTimer = mVisionTickrate;

            if (player.hasSubstance)
            {
                mTankData = TankTable.Get(player.lastVehicleKind);
                mIsTankDestroyer = mTankData.mClass == VehicleClass.TankDestroyer;
                mIsGrenade = player.weapons[0].mType == WeaponType.GrenadeLauncher;

                if (mIsGrenade)
                {
                    mGrenadeRange = grenadeRangeDefault;
                    // The grenade range ceiling is the tank table range after Range augments.
                    mGrenadeRangeMax = player.modifier.ModifyAttribute(AugmentType.Range, mTankData.mRange);
                }
            }
        }
    }

    void OnSnap(Player player)
    {
        if (player.isLocalPlayer)
        {
            mCameraPose = Camera.main.transform;

            mControlledPlayerCache = player;
            mControlledPlayerCachePose = player.transform;
            lockon = null;
            lockonAlly = null;

            mAimRange = defaultRange;

            Vector3 fwd = mControlledPlayerCachePose.forward;

            // The turret starts pointed along the hull's forward, with no gap to close.
            mTargetAngle = mAimAngle = Mathf.Atan2(fwd.x, fwd.z) * Mathf.Rad2Deg;
            mLastFramePlayerYaw = mControlledPlayerCachePose.localEulerAngles.y;
        }
    }

    /// <summary>
    /// Picks the living, visible player of the chosen side whose horizontal bearing from the
    /// controlled tank best matches cameraForward. Only the direction of cameraForward is used, not
    /// its position. Returns null if no player's dot beats threshold.
    /// </summary>
    static Player ClosestInArea(
        Vector3 cameraForward,
        Player controlledPlayer,
        Player exclude,
        float threshold,
        bool ally = false)
    {
        float maxDot = float.MinValue;
        Player onLockon = null;

        cameraForward.y = 0;
        cameraForward.Normalize();

        foreach (Player player in Player.map.Values)
        {
            if (player == exclude)
            {
                continue;
            }

            if (player.generalInfo.mAccountID == LocalAccount.Data.mAccountID)
            {
                continue;
            }

            if (!player.alive)
            {
                continue;
            }

            if (!ally)
            {
                if (player.generalInfo.mTeam == controlledPlayer.generalInfo.mTeam)
                {
                    continue;
                }
            }
            else
            {
                if (player.generalInfo.mTeam != controlledPlayer.generalInfo.mTeam)
                {
                    continue;
                }
            }

            if (!player.visibleByLocalPlayer)
            {
                continue;
            }

            Vector3 cameraToTarget = player.tank.centerPosition - controlledPlayer.tank.centerPosition;
            cameraToTarget.y = 0;
            cameraToTarget.Normalize();

            // For the two flattened unit vectors this is the cosine of the angle between them, so
            // the largest value is the smallest angle.
            float dot = cameraForward.x * cameraToTarget.x + cameraForward.z * cameraToTarget.z;

            if (dot > threshold && dot > maxDot)
            {
                maxDot = dot;
                onLockon = player;
            }
        }

        return onLockon;
    }

    /// <summary>
    /// For each visible living enemy, it casts a ray from the turret along the aim direction, but
    /// lifted or lowered to that enemy's height at its distance. It returns the enemy whose
    /// collider that ray hits first at the shortest distance.
    /// </summary>
    static Player SweepDirection(
        Vector3 aimedCenter,
        Player controlledPlayer,
        Player exclude)
    {
        float minDist = float.MaxValue;
        Player onPlayer = null;

        Vector3 localTurretPosition = controlledPlayer.tank.cannonPosition;
        Vector3 localPlayerAimingDirection = (aimedCenter - localTurretPosition).normalized;

        foreach (Player player in Player.map.Values)
        {
            if (player == exclude)
            {
                continue;
            }

            if (player.generalInfo.mAccountID == LocalAccount.Data.mAccountID)
            {
                continue;
            }

            if (!player.alive)
            {
                continue;
            }

            if (player.generalInfo.mTeam == controlledPlayer.generalInfo.mTeam)
            {
                continue;
            }

            if (!player.visibleByLocalPlayer)
            {
                continue;
            }

            Vector3 localToOtherPlayer = player.tank.centerPosition - localTurretPosition;

            // Scales the aim direction to the enemy's distance from the turret, giving a point
            // along the aim line.
            localToOtherPlayer = localToOtherPlayer.magnitude * localPlayerAimingDirection;
            localToOtherPlayer += localTurretPosition;

            localToOtherPlayer.y = player.tank.centerPosition.y;

            localToOtherPlayer -= localTurretPosition;

            localToOtherPlayer.Normalize();

            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(localTurretPosition, localToOtherPlayer, out hit, 512f, ~mSelfLayerMask))
            {
                Collider hitObject = hit.collider;

                Player playerOnCollider = OnColliderOfPlayer(hitObject);

                if (playerOnCollider == player && hit.distance < minDist)
                {
                    onPlayer = playerOnCollider;
                    minDist = hit.distance;
                }
            }
        }

        return onPlayer;
    }

    /// <summary>
    /// Resets the pitch and finds the aimed point. For grenades this is a ground point (y = 0) at
    /// the adjustable range along the flattened cannon direction. Otherwise it is the cannon
    /// raycast hit, which also sets onPlayer when it lands on another living player.
    /// </summary>
    void UpdateOnPlayer(Tank tank)
    {
        mAimPitch = 0;
        if (mIsGrenade)
        {
            // The scroll axis changes the range and the clamp keeps it in 20..mGrenadeRangeMax.
            mGrenadeRange += Input.GetAxis("Grenade Adjustment");
            mGrenadeRange = Mathf.Clamp(mGrenadeRange, grenadeRangeMin, mGrenadeRangeMax);
            {
                Vector3 dir = tank.cannonDirection;
                dir.y = 0;
                dir.Normalize();

                aimedCenter = dir * mGrenadeRange + tank.cannonPosition;

                aimedCenter.y = 0;
            }
        }
        else
        {
            onPlayer = null;

            Vector3 dir = tank.cannonDirection;

            if ( autoLockOn  )
            {
                // Once the lock is complete, the ray goes straight at the locked tank's center
                // instead of along the cannon.
                if ( lockonComplete )
                {
                    dir = lockon.tank.centerPosition - tank.cannonPosition;
                    dir.Normalize();
                }
            }

            if(autoPitchTarget != null )
            {
                Vector3 ltp = autoPitchTarget.tank.centerPosition - tank.cannonPosition;
                float horizontalAngle = Mathf.Atan2(dir.x, dir.z);
                // asin of the height difference over the distance gives the elevation to the pitch
                // target. The heading is taken from dir, so only the vertical part is replaced.
                float verticalAngle = (Mathf.Asin(ltp.y / ltp.magnitude) );

                mAimPitch = verticalAngle * Mathf.Rad2Deg;

                {
                    float cosVert = Mathf.Cos(verticalAngle);
                    dir = new Vector3(cosVert * Mathf.Sin(horizontalAngle), Mathf.Sin(verticalAngle), cosVert * Mathf.Cos(horizontalAngle));
                }
            }

            var ray = new Ray(tank.cannonPosition, dir);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 512f, ~mSelfLayerMask))
            {
                Collider hitObject = hit.collider;

                aimedCenter = hit.point;

                Player playerOnCollider = OnColliderOfPlayer(hitObject);

                if (playerOnCollider && playerOnCollider.alive && playerOnCollider != Player.controlled)
                {
                    onPlayer = playerOnCollider;
                }
            }
            else
            {
                // On a miss, the aimed point is placed at the target distance along the ray.
                aimedCenter = ray.origin + ray.direction * mTargetDistance;
            }
        }
    }

    void AimAtDirection(Vector3 direction)
    {
        mTargetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        mTargetDistance = defaultRange;
    }

    void AimAt(Vector3 positionWS)
    {
        Vector3 toTarget = positionWS - mControlledPlayerCache.tank.turretPosition;

        mTargetDistance = toTarget.magnitude;

        // Below 0.1 units the direction defaults to world forward, so the division can't blow up.
        if (mTargetDistance > 0.1f)
        {
            toTarget /= mTargetDistance;
        }
        else
        {
            toTarget = Vector3.forward;
        }

        mTargetAngle = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Returns the yaw in degrees relative to the tank's transform, aimed at the first obstacle on
    /// the way to aimedAtPosition within mTargetDistance. A positive mYawConstraint limits the yaw
    /// to ±that many degrees, while zero or less leaves it free.
    /// </summary>
    void CalculateYawPitchOnTank(Tank tank, TankTable.Data tankData, Vector3 aimedAtPosition, out float yaw, out float pitch)
    {
        yaw = 0;
        pitch = 0;

        Ray ray = new Ray(tank.turretPosition, aimedAtPosition - tank.turretPosition);

        Vector3 hitPoint = ray.origin + ray.direction * mTargetDistance;

        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit, mTargetDistance, ~mSelfLayerMask))
        {
            hitPoint = hit.point;
        }

        var turretPos = tank.turretPosition;

        Vector3 aimDir = hitPoint - turretPos;

        float dist = aimDir.magnitude;

        if (dist > 0.1f)
        {
            aimDir /= dist;
        }

        // The direction is converted into the tank's local space so yaw and its constraint are
        // measured against the hull.
        aimDir = tank.transform.InverseTransformVector(aimDir);

        yaw = Mathf.Atan2(aimDir.x, aimDir.z);

        if (tankData.mYawConstraint > 0)
        {
            yaw = Mathf.Clamp(yaw, -tankData.mYawConstraint * Mathf.Deg2Rad, tankData.mYawConstraint * Mathf.Deg2Rad);
        }

        {
            // Rebuilds x and z for the clamped yaw while keeping their horizontal length and the
            // sign of z.
            var xdotz = aimDir.x * aimDir.x + aimDir.z * aimDir.z;
            var tanR = Mathf.Tan(yaw);
            aimDir.z = Mathf.Sqrt(xdotz / (1 + tanR * tanR)) * Mathf.Sign(aimDir.z);
            aimDir.x = tanR * aimDir.z;
        }

        hitPoint = tank.transform.TransformVector(aimDir) * dist + turretPos;

        yaw *= Mathf.Rad2Deg;
        pitch *= Mathf.Rad2Deg;

        pitch = 0;
    }

    /// <summary>
    /// Walks up the parent chain from the collider and returns the first Player component found, or
    /// null if there is none.
    /// </summary>
    static Player OnColliderOfPlayer(Collider collider)
    {
        Player onPlayer = null;

        for (Transform t = collider.transform; t; t = t.parent)
        {
            onPlayer = t.GetComponent<Player>();
            if (onPlayer)
                break;
        }

        return onPlayer;
    }

    /// <summary>
    /// Clears only the enemy lock, not lockonAlly.
    /// </summary>
    public static void Unlock()
    {
        lockon = null;
    }

    public static void OverrideVisionTickrate(float rate)
    {
        mVisionTickrate = rate;
    }

    public static void FallbackVisionTickrate()
    {
        mVisionTickrate = defaultVisionTickrate;
    }

    /// <summary>
    /// Moves the lock to the enemy nearest the camera heading other than the current one. The -1
    /// threshold accepts any bearing except directly behind. With no other candidate, the lock
    /// becomes null.
    /// </summary>
    public static void ToggleNearestTarget()
    {
        var controlledPlayer = Player.controlled;
        if (controlledPlayer.spawned)
        {
            lockon = ClosestInArea(Camera.main.transform.forward, controlledPlayer, lockon, -1f);
        }
    }
    /// <summary>
    /// Cycles the lock sideways. The sign of distance picks the side, and its size is not used. The
    /// method measures bearings from the controlled tank relative to the current lock's bearing, or
    /// the camera's if there is no valid lock. For example, with the lock at 10° and enemies at 30°
    /// and -20°, a positive value picks 30° and a negative value picks -20°.
    /// </summary>
    public static void FlickLocking(float distance)
    {
        var otherDirDict = new Dictionary<Player, float>();

        var pcCenter = Player.controlled.tank.centerPosition;

        float lockonAngle = 0;
        bool findOld = false;
        foreach (Player player in Player.map.Values)
        {
            if (!player.alive) continue;
            if (player.generalInfo.mTeam == Player.controlled.generalInfo.mTeam) continue;
            if (!player.visibleByLocalPlayer) continue;

            var otherCenter = player.tank.centerPosition;
            var toOther = otherCenter - pcCenter;
            var angleRad = Mathf.Atan2(toOther.x, toOther.z);
            otherDirDict.Add(player, angleRad);
            if (player == AimingController.lockon)
            {
                lockonAngle = angleRad;
                findOld = true;
            }
        }

        if (!findOld)
        {
            var fwd = Camera.main.transform.forward;
            lockonAngle = Mathf.Atan2(fwd.x, fwd.z);
        }

        Player temp = null;
        {
            // find the minimum
            var minAngleOffset = float.MaxValue;
            foreach (var otherKeyValue in otherDirDict)
            {
                if (otherKeyValue.Key == AimingController.lockon)
                    continue;

                var d = Mathf.DeltaAngle(lockonAngle * Mathf.Rad2Deg, otherKeyValue.Value * Mathf.Rad2Deg) * Mathf.Deg2Rad;
                // Keeps the closest enemy on the requested side. A distance of 0 matches neither
                // this test nor the one below, so the lock stays.
                if (d * distance > 0 && Mathf.Abs(d) < minAngleOffset)
                {
                    minAngleOffset = Mathf.Abs(d);
                    temp = otherKeyValue.Key;
                }
            }
            // With no enemy on that side, the lock wraps to the farthest enemy on the other side.
            // If there are no other enemies, lockon is unchanged.
            if (temp == null)
            {
                var maxAngleOffset = float.MinValue;
                // use the wrong direction
                foreach (var otherKeyValue in otherDirDict)
                {
                    if (otherKeyValue.Key == AimingController.lockon)
                        continue;

                    var d = Mathf.DeltaAngle(lockonAngle * Mathf.Rad2Deg, otherKeyValue.Value * Mathf.Rad2Deg) * Mathf.Deg2Rad;
                    if (d * distance < 0 && Mathf.Abs(d) > maxAngleOffset)
                    {
                        maxAngleOffset = Mathf.Abs(d);
                        temp = otherKeyValue.Key;
                    }
                }
            }
            if (temp != null)
            {
                AimingController.lockon = temp;
            }
        }
    }
}
