/*
 * Animates a tank's track textures and road wheels from its speed and turn rate. Setup must run
 * first. It finds the Tank on the parent, gives each track renderer its own material copy and adds
 * TrackTrail components. It disables this component unless track IK is on and the tank belongs to
 * the local player. Update then scrolls the tracks and spins the wheels at speeds derived each
 * frame.
 */
using UnityEngine;

public class TankAnimation : MonoBehaviour
{
	private const float trackRotatingCoeff = 0.108f;

	private const float wheelSpeedCoeff = 30f;

	private const float wheelRotatingCoeff = 4.5f;

	public Renderer leftTrack;

	public Renderer rightTrack;

	public Transform[] leftWheels;

	public Transform[] rightWheels;

	public bool trackIK = true;

	public float trackAscension = 0.2f;

	public float trackAscensionUpper = 0.1f;

	public float trackDescension = -0.15f;

	public bool trackTrail = true;

	public float trailWidth;

	public Material trailMaterial;

	public float trackSpeedCoeff = 0.13f;

	private TankLOD mLOD;

	private Vector3 mLastPosition;

	private Tank mTank;

	private float mLeftTrackOffset;

	private float mLeftTrackSpeed;

	private float mRightTrackOffset;

	private float mRightTrackSpeed;

	private float mLeftWheelSpeed;

	private float mLeftWheelRotation;

	private float mRightWheelSpeed;

	private float mRightWheelRotation;

	/// <summary>
	/// Adds a TankLOD to this GameObject the first time the property is read.
	/// </summary>
	public TankLOD LOD
	{
		get
		{
			if (!mLOD)
			{
				mLOD = base.gameObject.AddComponent<TankLOD>();
			}
			return mLOD;
		}
	}

	public void Setup()
	{
		if ((bool)base.transform.parent)
		{
			mTank = base.transform.parent.GetComponent<Tank>();
		}
		if ((bool)leftTrack)
		{
			// The copy makes the offsets that Update writes through sharedMaterial move only this
			// tank's tracks.
			leftTrack.material = new Material(leftTrack.sharedMaterial);
		}
		if ((bool)rightTrack)
		{
			rightTrack.material = new Material(rightTrack.sharedMaterial);
		}
		if (!trackIK || !(bool)mTank || !mTank.player.isLocalPlayer)
		{
			base.enabled = false;
		}
		if (trackTrail && (bool)mTank)
		{
			if ((bool)leftTrack)
			{
				TrackTrail leftTrail = leftTrack.gameObject.AddComponent<TrackTrail>();
				leftTrail.Set(this);
			}
			if ((bool)rightTrack)
			{
				TrackTrail rightTrail = rightTrack.gameObject.AddComponent<TrackTrail>();
				rightTrail.Set(this);
			}
		}
	}

	private void Update()
	{
		if ((bool)mTank)
		{
			float speed = mTank.GetSpeed();
			float rotatingSpeed = mTank.GetRotatingSpeed();
			// Turning adds to one side and subtracts from the other. With the default coefficient,
			// speed 10 and rotating speed 2, the left track scrolls at 1.3 + 0.216 = 1.516 and the
			// right at 1.084. The wheels turn at 309 and 291 degrees per second.
			mLeftTrackSpeed = (mRightTrackSpeed = speed * trackSpeedCoeff);
			mLeftWheelSpeed = (mRightWheelSpeed = speed * wheelSpeedCoeff);
			mLeftTrackSpeed += rotatingSpeed * trackRotatingCoeff;
			mRightTrackSpeed -= rotatingSpeed * trackRotatingCoeff;
			mLeftWheelSpeed += rotatingSpeed * wheelRotatingCoeff;
			mRightWheelSpeed -= rotatingSpeed * wheelRotatingCoeff;
		}
		mLeftTrackOffset += Time.deltaTime * mLeftTrackSpeed;
		mRightTrackOffset += Time.deltaTime * mRightTrackSpeed;
		// The remainder keeps each texture offset between -1 and 1 instead of growing without
		// bound.
		mLeftTrackOffset %= 1f;
		mRightTrackOffset %= 1f;
		if (leftTrack != null)
		{
			leftTrack.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(mLeftTrackOffset, 0f));
		}
		if (rightTrack != null)
		{
			rightTrack.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(mRightTrackOffset, 0f));
		}
		mLeftWheelRotation += Time.deltaTime * mLeftWheelSpeed;
		mRightWheelRotation += Time.deltaTime * mRightWheelSpeed;
		MathU.Angle.Round(mLeftWheelRotation);
		MathU.Angle.Round(mRightWheelRotation);
		if (leftWheels != null)
		{
			foreach (Transform wheel in leftWheels)
			{
				wheel.localRotation = Quaternion.AngleAxis(mLeftWheelRotation, Vector3.right);
			}
		}
		if (rightWheels != null)
		{
			foreach (Transform wheel in rightWheels)
			{
				wheel.localRotation = Quaternion.AngleAxis(mRightWheelRotation, Vector3.right);
			}
		}
	}
}
