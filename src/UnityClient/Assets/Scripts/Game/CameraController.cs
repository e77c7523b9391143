/*
 * Drives a third-person orbit camera around a static focus transform, with a first-person scope
 * mode. Input from mouse axes, touch gestures or a bound external touch moves target yaw and
 * pitch, and the current angles spring toward them. LateUpdate builds the rotation, places the
 * camera behind the focus or at the tank's cannon, and pulls it in front of blocking colliders.
 * The static zoomed flag is watched in Update, which calls ZoomIn or ZoomOut once per change.
 * Those queue coroutines that swap camera distance and field of view over several frames and clear
 * transitioning when the field of view reaches its target.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Standard camera controller class.
/// </summary>
public class CameraController : MonoBehaviour {
    /// <summary>
    /// Gap kept between the camera and a collider hit by the occlusion ray: a hit at 3.0 places the
    /// camera 2.9 along the ray, and a hit closer than 0.1 puts it at distance 0.
    /// </summary>
    private const float Threshold = 0.1f;
    private const float LockingOnSpeed = 50.0f;
    private const float DefaultZoomedFov = 5.0f;
    /// <summary>
    /// Ray length for occlusion checks and viewport ray tests; a ray that hits nothing returns the
    /// point 512 units along it.
    /// </summary>
    public const float MaxDistance = 512.0f;

    public float LockOnCompleteAngle = 3.0f;
    public float LockOnMaxSnapAngle = 30.0f;
    public float LockOnCompleteDuration = 0.5f;

    public float CameraDistance;
    public float CameraElevation;
    public float YawCoeff;
    public float PitchCoeff;

    public float DefaultPitch = -7.0f;
    public Vector2 FreePitchRange = new Vector2(-20.0f, 17.0f);

    public float LockOnSpring = 10.0f;
    public float ManualSpring;
    public float RecenterSpringMin;
    public float RecenterSpringMax;

    public bool RequireDrag = false;

    /// <summary>
    /// The first instance to run Awake claims this, and OnDestroy clears it only for that instance.
    /// </summary>
    public static CameraController main;

    public float ZoomedFactor;
    public float MaxZoomSpeed;
    public float Fov1;
    public float Fov2;

    public float ExternalTouchStrength = 0.5f;

    public Transform gestureBlockCenterPose;
    public float gestureBlockRadius;
    public float flickMaxDuration;
    public float flickMinDistance;

    Gesture mGesture;
    float mGestureScale = 1.0f;
    float mGestureEaseSpring = 5.0f;
    float mZoomedFov = DefaultZoomedFov;
    float mNormalFov = 32.0f;

    float mDefaultYaw = 0.0f;
    float mYaw = 0.0f;
    float mPitch = 0.0f;
    float mTargetYaw = 0.0f;
    float mTargetPitch = 0.0f;

    UICamera.MouseOrTouch mExternalTouch;

    List<Camera> mAttachedCameras = new List<Camera>();

    /// <summary>
    /// Static transform the camera orbits; while it is null, UpdateStandard returns at once and the
    /// camera does not move.
    /// </summary>
    public static Transform focus;

    public List<Camera> attachedCameras { get { return mAttachedCameras; } }
    public float yaw { get { return mYaw; } }

    /// <summary>
    /// Value of CameraDistance captured in Awake, which Reset restores. mCameraDistance is the
    /// distance used while transitioning, changed by the zoom coroutines.
    /// </summary>
    float mDefaultCameraDistance;
    float mCameraDistance;
    /// <summary>
    /// Degrees per second added to target yaw in first person, kept until YawFirstPerson sets
    /// another value.
    /// </summary>
    float mAutoYawFirstPerson = 0.0f;
    Vector3 mLockOnTarget;
    bool mCameraLocked = false;

    public static bool zoomed = false;
    public static bool transitioning = false;
    public static bool firstPerson = false;
    public static bool interpolatePosition;

    /// <summary>
    /// Maps the first camera's field of view to 0 at the normal FOV and 1 at DefaultZoomedFov, not
    /// at the current scope FOV: with normal 32, a FOV of 18.5 gives (18.5-32)/(5-32) = 0.5. Needs
    /// at least one attached camera.
    /// </summary>
    public float zoomLevel {
        get {
            return (mAttachedCameras[0].fieldOfView - mNormalFov) / (DefaultZoomedFov - mNormalFov);
        }
    }
    /// <summary>
    /// Last value of the static zoomed flag seen by Update, so a change triggers ZoomIn or ZoomOut
    /// only once.
    /// </summary>
    bool mZoomedIn = false;

    // just for tweak
    public float zoomedFovParam1;
    public float zoomedFovParam2;
    public float test;

    private DataStructure.PlayerAttributes mAttributes;
    /// <summary>
    /// Reads Player.localAttributes on first use and keeps that reference, so later changes to that
    /// static are not picked up.
    /// </summary>
    private DataStructure.PlayerAttributes attributes {
        get {
            if (mAttributes == null) {
                mAttributes = Player.localAttributes;
            }
            return mAttributes;
        }
    }

    /// <summary>
    /// Stores the scope FOV and applies it to the first camera at once only while zoomed; other
    /// attached cameras keep their value.
    /// </summary>
    public float zoomedFov {
        set {
            mZoomedFov = value;
            if (zoomed) {
                mAttachedCameras[0].fieldOfView = mZoomedFov;
            }
        }
    }

    /// <summary>
    /// Resets the shared static state so a new scene starts in third person with no focus. Yaw
    /// starts from the transform's Y angle and pitch from DefaultPitch, with targets equal so
    /// nothing eases at start.
    /// </summary>
    void Awake() {
        if (main == null) {
            main = this;
        }
        zoomed = firstPerson = transitioning = false;
        focus = null;
        mDefaultCameraDistance = mCameraDistance = CameraDistance;
        mDefaultYaw = mTargetYaw = mYaw = transform.localEulerAngles.y;
        mTargetPitch = mPitch = DefaultPitch;
    }

	void Start () {
	}

    /// <summary>
    /// Without cameras the component disables itself, since zoomLevel, zoomedFov and ZoomOut index
    /// the first attached camera.
    /// </summary>
    void OnEnable() {
        HideCursorIfNeccessary();

        // collect cameras
        GameUtility.CollectComponents(transform, mAttachedCameras);
        if (mAttachedCameras.Count == 0) {
            enabled = false;
        }
    }

    void OnDisable() {
        // show cursor
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    void OnDestroy() {
        if (main == this) {
            main = null;
        }
    }

    /// <summary>
    /// Clicking locks the cursor again after something else has freed it, for example after
    /// OnDisable.
    /// </summary>
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            HideCursorIfNeccessary();
        }

        if (mZoomedIn != zoomed) {
            mZoomedIn = zoomed;

            if (zoomed) {
                ZoomIn();

            } else {
                ZoomOut();
            }
        }
    }

    void LateUpdate () {
        UpdateStandard();
    }

    /// <summary>
    /// Only for mouse control without RequireDrag is the cursor hidden and locked, so mouse axes
    /// turn the camera freely.
    /// </summary>
    void HideCursorIfNeccessary() {
        if (!Defines.TouchControl && !RequireDrag) {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    public void YawFirstPerson(float diff) {
        mAutoYawFirstPerson = diff;
    }

    /// <summary>
    /// Compares raw yaw values within 1 degree, with no wrap-around handling.
    /// </summary>
    public bool ApproximateTarget() {
        return Mathf.Abs(mYaw - mTargetYaw) < 1.0f;
    }

    /// <summary>
    /// Runs each LateUpdate. It gathers input deltas, scales and clamps the targets, eases the
    /// current angles toward them and then places the camera. Input from every source is summed
    /// before scaling, so touch and external touch can add together in one frame.
    /// </summary>
    void UpdateStandard() {
        if (focus == null) {
            return;
        }

        float deltaYaw = 0.0f;
        float deltaPitch = 0.0f;

        var player = focus.GetComponent<Player>();
        // When the focused player has the CantRotate ailment, input is dropped later, but lock-on
        // still steers the yaw.
        var uncontrol = player != null && player.HasAilment(AilmentType.CantRotate);
        
        if (Defines.TouchControl) {
            // external touch
            if (mExternalTouch != null && AimingController.lockon == null) {
                deltaYaw += mExternalTouch.delta.x * ExternalTouchStrength;
                deltaPitch += mExternalTouch.delta.y * ExternalTouchStrength;
            }

            // check gesture handle
            if (mGesture != null) {
                // After EaseGesture sets the scale to 0 it climbs back toward 1: with spring 5 and
                // a 0.02 s frame, each step covers a tenth of the gap, so 0, 0.1, 0.19 and so on.
                mGestureScale = Mathf.Lerp(mGestureScale, 1.0f, Time.deltaTime * mGestureEaseSpring);
                deltaYaw += mGesture.DeltaPosition.x * mGestureScale;
                deltaPitch += mGesture.DeltaPosition.y * mGestureScale;
            } else {
                mGesture = Gestures.Grab();
                if (mGesture != null) {

                    // don't catch gesture on gesture block
                    var origin = (Vector3)FixedScreen.ScreenPointToFixedSpace(mGesture.OriginalPosition);
                    // A new gesture is taken unless a block area is active and the gesture began
                    // inside its radius, compared in squared fixed-screen units. Taking it
                    // consumes it and subscribes to its release, which clears mGesture.
                    if (!(gestureBlockCenterPose == null
                        || !gestureBlockCenterPose.gameObject.activeInHierarchy)) {
                        var delta = origin - gestureBlockCenterPose.localPosition;
                        if (delta.sqrMagnitude > gestureBlockRadius * gestureBlockRadius) {
                            // grab the gesture
                            mGestureScale = 1.0f;
                            mGesture.Consume();
                            mGesture.GestureRelease += OnGestureRelease;
                        } else {
                            mGesture = null;
                        }
                    } else {
                        // grab the gesture
                        mGestureScale = 1.0f;
                        mGesture.Consume();
                        mGesture.GestureRelease += OnGestureRelease;
                    }
                }
            }
        } else if (!GameFlow.BlockAllInput) {
            // With RequireDrag the mouse turns the camera only while the left button is held off
            // the UI. Without it, the mouse turns it every frame.
            if (RequireDrag && UICamera.MouseNotOverUI && Input.GetMouseButton(0)
                || !RequireDrag) {
                deltaYaw += Input.GetAxis("Mouse X");
                deltaPitch += Input.GetAxis("Mouse Y");
            }
        }

        // Lock-on sets only target yaw, the horizontal heading from focus to target: a target
        // along +X gives Atan2(1,0) = 90 degrees. Pitch stays under input control.
        if (mCameraLocked) {
            Vector3 cameraRef = focus.position;
            Vector3 deltaLockonPlayer = mLockOnTarget - cameraRef;
            Vector3 dirLockonPlayer = deltaLockonPlayer.normalized;
            mTargetYaw = Mathf.Atan2(dirLockonPlayer.x, dirLockonPlayer.z) * Mathf.Rad2Deg;
        }

        if (uncontrol) {
            deltaYaw = deltaPitch = 0;
        }

        deltaYaw *= YawCoeff;
        deltaPitch *= PitchCoeff;

        // Zoomed input is scaled again by ZoomedFactor, so scope aiming can turn at a different
        // rate.
        mTargetYaw += !zoomed ? deltaYaw : deltaYaw * ZoomedFactor;
        mTargetPitch += !zoomed ? deltaPitch : deltaPitch * ZoomedFactor;

        // Free pitch is clamped first, e.g. -25 becomes -20 with the default range. First person
        // then applies its own limits.
        mTargetPitch = Mathf.Clamp(mTargetPitch, FreePitchRange.x, FreePitchRange.y);
        // In first person, yaw is turned relative to the focus's heading, clamped by the player's
        // constraints (stored in radians, so 0.5 allows about ±28.6 degrees) and turned back to
        // world yaw.
        if (firstPerson) {
            mTargetYaw += mAutoYawFirstPerson * Time.deltaTime;
            mTargetYaw -= focus.localEulerAngles.y;
            mTargetYaw = MathU.Angle.Round(mTargetYaw);
            if (attributes.mYawConstraint > 0.0f) {
                mTargetYaw = Mathf.Clamp(
                    mTargetYaw,
                    -attributes.mYawConstraint * Mathf.Rad2Deg,
                    attributes.mYawConstraint * Mathf.Rad2Deg);
            }

            mTargetPitch = Mathf.Clamp(
                mTargetPitch,
                attributes.mPitchConstraintLower * Mathf.Rad2Deg,
                attributes.mPitchConstraintHigher * Mathf.Rad2Deg);
            mTargetYaw += focus.localEulerAngles.y;
            mTargetYaw = MathU.Angle.Round(mTargetYaw);
        }

        // Lock-on easing uses LockOnSpring only while no touch gesture is held; otherwise
        // ManualSpring applies. LerpAngle takes the shorter way around.
        if (AimingController.lockon && mGesture == null) {
            mYaw = Mathf.LerpAngle(mYaw, mTargetYaw, RealTime.deltaTime * LockOnSpring);
            mPitch = Mathf.LerpAngle(mPitch, mTargetPitch, RealTime.deltaTime * LockOnSpring);
        } else {
            mYaw = Mathf.LerpAngle(mYaw, mTargetYaw, RealTime.deltaTime * ManualSpring);
            mPitch = Mathf.LerpAngle(mPitch, mTargetPitch, RealTime.deltaTime * ManualSpring);
        }

        mYaw = MathU.Angle.Round(mYaw);
        // Yaw about world up, then pitch about local X with the sign flipped, so a positive pitch
        // tilts the view upward and DefaultPitch -7 looks slightly down.
        Quaternion rot = Quaternion.AngleAxis(mYaw, new Vector3(0, 1, 0))
                       * Quaternion.AngleAxis(-mPitch, new Vector3(1, 0, 0));
        transform.localRotation = rot;

        Vector3 newPosition = Vector3.zero;
        if (firstPerson && player) {
            newPosition = player.tank.cannonPosition;
        } else {
            newPosition = focus.position;
            newPosition.y += CameraElevation;
        }

        if (!firstPerson) {
            // Normal play uses CameraDistance; during a zoom transition the coroutine-driven
            // mCameraDistance is used, which is 0 while entering the scope.
            var delta = !transitioning ? transform.rotation * new Vector3(0, 0, CameraDistance) : transform.rotation * new Vector3(0, 0, mCameraDistance);

            if (player) {
                Ray ray = new Ray(newPosition, delta);
                RaycastHit rayhit;
                // The occlusion ray starts at the orbit pivot and is cast only when the focus is a
                // Player. The camera is pulled in only if the hit is nearer than the wanted
                // distance.
                if (Physics.Raycast(ray, out rayhit, MaxDistance, Player.CollisionLayerMask()) && rayhit.distance < delta.magnitude) {
                    delta = ray.direction * Mathf.Max(rayhit.distance - Threshold, 0.0f);
                }
            }
            
            newPosition += delta;
            // The offset is in camera space, so it moves with the rotation and applies only in
            // third person.
            newPosition += transform.rotation * mOffset;
        }

        // Smooths position at rate 10 per second while rotation stays exact.
        if (interpolatePosition) {
            newPosition = Vector3.Lerp(transform.localPosition, newPosition, Time.deltaTime * 10.0f);
        }
        transform.localPosition = newPosition;
    }

    void OnGestureRelease() {
        mGesture = null;
    }

    public bool Controlling() {
        return GetGesture() != null || HasExternalGesture();
    }

    public Gesture GetGesture() {
        return mGesture;
    }

    public bool HasExternalGesture() {
        return mExternalTouch != null;
    }

    public UICamera.MouseOrTouch GetExternalGesture() {
        return mExternalTouch;
    }

    /// <summary>
    /// Only the first touch binds; others are ignored until that one is unbound. Unbinding is by
    /// identity, so a different touch cannot clear it.
    /// </summary>
    public void BindExternalGesture(UICamera.MouseOrTouch touch) {
        if (mExternalTouch == null) {
            mExternalTouch = touch;
        }
    }

    public void UnbindExternalGesture(UICamera.MouseOrTouch touch) {
        if (mExternalTouch == touch) {
            mExternalTouch = null;
        }
    }

    /// <summary>
    /// Unsubscribes before dropping the gesture so its later release does not clear a newer one.
    /// </summary>
    public void ReleaseGesture() {
        if (mGesture != null) {
            mGesture.GestureRelease -= OnGestureRelease;
        }
        mGesture = null;
    }

    public void EaseGesture(float spring) {
        mGestureScale = 0.0f;
        mGestureEaseSpring = spring;
    }

    /// <summary>
    /// Sets targets to the current angles so any easing in progress stops where it is.
    /// </summary>
    public void Freeze() {
        mTargetPitch = mPitch;
        mTargetYaw = mYaw;
    }

    /// <summary>
    /// Enters the scope view. Any running camera coroutines are cleared, then two are queued to run
    /// in order: one hides the tank and aims from the cannon, and one eases the field of view down
    /// to the controlled player's scope FOV.
    /// </summary>
    public void ZoomIn() {
        AnalogStick.instance.SetActive(false);
        FirstPersonMask.visible = true;

        firstPerson = true;
        if (Coroutines.Busy(gameObject)) {
            Coroutines.Clear(gameObject, false);
        }
        mZoomedFov = Player.controlled.attributes.mScopeFov;
        Coroutines.Append(gameObject, StateBeginZoomIn(mZoomedFov), "Hide");
        Coroutines.Append(gameObject, StateZoom(mZoomedFov), "ZoomIn");

        Events.Invoke(EventEnum.Scope, true);
    }

    /// <summary>
    /// Leaves the scope view and picks yaw and pitch so the third-person reticle points at the
    /// point the first-person centre was aiming at. The FOV is set back to normal before the
    /// reticle point is computed, because ViewportToWorldPoint depends on it. It is then set to
    /// Fov1 and eased to the normal FOV.
    /// </summary>
    public void ZoomOut()
    {
        AnalogStick.instance.SetActive(true);
        Events.Invoke(EventEnum.Scope, false);

        FirstPersonMask.visible = false;
        if (Coroutines.Busy(gameObject))
        {
            Coroutines.Clear(gameObject, false);
        }
        firstPerson = false;
        transitioning = true;
        mCameraDistance = CameraDistance;

        // World point under the first-person centre, with the player's own layer excluded from the
        // ray.
        var shotgun = ViewportRaytest(AimingController.FirstPersonCenter, 0.0f, Layers.selfLayer);
        var player = Player.controlled.GetComponent<Tank>();
        player.SetVisible(true);
        foreach (var cam in mAttachedCameras) {
            cam.fieldOfView = mNormalFov;
        }

        // calculate shotgun
        var reticle = mAttachedCameras[0].ViewportToWorldPoint(AimingController.ThirdPersonCenter);
        var dirReticle = (reticle - transform.position).normalized;
        // Angle between the reticle ray and camera forward. It splits the camera's arm of length
        // |CameraDistance| into a vertical part lYc and a forward part lZc.
        var elevation = MathU.Angle.AroundAxis(dirReticle, transform.forward, Vector3.Cross(dirReticle, transform.forward));

        var length = Mathf.Abs(CameraDistance);
        var lYc = length * Mathf.Sin(elevation * Mathf.Deg2Rad);  
        
        var towerShotgun = shotgun - player.transform.position;
        towerShotgun.y -= CameraElevation;
        var distanceTShotgun = towerShotgun.magnitude;
        // Angle at the pivot that makes up for the reticle offset. The corrected pivot-to-target
        // length is the two forward parts added together.
        var towerProjAngle = Mathf.Asin(lYc / distanceTShotgun);

        var lZc = length * Mathf.Cos(elevation * Mathf.Deg2Rad);
        var lZy = distanceTShotgun * Mathf.Cos(towerProjAngle);
        var distanceCorrection = lZc + lZy;

        // tower shotgun revised
        var towerShotgunRevised = Quaternion.AngleAxis(towerProjAngle * Mathf.Rad2Deg, transform.right) * towerShotgun;
        towerShotgunRevised = towerShotgunRevised.normalized * distanceCorrection;

        var shotgunRevised = shotgun - towerShotgunRevised;
        var towerShotgunRevisedReverse = player.transform.position - shotgunRevised;
        towerShotgunRevisedReverse.y += CameraElevation;

        var angleRevise = MathU.Angle.AroundAxis(transform.forward, towerShotgunRevisedReverse, transform.right);
        // Yaw is the horizontal heading from the tank to the aimed point, and pitch is lowered by
        // the angle between camera forward and the corrected pivot direction. Targets are set
        // equal so no easing follows.
        mTargetYaw = mYaw = Mathf.Atan2(towerShotgun.x, towerShotgun.z) * Mathf.Rad2Deg;
        mPitch -= angleRevise;
        mTargetPitch = mPitch;

        // end calculation

        foreach (var cam in mAttachedCameras) {
            cam.fieldOfView = Fov1;
        }

        Coroutines.Append(gameObject, StateZoom(mNormalFov), "ZoomOut");
    }

    public void SetYaw(float yaw) {
        mTargetYaw = mYaw = yaw;
    }

    public void SetPitch(float pitch) {
        mTargetPitch = mPitch = pitch;
    }

    /// <summary>
    /// Targets go back to Awake's values. Without immediately, the angles ease there over the next
    /// frames. Distance is restored only when a PinchCamera is on the object.
    /// </summary>
    public void Reset(bool immediately = false) {
        mTargetPitch = DefaultPitch;
        mTargetYaw = mDefaultYaw;
        if (immediately) {
            mPitch = mTargetPitch;
            mYaw = mTargetYaw;
        }
        var dist = GetComponent<PinchCamera>();
        if (dist != null) {
            dist.Set(mDefaultCameraDistance);
            CameraDistance = mDefaultCameraDistance;
        }
    }

    /// <summary>
    /// The position is kept even when the camera is unlocked, but UpdateStandard reads it only
    /// while locked.
    /// </summary>
    public void SetTarget(bool locked, Vector3 positionWS) {
        mCameraLocked = locked;
        mLockOnTarget = positionWS;
    }

    // coroutine

    System.Collections.IEnumerable StateZoom(float targetFov) {
        // Runs until the FOV reaches or passes the target: the product of the start and remaining
        // differences turns non-positive. From 32 to 5 the difference is -27, so it runs while the
        // FOV is above 5. If the FOV already equals the target, the loop is skipped. It ends by
        // snapping every camera and clearing transitioning.
        float fov = mAttachedCameras[0].fieldOfView;
        float speed = 0.0f;
        const float accelArea = 15.0f, decelArea = 40.0f;
        float originDiff = targetFov - fov;
        while (originDiff * (targetFov - fov) > 0.0f) {
            MathU.Arrive(ref fov, ref speed, targetFov, accelArea, decelArea, MaxZoomSpeed);
            foreach (var c in mAttachedCameras) {
                c.fieldOfView = fov;
            }
            yield return CoroutineUtils.OnUpdate;
        }

        foreach (var c in mAttachedCameras) {
            c.fieldOfView = targetFov;
        }    
        transitioning = false;
    }

    /// <summary>
    /// Moves the transition distance linearly over 0.2 s: from 0 toward -6, it is -3 at 0.1 s, then
    /// snaps to the exact target.
    /// </summary>
    System.Collections.IEnumerable StateShift(float target) {
        var originDistance = mCameraDistance;
        float timer = 0.0f;
        const float duration = 0.2f;
        float direction = target - mCameraDistance;
        while (timer < duration) {
            timer += Time.deltaTime;
            var t = Mathf.Clamp01(timer / duration);
            mCameraDistance = originDistance + direction * t;
            yield return CoroutineUtils.OnUpdate;
        }

        mCameraDistance = target;
    }

    /// <summary>
    /// Collapses the orbit distance to 0 and hides the tank. It aims along the unit direction from
    /// cannon to aimed centre, with yaw Atan2(x,z) and pitch Asin(y), and starts the FOV Fov2 above
    /// the scope value for StateZoom to ease down. It runs once and then exits.
    /// </summary>
    System.Collections.IEnumerable StateBeginZoomIn(float targetFov) {
        mCameraDistance = 0.0f;
        var tank = Player.controlled.GetComponent<Tank>();
        tank.SetVisible(false);

        Vector3 centerPoint = AimingController.aimedCenter;
        Vector3 direction = centerPoint - tank.cannonPosition;
        direction.Normalize();
        
        mTargetYaw = mYaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        mTargetPitch = mPitch = Mathf.Asin(direction.y) * Mathf.Rad2Deg;
        firstPerson = true;
        transitioning = true;
        foreach (var c in mAttachedCameras) {
            c.fieldOfView = targetFov + Fov2;
        }

        yield return CoroutineUtils.OnExit;
    }

    private Vector3 mOffset = Vector3.zero;
    public void SetOffset(Vector3 offset) {
        mOffset = offset;
    }

    public Vector3 GetOffset() {
        return mOffset;
    }

    /// <summary>
    /// Casts a ray from Camera.main through a viewport point, optionally starting minDistance along
    /// it. It returns the hit point or the point at MaxDistance. It returns Vector3.zero when there
    /// is no main camera. The bit value 4 is always masked out, along with ignoredLayer when that
    /// is 0 or more.
    /// </summary>
    public static Vector3 ViewportRaytest(Vector3 positionVS, float minDistance = 0.0f, int ignoredLayer = -1) {
        int layerMask = 4;
        if (ignoredLayer >= 0) {
            layerMask = layerMask | (1 << ignoredLayer);
        }
        var mainCam = Camera.main;
        var origin = Vector3.zero;
        if (mainCam) {
            var ray = mainCam.ViewportPointToRay(positionVS);
            ray.origin = ray.origin + ray.direction * minDistance;
            RaycastHit rayhit;
            if (Physics.Raycast(ray, out rayhit, MaxDistance, ~layerMask)) {
                origin = ray.origin + ray.direction * rayhit.distance;
            } else {
                origin = ray.origin + ray.direction * MaxDistance;
            }
        }
        return origin;
    }

    /// <summary>
    /// Like ViewportRaytest, but the ray starts at this controller's transform and also reports the
    /// hit collider and normal. If there is no hit, collider is null and normal is zero.
    /// </summary>
    public static Vector3 ViewportRaytestWithCollider(Vector3 positionVS, out Collider collider, out Vector3 normal, float minDistance = 0.0f, int ignoredLayer = -1) {
        int layerMask = 4;
        if (ignoredLayer >= 0) {
            layerMask = layerMask | (1 << ignoredLayer);
        }
        var mainCam = Camera.main;
        var cc = main;
        var origin = Vector3.zero;
        collider = null;
        normal = Vector3.zero;
        if (mainCam && cc) {
            // Viewport 0..1 maps to clip space -1..1 and goes through the inverse projection into
            // camera space. Z is flipped because that space looks along -Z while the transform's
            // forward is +Z. Viewport (0.5,0.5) gives straight ahead.
            var worldVS = mainCam.projectionMatrix.inverse * new Vector4(positionVS.x * 2.0f - 1.0f, positionVS.y * 2.0f - 1.0f, 0, 1.0f);
            worldVS.z = -worldVS.z;
            worldVS /= worldVS.w;
            // MultiplyVector rotates the direction into world space without adding the transform's
            // position.
            worldVS = cc.transform.localToWorldMatrix.MultiplyVector(worldVS);
            worldVS.Normalize();
            var ray = new Ray(cc.transform.position, worldVS);
            ray.origin = ray.origin + ray.direction * minDistance;
            RaycastHit rayhit;
            if (Physics.Raycast(ray, out rayhit, MaxDistance, ~layerMask)) {
                origin = ray.origin + ray.direction * rayhit.distance;
                collider = rayhit.collider;
                normal = rayhit.normal;
            } else {
                origin = ray.origin + ray.direction * MaxDistance;
            }
        }
        return origin;
    }
}
