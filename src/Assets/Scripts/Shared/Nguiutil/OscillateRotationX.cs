using UnityEngine;

/// <summary>
/// Oscillation tween offsets the rotation of a target object as long as it's active.
/// </summary>

[ExecuteInEditMode]
public class OscillateRotationX : Oscillater
{
	protected override Vector3 CurrentValue() { return new Vector3(transform.localEulerAngles.x, 0, 0); }
	/// <summary>
	/// Y and z are forced to 0 on every apply, which discards any other rotation. X is not wrapped:
	/// 350 stays 350.
	/// </summary>
	protected override void Apply (Vector3 value) { transform.localEulerAngles = new Vector3(value.x, 0, 0); }

	static public OscillateRotationX Begin (GameObject go, float restingValue, float velocity)
	{
		return Begin<OscillateRotationX>(go, new Vector3(restingValue, 0, 0), new Vector3(velocity, 0, 0));
	}
}
