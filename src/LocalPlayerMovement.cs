/*
 * Moves the local player's vehicle kinematically in FixedUpdate while the rigidbody's own motion
 * is zeroed. Position, velocity and heading live in fields and are integrated from Synchronizer
 * input and the player's modified attributes. The result is written to the transform and recorded
 * with Synchronizer.Record. Collision callbacks push the position out of non-terrain contacts and
 * queue them for the next step, which cancels velocity into them. Stepping starts after a Snap
 * event for this player and stops on that player's death.
 */
using UnityEngine;
using System.Collections.Generic;
using static MathU;

public class LocalPlayerMovement : MonoBehaviour 
{
	/// <summary>
	/// Static, so Reset reaches every instance; the first valid local step consumes it and re-reads
	/// the local position.
	/// </summary>
	static bool mReset;

	Player mPlayer;
	Transform mPose;

	Vector3 mPosition;
	Vector3 mVelocity;	
	float mRotation;
	float mAngularSpeed;

	Rigidbody mRigidbody;	

	bool mValid;

	const float legitMaxSpeed = 80f; // for sucking exploits
	const float sensibleContactThreshold = 2f;
	const float epsilon = 0.2f;
	const float maxPenetrationImpulse = 1f;
	const float speedLostThreshold = 5f;
	const float angularAccel = 7.5f;

	float mSpeedLost;

	public float testPower = 1.5f;
	public float testBrake = 50f;
	public float testSidewayFriction = 50f;

	class Contact
	{
		public Vector3 mNormal;
		public float mPenetration;
	}
	List<Contact> mContacts = new List<Contact>();
	
	void Start()
	{
		mPlayer = GetComponent<Player>();

		mPose = transform;

		mRigidbody = GetComponent<Rigidbody>();

		Events.Subscribe<Player, short>(EventEnum.SwitchVehicleAppeared, OnSwitchVehicleAppeared);
		Events.Subscribe<Player>(EventEnum.Death, OnDeath);
		Events.Subscribe<Player>(EventEnum.Snap, OnSnap);
	}

	void FixedUpdate () 
	{		
		if(mPlayer.isLocalPlayer && mValid)
		{
			if(mReset)
			{
				mReset 		= false;
				mPosition 	= mPose.localPosition;
			}

			// Zeroed each step so physics never carries the body; only the computed pose moves it.
			mRigidbody.velocity = Vector3.zero;
			mRigidbody.angularVelocity = Vector3.zero;

			float dt = Time.deltaTime;
			
			float maxForwardSpeed  = mPlayer.modifier.ModifyAttribute(AugmentType.SpeedLimit, mPlayer.attributes.mMaxForwardSpeed);
			float maxBackwardSpeed = mPlayer.modifier.ModifyAttribute(AugmentType.SpeedLimit, mPlayer.attributes.mMaxBackwardSpeed);
			float acceleration 		= mPlayer.attributes.mAcceleration;			
			float angularSpeed 		= mPlayer.modifier.ModifyAttribute(AugmentType.TraversalSpeed, mPlayer.attributes.mAngularPower);			

			bool planted = mPlayer.HasAilment(AilmentType.Planted);
			bool cantRotate = mPlayer.HasAilment(AilmentType.CantRotate);

			// Speed Lost
			maxForwardSpeed -= mSpeedLost * maxForwardSpeed;
			maxBackwardSpeed -= mSpeedLost * maxBackwardSpeed;

			bool hitSlowdown = false;

			Vector3 forward  = mPose.forward;
			Vector3 sideways = Vector3.Cross(forward, Vector3.up).normalized;
			Vector3 nextPos  = mPosition;
			Vector3 extraRoll = Vector3.zero;

			float previousSpeed = mVelocity.magnitude;

		    if(planted)
			{
				mVelocity = Vector3.zero;
			}
			else
		    {
				// thrust
				float utilizedSpeed = Mathf.Max(0f, legitMaxSpeed - previousSpeed) * acceleration;
				Vector3 thrust = forward * (utilizedSpeed / Mathf.Max(previousSpeed, 1f));			
				mVelocity += thrust * Synchronizer.input.mThrottle * dt;

				// speed reduction
				float forwardSpeed  = Vector3.Dot(mVelocity, forward);
				float sidewaySpeed  = Vector3.Dot(mVelocity, sideways);

				// Brakes when the throttle opposes forward motion or is nearly released (under
				// 0.1); otherwise forward speed keeps no friction.
				float brake = ((Synchronizer.input.mThrottle * forwardSpeed < 0f || Mathf.Abs(Synchronizer.input.mThrottle) < 0.1f) ? testBrake : 0f);

				forwardSpeed = ApplyFrictionToSpeed(forwardSpeed, brake, dt); // hard-brake
				sidewaySpeed = ApplyFrictionToSpeed(sidewaySpeed, testSidewayFriction, dt); // powerslide

				// cap
				if(forwardSpeed > maxForwardSpeed)
					forwardSpeed = maxForwardSpeed;

				if(forwardSpeed < -maxBackwardSpeed)
					forwardSpeed = -maxBackwardSpeed;

				mVelocity = forwardSpeed * forward + sidewaySpeed * sideways;

				// for physical condition
				mPlayer.tank.SetSpeed(forwardSpeed);

				// collision reaction
				Vector3 cumulativePenetrationImpulse = Vector3.zero;
				foreach(Contact contact in mContacts)
				{
					Vector3 normal = contact.mNormal;
					normal.y = 0f;
					mVelocity -= normal * Mathf.Max(Vector3.Dot(normal, mVelocity), 0f);
					// Removes velocity along the flattened normal when that component is positive
					// and adds a push capped per contact; e.g. penetration 2 times 0.2 gives 0.4.
					cumulativePenetrationImpulse += normal * Mathf.Min(maxPenetrationImpulse, contact.mPenetration * epsilon);
				}			

				mVelocity += cumulativePenetrationImpulse;
			}

			nextPos += mVelocity * dt;
			nextPos.y = 0f;

			mPosition = nextPos + extraRoll;		

			// Contacts are used once; callbacks after this step refill the list for the next.
			mContacts.Clear();

			// rotation
			if(!cantRotate)
			{
				float currentRotation 		= mRotation;
				float targetRotation  		= Synchronizer.input.mSteerTarget;
				
				MathU.Angle.Fit(ref currentRotation, ref targetRotation);
				
				float toRotate          	= targetRotation - currentRotation; 
				float toRotateAmount   	 	= Mathf.Abs(toRotate);
				float toRotateSign      	= Mathf.Sign(toRotate);

				// Aims for full angular speed toward the target while more than 3 degrees remain,
				// else zero, so the turn eases out.
				float insideOutLimit 		= (toRotateAmount > 3f ? angularSpeed * toRotateSign : 0f);

				// Angular speed approaches that aim at rate angularAccel; e.g. from 0 toward 90 in
				// a 0.02 s step it gains 90*7.5*0.02 = 13.5.
				float deltaAngularSpeed 	= (insideOutLimit - mAngularSpeed) * angularAccel;
				mAngularSpeed				+= deltaAngularSpeed * dt;
				mAngularSpeed				= Mathf.Clamp(mAngularSpeed, -angularSpeed, angularSpeed);				
				float mAngularSign			= Mathf.Sign(mAngularSpeed);
				float angle             	= mAngularSpeed * dt * mAngularSign;

				// Never overshoots the remaining turn; reaching it stops the spin.
				if(angle > toRotateAmount)
				{					
					angle          = toRotateAmount;					
					mAngularSpeed  = 0f;
				}

				angle *= mAngularSign;
				
				mRotation = currentRotation + angle; 
				mRotation = MathU.Angle.Round(mRotation);

				hitSlowdown = Mathf.Abs(toRotate) > speedLostThreshold;
			}
		    
			Synchronizer.Record(mPosition, mRotation);
			mPose.position = mPosition;
			mPose.rotation = Quaternion.AngleAxis(mRotation, Vector3.up);

			/// Detect Hit Slowdown state
			{
				float targetSpeedLost = (hitSlowdown ? mPlayer.attributes.mSpeedLostRotation : 0f) ;
				// Speed loss moves toward its target at 0.5 per second, building during sharp
				// turns (over 5 degrees) and recovering afterwards.
				mSpeedLost = Mathf.MoveTowards(mSpeedLost, targetSpeedLost, Time.deltaTime * 0.5f);
			}
		}
	}

	void OnSwitchVehicleAppeared(Player player, short kind)
	{
		if(player == mPlayer)
		{
		}
	}

	void OnDeath(Player player)
	{
		if(player == mPlayer)
		{
			mValid = false;
		}
	}

	void OnSnap(Player player)
	{
		if(player == mPlayer)
		{
			// original status
			mValid 		= true;
			mPosition	= mPose.position;
			mRotation	= mPose.eulerAngles.y;
			mVelocity 	= Vector3.zero;
			mContacts.Clear();
			// Aligns steering input with the snapped heading so the next step does not turn.
			Synchronizer.input.mSteerTarget = Synchronizer.input.mRotation = mRotation;
		}
	}

	void OnCollisionEnter(Collision collision)
	{		
		ProcessCollision(collision);
	}

	void OnCollisionStay(Collision collision)
	{		
		ProcessCollision(collision);
	}	

	void ProcessCollision(Collision collision)
	{
		if(collision.collider is TerrainCollider) return; // terrain completely focused by navmesh

		Vector3 cumulativePenetrationImpulse = Vector3.zero;
		Vector3 cumulativeNormalBeforeSeparation = Vector3.zero;

		foreach(ContactPoint contact in collision.contacts)
		{
			Vector3 normal = contact.normal;
			// Mostly vertical normals (|y| > 0.9) are floor contacts and are skipped.
			if(Mathf.Abs(normal.y) > 0.9f) continue; // ignore floor

			normal.y = 0f;

			// Subtracts how far earlier contacts in this collision already pushed along this
			// normal, so overlapping contacts are not corrected twice.
			float normalBeforeSeparation = Vector3.Dot(normal, cumulativeNormalBeforeSeparation);

			// change status
			float penetration = (-contact.separation) - normalBeforeSeparation;
			if(penetration > 0f)
			{
				Contact col = new Contact();
				col.mNormal = contact.normal;
				col.mPenetration = penetration;
				mContacts.Add(col);

				mPosition += normal * penetration;

				cumulativePenetrationImpulse += (normal * Mathf.Min(1f, penetration * epsilon));
				cumulativeNormalBeforeSeparation += normal * penetration;
			 }			
		}

		mPose.position = mPosition;
	}

	float ApplyFrictionToSpeed(float speed, float friction, float dt)
	{
		float amount = Mathf.Abs(speed);
		if(amount > 0.01f)
		{
			// Friction shrinks the magnitude toward zero without flipping sign; e.g. -10 with
			// friction 50 and dt 0.02 gives -9, and speeds at or under 0.01 snap to 0 when
			// friction applies.
			float sign = speed / amount;
			speed = sign * Mathf.Max(0f, amount - friction * dt);
		}
		else if(Mathf.Abs(friction) > 0.01f)
		{
			speed = 0f;
		}
		return speed;
	}

	static public void Reset()
	{
		mReset = true;
	}
}
