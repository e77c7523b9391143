using UnityEngine;

/// <summary>
/// Oscillation tween offsets the position of a target object as long as it's active.
/// </summary>

[ExecuteInEditMode]
public class OscillatePosition : Oscillater
{
	/// <summary>
	/// Local position, so the oscillation is relative to the parent.
	/// </summary>
	protected override Vector3 CurrentValue() { return transform.localPosition; }
	/// <summary>
	/// With ExecuteInEditMode, this can also move objects in the editor.
	/// </summary>
	protected override void Apply (Vector3 value) { transform.localPosition = value; }

	static public OscillatePosition Begin (GameObject go, Vector3 restingValue, Vector3 velocity)
	{
		return Begin<OscillatePosition>(go, restingValue, velocity);
	}
}
