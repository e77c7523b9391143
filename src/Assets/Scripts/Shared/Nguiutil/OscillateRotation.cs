using UnityEngine;

/// <summary>
/// Oscillation tween offsets the rotation of a target object as long as it's active.
/// </summary>

[ExecuteInEditMode]
public class OscillateRotation : Oscillater
{
	private Vector3 mAxis1 = Vector3.zero;
	private Vector3 mAxis2 = Vector3.zero;
	private Quaternion mInitialRotation = Quaternion.identity;

	protected override Vector3 CurrentValue() { mInitialRotation = transform.localRotation; return Vector3.zero; }
	protected override void Apply (Vector3 value) { transform.localRotation = 
		mInitialRotation * Quaternion.AngleAxis(value.x, mAxis1) 
		* Quaternion.AngleAxis(value.y, mAxis2); }

	static public OscillateRotation Begin (GameObject go, Vector3 restingValue, Vector3 velocity)
	{
		return Begin<OscillateRotation>(go, restingValue, velocity);
	}
}
