/*
 * Runs touch lock-on: a button that toggles the nearest target on a tap or flicks the lock
 * sideways on a drag, plus a screen bracket and world effects that follow the locked target. Start
 * disables the object unless touch control is on; otherwise it loads three effects asynchronously,
 * parenting two to a world anchor and one to the bracket. Update turns a held drag into repeated
 * flicks, and LateUpdate places the bracket and anchor from AimingController.lockon.
 */
using UnityEngine;

public class LockOnControls : MonoBehaviour
{
	private static GameObject mInstance;

	public GameObject buttonRoot;
	public UIEventListener buttonCollider;
	public Vector2 axis;
	public float dragThreshold;
	public float dragFlickInterval;
	public float maxDragRotation;
	public float dragRotationCoeff;

	public UIWidget lockOnBracket;
	public float distanceSqCoeff;
	public float bracketWidthMin;
	public float bracketWidthCoeff;
	public float bracketHeightMin;
	public float bracketHeightCoeff;

	private Transform mCameraPose;

	private Transform mSceneEffect;
	private GameObject mLockNLoadEffect;

	private float mDragTimer;
	private bool mPressed;
	private bool mDragStarted;
	private float mDragDirection;
	private Player mLastLockOn;

	public static GameObject instance { get { return mInstance; } }

	void Awake()
	{
		mInstance = gameObject;
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	void OnDisable()
	{
		// The anchor exists only with touch control, and Start's own deactivation reaches here
		// before it is created.
		if(mSceneEffect != null)
		{
			mSceneEffect.gameObject.SetActive(false);
		}

		lockOnBracket.gameObject.SetActive(false);
	}

	void Start() 
	{
		if(!Defines.TouchControl)
		{
			gameObject.SetActive(false);
		}

		if(Defines.TouchControl)
		{
			mSceneEffect = new GameObject("_LockOnEffect").transform;

			ABM.Prepare("effects", "lock_on", OnGroundEffectPrepared);
			ABM.Prepare("effects", "lock_on_3", OnPillarEffectPrepared);
			ABM.Prepare("effects", "LockNLoaded", OnUIEffectPrepared);

			buttonCollider.onPress = OnButtonPress;
			buttonCollider.onDrag = OnButtonDrag;
		}
	}

	void Update()
	{
		if(mPressed)
		{
			mDragTimer += RealTime.deltaTime;

			float direction = Mathf.Clamp(mDragDirection * dragRotationCoeff, -maxDragRotation, maxDragRotation);
			buttonRoot.transform.localRotation = Quaternion.AngleAxis(direction, Vector3.forward);

			// Holding past the interval with enough drag flicks once per interval; subtracting
			// instead of resetting keeps the cadence, e.g. interval 0.3 fires at about 0.3 s, 0.6
			// s, 0.9 s.
			if(mDragTimer > dragFlickInterval && Mathf.Abs(mDragDirection) > dragThreshold)
			{
				mDragStarted = true;
				mDragTimer -= dragFlickInterval;
				AimingController.FlickLocking(mDragDirection);
			}
		}
	}

	void LateUpdate()
	{
		if(AimingController.lockon != null)
		{
			// Toggling the effect off and on restarts it whenever the lock moves to a new target;
			// mLastLockOn, set at the end of this method, holds last frame's target.
			if(AimingController.lockon != mLastLockOn && mLockNLoadEffect != null)
			{
				mLockNLoadEffect.SetActive(false);
				mLockNLoadEffect.SetActive(true);
			}

			if(mCameraPose == null)
			{
				mCameraPose = Camera.main.transform;
			}

			Vector3 position = AimingController.lockon.tank.centerPosition;

			lockOnBracket.cachedTransform.localPosition = GameUtility.WorldToScreenPosition(position, 0, 0);
			float distanceSq = (mCameraPose.position - position).sqrMagnitude;
			// Bracket shrinks with distance: with distanceSqCoeff 0.0001 at 50 units, rate = 1 -
			// 2500 × 0.0001 = 0.75, and with widthCoeff 100 and widthMin 40 the width is 115;
			// beyond 100 units rate stays 0 and the minimum applies.
			float rate = Mathf.Clamp01(1 - distanceSq * distanceSqCoeff);
			int width = (int)(rate * bracketWidthCoeff + bracketWidthMin);
			int height = (int)(rate * bracketHeightCoeff + bracketHeightMin);
			lockOnBracket.width = width;
			lockOnBracket.height = height;

			if(!mSceneEffect.gameObject.activeSelf)
			{
				mSceneEffect.gameObject.SetActive(true);
			}
			if(!lockOnBracket.gameObject.activeSelf)
			{
				lockOnBracket.gameObject.SetActive(true);
			}
			mSceneEffect.localPosition = AimingController.lockon.transform.position;
		}
		else
		{
			if(mSceneEffect.gameObject.activeSelf)
			{
				mSceneEffect.gameObject.SetActive(false);
			}
			if(lockOnBracket.gameObject.activeSelf)
			{
				lockOnBracket.gameObject.SetActive(false);
			}
		}

		mLastLockOn = AimingController.lockon;
	}

	void OnGroundEffectPrepared(Object data)
	{
		GameObject dup = Instantiate(data) as GameObject;
		dup.name = "_LockOnEffectGround";
		dup.transform.SetParent(mSceneEffect, false);
	}

	void OnPillarEffectPrepared(Object data)
	{
		GameObject dup = Instantiate(data) as GameObject;
		dup.name = "_LockOnEffectPillar";
		dup.transform.SetParent(mSceneEffect, false);
	}

	void OnUIEffectPrepared(Object data)
	{
		mLockNLoadEffect = Instantiate(data) as GameObject;
		mLockNLoadEffect.name = "_LockNLoaded";
		mLockNLoadEffect.transform.SetParent(lockOnBracket.transform, false);
	}

	void OnButtonPress(GameObject go, bool value)
	{
		if(value)
		{
			mPressed = true;
			mDragTimer = 0;
			mDragDirection = 0;
			// Stops any return swing so it does not fight Update's drag tilt.
			OscillateRotation oscillate = buttonRoot.GetComponent<OscillateRotation>();
			if(oscillate)
			{
				oscillate.enabled = false;
			}
		}
		if(!value)
		{
			// A release with no repeated flick during the hold decides by the final drag: a flick
			// past the threshold, otherwise a tap that toggles the nearest target.
			if(!mDragStarted)
			{
				if(Mathf.Abs(mDragDirection) > dragThreshold)
				{
					AimingController.FlickLocking(mDragDirection);
				}
				else
				{
					AimingController.ToggleNearestTarget();
				}
			}
			mPressed = false;
			mDragStarted = false;
			OscillateRotation.Begin(buttonRoot, Vector3.zero, Vector3.zero);
		}
	}

	void OnButtonDrag(GameObject go, Vector2 delta)
	{
		// Only drag movement along axis counts; perpendicular motion adds nothing.
		mDragDirection += Vector2.Dot(axis, delta);
	}
}
