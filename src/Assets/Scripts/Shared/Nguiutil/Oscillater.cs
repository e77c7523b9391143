/*
 * Subclasses supply CurrentValue and Apply. SetTarget, AddVelocity and Begin wake the spring and
 * enable the component, and Update integrates it in small substeps and applies the value. Once it
 * settles, unless nonstop is set, End snaps it to the target and disables the component.
 */
using UnityEngine;

/// <summary>
/// Damped spring that drives a Vector3 (position, rotation or scale) towards a resting value.
/// </summary>

public abstract class Oscillater : MonoBehaviour
{
	/// <summary>
	/// Caps each integration substep at 1/120 s so that long frames stay stable; a 0.05 s frame
	/// runs about six substeps.
	/// </summary>
	const float maxStep = 1f / 120f;

	public float strength = 500f;
	public float tightness = 20f;

	Vector3 mValue;
	Vector3 mTarget;
	Vector3 mVelocity;
	bool mPlaying;
	bool mNonStop;

	protected abstract Vector3 CurrentValue ();
	protected abstract void Apply (Vector3 value);

	public bool playing { get { return mPlaying && enabled; } }

	public Vector3 GetTarget () { return mTarget; }

	public void SetTarget (Vector3 target) { Wake(); mTarget = target; }

	public void SetNonStop (bool nonStop) { mNonStop = nonStop; }

	public void AddVelocity (Vector3 velocity) { Wake(); mVelocity += velocity; }

	public void Begin (Vector3 restingValue, Vector3 velocity)
	{
		Wake();
		mValue = CurrentValue();
		mTarget = restingValue;
		mVelocity += velocity;
	}

	static protected T Begin<T> (GameObject go, Vector3 restingValue, Vector3 velocity) where T : Oscillater
	{
		T osc = go.GetComponent<T>();
		if (osc == null) osc = go.AddComponent<T>();
		osc.Begin(restingValue, velocity);
		return osc;
	}

	public void End (bool snapToTarget)
	{
		if (snapToTarget && mPlaying)
		{
			mValue = mTarget;
			Apply(mValue);
		}
		mVelocity = Vector3.zero;
		mPlaying = false;
		enabled = false;
	}

	/// <summary>
	/// A sleeping or disabled spring rereads the value and drops its velocity; the target is reset
	/// to the value only when it was not playing.
	/// </summary>
	void Wake ()
	{
		if (!playing)
		{
			mValue = CurrentValue();
			if (!mPlaying) mTarget = mValue;
			mVelocity = Vector3.zero;
			mPlaying = true;
		}
		enabled = true;
	}

	void Update ()
	{
		if (!mPlaying) Wake();

		float dt = RealTime.deltaTime;
		while (dt > 0f)
		{
			float step = Mathf.Min(dt, maxStep);
			dt -= step;
			mVelocity += (strength * (mTarget - mValue) - tightness * mVelocity) * step;
			mValue += mVelocity * step;
		}

		// The thresholds are squared: settled means nearer than 0.001 to the target and slower
		// than 0.01.
		if (!mNonStop && (mTarget - mValue).sqrMagnitude < 1e-6f && mVelocity.sqrMagnitude < 1e-4f)
		{
			End(true);
			return;
		}
		Apply(mValue);
	}
}
