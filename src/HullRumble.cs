/*
 * Rocks a tank hull about its X axis using an OscillateRotationX spring, added on the first Update
 * to the hull of the parent's Tank. A pending collision impulse becomes a capped kick with a
 * stiffer spring. Otherwise, every sampleInterval, the hull is kicked by how far the tank's up
 * vector pitched since the last sample. Random kicks are added while the tank keeps moving.
 */
using UnityEngine;

public class HullRumble : MonoBehaviour
{
	private const float Multiplier = 18f;

	private const float collisionIntensity = -1f;

	private const float CollisionCap = 150f;

	public float Strength = 148f;

	public float Tightness = 5.9f;

	public float sampleInterval = 0.2f;

	public float intensity = -3f;

	public float threshold = 1f;

	public float cap = 10f;

	public float collisionStrength = 340f;

	public float collisionTightness = 15.7f;

	public Vector2 randomRumbleInterval = new Vector2(0.1f, 2.5f);

	public Vector2 randomRumbleIntensity = new Vector2(-1.7f, 1.7f);

	private Tank mTank;

	private OscillateRotationX mOscillater;

	private float mTimer;

	private float mIdleTimer;

	private Vector3 mUpVector = Vector3.up;

	private void Update()
	{
		if (!(mOscillater != null) && (bool)base.transform.parent)
		{
			mTank = base.transform.parent.GetComponent<Tank>();
			if ((bool)mTank && (bool)mTank.hull)
			{
				mOscillater = mTank.hull.gameObject.AddComponent<OscillateRotationX>();
				mOscillater.SetNonStop(true);
				mOscillater.strength = Strength;
				mOscillater.tightness = Tightness;
				ResetRandomTimer();
			}
		}
		if (!mTank || !mOscillater)
		{
			return;
		}
		float impulse = mTank.GetImpulse() * Multiplier;
		if (Mathf.Abs(impulse) > 0.1f)
		{
			// The impulse is scaled by 18 and negated: an impulse of 10 becomes -180, which is
			// capped to -150.
			float kick = impulse * collisionIntensity;
			if (Mathf.Abs(kick) > CollisionCap)
			{
				kick = CollisionCap * Mathf.Sign(kick);
			}
			mOscillater.AddVelocity(new Vector3(kick, 0f, 0f));
			// Zeroing the impulse keeps it from kicking again next frame. The 3-second timer
			// delays slope sampling, which can reset the spring to the base values.
			mTank.SetImpulse(0f);
			mOscillater.strength = collisionStrength;
			mOscillater.tightness = collisionTightness;
			mTimer = 3f;
			mIdleTimer = 1f;
			return;
		}
		mTimer -= Time.deltaTime;
		// The random-rumble countdown only advances while |speed| is above 1.
		if (Mathf.Abs(mTank.GetSpeed()) > 1f)
		{
			mIdleTimer -= Time.deltaTime;
		}
		if (mTimer < 0f)
		{
			mTimer = sampleInterval;
			Vector3 up = mTank.transform.up;
			float angle = MathU.Angle.AroundAxis(up, mUpVector, Vector3.right);
			float magnitude = Mathf.Abs(angle);
			if (magnitude > threshold)
			{
				magnitude = Mathf.Clamp(magnitude, 0f, cap);
				// Only the excess over threshold becomes velocity: with angle 4, threshold 1 and
				// intensity -3, the kick is (4 - 1) × -3 = -9.
				float velocity = Mathf.Sign(angle) * magnitude - threshold;
				velocity *= intensity;
				mOscillater.AddVelocity(new Vector3(velocity, 0f, 0f));
				ResetOscillater();
				ResetRandomTimer();
			}
			mUpVector = up;
		}
		if (mIdleTimer < 0f)
		{
			ResetOscillater();
			ResetRandomTimer();
			mOscillater.AddVelocity(new Vector3(Random.Range(randomRumbleIntensity.x, randomRumbleIntensity.y), 0f, 0f));
			mIdleTimer = 0f;
		}
	}

	private void ResetRandomTimer()
	{
		mIdleTimer = Random.Range(randomRumbleInterval.x, randomRumbleInterval.y);
	}

	private void ResetOscillater()
	{
		mOscillater.strength = Strength;
		mOscillater.tightness = Tightness;
	}
}
