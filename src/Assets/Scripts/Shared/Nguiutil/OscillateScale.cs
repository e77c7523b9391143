using UnityEngine;

/// <summary>
/// Oscillation tween offsets the scale of a target object as long as it's active.
/// </summary>

[ExecuteInEditMode]
public class OscillateScale : Oscillater
{
	protected override Vector3 CurrentValue() { return transform.localScale; }
	/// <summary>
	/// Local scale, so the parent's scale multiplies the result.
	/// </summary>
	protected override void Apply (Vector3 value) { transform.localScale = value; }

	static public OscillateScale Begin (GameObject go, Vector3 restingValue, Vector3 velocity)
	{
		return Begin<OscillateScale>(go, restingValue, velocity);
	}
}
