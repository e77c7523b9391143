/*
 * Moves its transform in a straight line at the constant velocity given to Set, advancing the
 * local position every frame by RealTime.deltaTime.
 */
using UnityEngine;

public class EnergyShell : MonoBehaviour
{
	Vector3 mPosition;
	Vector3 mVelocity;
	Transform mPose;

	void Update()
	{
		mPosition += mVelocity * RealTime.deltaTime;
		mPose.localPosition = mPosition;
	}

	public void Set(float radius, Vector3 position, Vector3 direction, float speed)
	{
		mPose = transform;
		mPosition = position;
		mVelocity = direction * speed;
		mPose.localPosition = mPosition;
	}
}
