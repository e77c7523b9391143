using UnityEngine;

/// <summary>
/// Oscillation tween offsets the rotation of a target object as long as it's active.
/// </summary>

[ExecuteInEditMode]
public class OscillateRotation : Oscillater
{
	/// <summary>
	/// DeltaAngle maps Euler angles from 0..360 to -180..180 (350 becomes -10), so values near zero
	/// do not jump by 360.
	/// </summary>
	protected override Vector3 CurrentValue() { Vector3 e = transform.localEulerAngles; return new Vector3(Mathf.DeltaAngle(0f, e.x), Mathf.DeltaAngle(0f, e.y), Mathf.DeltaAngle(0f, e.z)); }
	protected override void Apply (Vector3 value) { transform.localRotation = Quaternion.Euler(value); }

	static public OscillateRotation Begin (GameObject go, Vector3 restingValue, Vector3 velocity)
	{
		return Begin<OscillateRotation>(go, restingValue, velocity);
	}
}
