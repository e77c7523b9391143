/*
 * Turns a virtual on-screen stick (touch) or the Horizontal/Vertical axes (otherwise) into
 * steering and throttle commands sent through Synchronizer each frame. On touch devices a gesture
 * starting on the left half of the screen is captured, the disc jumps under the finger and follows
 * it when dragged past its radius, and the nub eases toward the finger offset. The offset is then
 * read by the tank scheme (fixed ±90° turns, full throttle) or the free-movement scheme (turn
 * toward a camera-relative heading, reversing when it lies behind). The static input, value and
 * backing fields publish the latest result.
 */
using UnityEngine;

public class AnalogStick : MonoBehaviour
{
	#region Member Variables

	const bool	Inferring		= true;

	[SerializeField]
	UIWidget	disc			= null;
	[SerializeField]
	UIWidget	nub				= null;
	[SerializeField]
	float		spring;
	[SerializeField]
	float		maxSpeed;
	[SerializeField]
	float		deadzone;


	public float		steerSpring;
	public float		steerSpring2;
	public float		firstPersonCoeff;
	public float		autoYawfirstPerson;

	public float		casualSteerCoeff;
	public float		casualBackwardSplit0;
	public float		casualBackwardSplit1;
	public float		casualBackwardSplit2;
	public float		casualThrottleAngleCoeff0;
	public float		casualThrottleAngleCoeff1;

	public float		casualReorientRadius;
	public float		casualSwipeThreshold;

	public Transform	backwardFan				= null;
	
	public Vector2		inputLimit;
	public float		dragThreshold;

	public Transform	backWarning				= null;

	public float		startupCoeff1;
	public float		startupCoeff2;

	public bool			TouchControl			= false;

	#endregion


	/// <summary>
	/// Shared with other code: input is true while the stick is past the deadzone, value holds
	/// steering in [-1, 1] (x) and throttle (y), and backing is -1 when reversing, 1 when driving
	/// forward in free movement, 0 otherwise.
	/// </summary>
	public static bool	input		= false;
	public static Vector2	value	= Vector2.zero;
	public static int	backing		= 0;

	Gesture		mGesture;
	float		mRadius;
	Vector2		mValue		= Vector2.zero;
	Vector2		mTargetValue= Vector2.zero;
	Vector2		mDerivative	= Vector2.zero;
	Vector3		mRestPos;

	bool		mButtonRotatePressed = false;
	
	Camera		mCachedCam;
	Transform	mCachedCamTransform;


	public enum Scheme
	{
		TankControl,
		FreeMovement,
		Count
	}
	
	enum State
	{
		Undecided,
		Forward,
		Backward,
		Rotating
	}
	
	static Scheme		mScheme			= Scheme.TankControl;
	public static Scheme	scheme
	{
		get { return mScheme; }
		set { mScheme = value; }
	}

	bool mBackwardEnabled = true;
	static bool allowBackingInFreeMovement = true;
	
	static GameObject mInstance = null;
	public static GameObject instance { get { return mInstance; } }
	
	static bool		mMoveable = true;
	public static bool Moveable
	{
		get { return mMoveable; }
		set { mMoveable = value; }
	}

	#region Monobehaviors
	
	void Awake()
	{
		// Touch devices always use free movement; otherwise the saved scheme is used, falling back
		// to tank control when it is out of range.
		if (Defines.TouchControl)
		{
			mScheme = Scheme.FreeMovement;
		}
		else
		{
			int scheme = GlobalSettings.controlScheme;
			if (scheme < 0 || scheme >= (int)Scheme.Count) scheme = (int)Scheme.TankControl;
			mScheme = (Scheme)scheme;
		}

		mRestPos = disc.transform.localPosition;
		disc.alpha = 0.0f;

		mInstance = gameObject;
		OnGestureRelease();
	}
	
	void OnDestroy()
	{
		mInstance = null;
	}

	/// <summary>
	/// Drops any held gesture and zeroes the published value and the commands sent through
	/// Synchronizer, so no steering or throttle stays applied while disabled.
	/// </summary>
	void OnDisable()
	{
		if (mGesture != null)
		{
			mGesture.GestureRelease -= OnGestureRelease;
			OnGestureRelease();
		}
		value.x = 0.0f;
		value.y = 0.0f;
		Synchronizer.SteerRotationRelative(0.0f);
		Synchronizer.Throttle(0.0f);
		Spreading.SetMoving(false);
	}
	
	void Start ()
	{
		// The usable radius extends past the disc's visual half-width by dragThreshold; both input
		// paths and both schemes measure the offset as a fraction of it.
		mRadius = disc.width / 2 + dragThreshold;

		value = Vector2.zero;

		mCachedCam = Camera.main;
		mCachedCamTransform = mCachedCam.transform;
	}
	
	void Update() 
	{
		if (Defines.TouchControl)
		{
			mTargetValue = Vector2.zero;
			
			if (mGesture != null)
			{
				mTargetValue = FixedScreen.ScreenPointToFixedSpace(mGesture.Position) - (Vector2)disc.transform.localPosition;
			}
			// When the finger is beyond the radius the disc is dragged after it and the target
			// clamped: with radius 100 and the finger 150 away, the disc moves 50 along that
			// direction and the target becomes 100 along it.
			if (mTargetValue.sqrMagnitude > mRadius * mRadius)
			{
				float length = mTargetValue.magnitude;
				Vector2 direction = mTargetValue / length;
				if (length > mRadius)
				{
					Vector3 pos = disc.transform.localPosition;
					pos += (length - mRadius) * (Vector3)direction;
					SetPosition(pos);
				}
				mTargetValue = mRadius * direction;
			}
			mTargetValue = new Vector2(mTargetValue.x * inputLimit.x, mTargetValue.y * inputLimit.y);
			// MathU.Arrive eases mValue toward the target using spring and maxSpeed; the smoothed
			// value only places the nub, while the schemes read mTargetValue.
			MathU.Arrive(ref mValue, ref mDerivative, mTargetValue, mRadius, spring, maxSpeed);
			
			Vector3 p = nub.transform.localPosition;
			p.x = mValue.x;
			p.y = mValue.y;
			nub.transform.localPosition = p;
		}
		else
		{
			if (Moveable)
			{
				// Axis input is normalized, so any non-zero axis yields a full-radius offset; when
				// not Moveable the previous values are kept.
				mTargetValue = mValue = new Vector2(Input.GetAxis("Horizontal") * this.inputLimit.x, Input.GetAxis("Vertical") * this.inputLimit.y).normalized * mRadius;
			}
		}

		switch (scheme)
		{
		case Scheme.FreeMovement:
			UpdateFreeMovement();
			break;
		case Scheme.TankControl:
			UpdateTankControl();
			break;
		}
		
		// The back warning shows only while reversing with a downward throttle.
		backWarning.gameObject.SetActive(backing < 0 && value.y < -0.1);
		
		if (Defines.TouchControl && mGesture == null)
		{
			foreach (Gesture gesture in Gestures.GetUnassignedGestures())
			{
				Vector2 pos = FixedScreen.ScreenPointToFixedSpace(gesture.Position);
				// left half of screen
				if (pos.x < 0)
				{
					gesture.Consume();
					gesture.GestureRelease += OnGestureRelease;
					mGesture = gesture;

					SpringPosition sp = disc.GetComponent<SpringPosition>();
					if (sp != null)
					{
						sp.enabled = false;
					}

					nub.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					SetPosition(new Vector3(pos.x, pos.y, 0.0f));
					disc.alpha = 0.0f;
					TweenAlpha.Begin(disc.gameObject, 0.3f, 1.0f);
					break;
				}
			}
		}
	}
	
	void OnGestureRelease()
	{
		mGesture = null;
		if (disc)
		{
			TweenAlpha ta = disc.GetComponent<TweenAlpha>();
			if (ta)
			{
				ta.enabled = false;
			}
			disc.alpha = 0.0f;
			disc.transform.localPosition = mRestPos;
		}
	}

	void SetPosition(Vector3 position)
	{
		// Keeps the whole disc on screen at the left, bottom and top edges; fixed-screen space is
		// centred on the origin.
		if (position.x - mRadius < -FixedScreen.width * 0.5f)
		{
			position.x = mRadius - FixedScreen.width * 0.5f;
		}
		if (position.y - mRadius < -FixedScreen.height * 0.5f)
		{
			position.y = mRadius - FixedScreen.height * 0.5f;
		}
		if (position.y + mRadius > FixedScreen.height * 0.5f)
		{
			position.y = FixedScreen.height * 0.5f - mRadius;
		}
		disc.transform.localPosition = position;
	}

	void UpdateTankControl()
	{
		input = false;
		float throttle = 0.0f;
		float angle = 0.0f;
		// Direction is the offset as a fraction of the radius, normalized for the sign tests,
		// while length keeps that fraction for the deadzone test.
		Vector2 direction = mTargetValue / mRadius;
		float length = direction.magnitude;
		if (length > 0.01f)
		{
			direction /= length;
		}
		if (backwardFan != null && backwardFan.gameObject.activeSelf)
		{
			backwardFan.gameObject.SetActive(false);
		}
		backing = 0;
		if (length > deadzone)
		{
			input = true;
			
			// Each axis is quantized: beyond ±0.1 the turn is a full ±90° and the throttle ±1, so
			// a stick pushed back and right gives angle -90 and throttle -1.
			if (direction.x > 0.1f)
			{
				angle = 90.0f;
			}
			else if (direction.x < -0.1f)
			{
				angle = -90.0f;
			}
			if (direction.y > 0.1f)
			{
				throttle = 1.0f;
			}
			else if (direction.y < -0.1f)
			{
				throttle = -1.0f;
				backing = -1;
				angle = -angle;
			}
			
			value.x = Mathf.Clamp(angle / 90.0f, -1, 1);
			value.y = throttle;
		}
		Synchronizer.SteerRotationRelative(angle);
		Synchronizer.Throttle(throttle);
	}
	
	void UpdateFreeMovement()
	{
		input = false;
		float throttle = 0.0f;
		float angle = 0.0f;
		Vector2 direction = mTargetValue / mRadius;
		float length = direction.magnitude;
		if (length > 0.01f)
		{
			direction /= length;
		}
		// world space _forward_ direction
		Vector3 worldSpaceCameraForward = mCachedCamTransform.forward;
		// world space body forward direction
		Vector3 worldSpaceBodyForward = Player.controlled.cachedTransform.forward;
		// world space _forward_ diff angle
		float worldSpaceForwardAngle = MathU.Angle.AroundAxis(worldSpaceCameraForward, worldSpaceBodyForward, Vector3.up);
		
		if (backwardFan != null)
		{
			if (!backwardFan.gameObject.activeSelf)
			{
				backwardFan.gameObject.SetActive(true);
			}
			// The fan is counter-rotated by the camera-to-body angle.
			backwardFan.localRotation = Quaternion.AngleAxis(-worldSpaceForwardAngle, Vector3.forward);
		}
		
		if (length > deadzone || mButtonRotatePressed)
		{
			length = 1.0f;
			
			input = true;
			
			float worldSpaceTargetAngle = worldSpaceForwardAngle;
			
			// On touch, the player's screen position is offset by the stick direction times the
			// radius, cast as a camera ray onto the ground plane y = 0, and the hit is converted
			// into camera space so Atan2 yields a heading relative to the camera.
			if (Defines.TouchControl)
			{
				// find world space target from fixed space direction
				Vector3 wsPerspective = Player.controlled.cachedTransform.position;
				Vector3 ctrlPerspective = mCachedCam.WorldToViewportPoint(wsPerspective);
				Vector2 pointInScreen = FixedScreen.ViewportPointToFixedSpace((Vector2)ctrlPerspective);
				pointInScreen.x = pointInScreen.x + direction.x * mRadius;
				pointInScreen.y = pointInScreen.y + direction.y * mRadius;
				pointInScreen = FixedScreen.FixedSpacePointToViewpoint(pointInScreen);
				Ray ray = mCachedCam.ViewportPointToRay(pointInScreen);
				Vector3 rayDir = ray.direction;
				// horizontal pane
				if (Mathf.Abs(rayDir.y) > 0)
				{
					float k = (0 - ray.origin.y) / ray.direction.y;
					// refuse to look into the sky
					if (k > 0.0f)
					{
						Vector3 target = ray.origin + ray.direction * k;
						// target is a world position
						target -= wsPerspective;
						target = mCachedCamTransform.worldToLocalMatrix.MultiplyVector(target);
						worldSpaceTargetAngle = Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg;
					}
				}
			}
			else
			{
				// Otherwise the stick itself gives the camera-relative heading: (1, 0) is 90°, (0,
				// 1) is 0°.
				worldSpaceTargetAngle = Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
			}
			
			float diff = worldSpaceTargetAngle - worldSpaceForwardAngle;
			diff = MathU.Angle.Round(diff);

			// The split point depends on the previous frame's backing state, so entering and
			// leaving reverse can use different thresholds.
			float backwardSplitPoint = 0;
			if (backing > 0)
			{
				backwardSplitPoint = casualBackwardSplit1;
			}
			else if (backing < 0)
			{
				backwardSplitPoint = casualBackwardSplit2;
			}
			else
			{
				backwardSplitPoint = casualBackwardSplit0;
			}

			angle = diff;
			backing = 1;
			// With a split of 120, a diff of 150 becomes -30 with backing -1: the vehicle reverses
			// and turns 30° instead of turning 150°.
			if (allowBackingInFreeMovement && mBackwardEnabled)
			{
				if (angle > backwardSplitPoint)
				{
					angle -= 180.0f;
					backing = -1;
				}
				else if (angle < -backwardSplitPoint)
				{
					angle = angle + 180.0f;
					backing = -1;
				}
			}
			throttle = 1.0f;
			if (backing < 0)
			{
				throttle = -throttle;
			}

			float maxAngularSpeed = Player.controlled.tankData.mMaxAngularSpeed;
			float maxForwardSpeed = Player.controlled.tankData.mMaxForwardSpeed;

			// Throttle is cut while a large turn remains: the turn in degrees is weighted by
			// forward over angular speed; past startupCoeff1 the throttle lerps toward ±0.1,
			// reaching it at startupCoeff2. With coefficients 10 and 30 and a weighted turn of 20,
			// t is 10, alpha 0.5 and forward throttle 0.55.
			if (Mathf.Abs(angle) / maxAngularSpeed * maxForwardSpeed > startupCoeff1)
			{
				float t = Mathf.Abs(angle) / maxAngularSpeed * maxForwardSpeed - startupCoeff1;
				t = Mathf.Min(t, startupCoeff2 - startupCoeff1);

				float alpha = (startupCoeff2 - startupCoeff1 - t) / (startupCoeff2 - startupCoeff1);
				if (backing > 0)
				{
					throttle = Mathf.Lerp(0.1f, throttle, alpha);
				}
				else
				{
					throttle = Mathf.Lerp(-0.1f, throttle, alpha);
				}
			}
		}
		else
		{
			backing = 0;
		}
		value.x = Mathf.Clamp(angle / 90.0f, -1, 1);
		value.y = throttle;
		Synchronizer.SteerRotationRelative(angle);
		Synchronizer.Throttle(throttle);
	}

	#endregion
}
