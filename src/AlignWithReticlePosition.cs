/*
 * Moves this object to the raised unscoped position, and to the origin when a Scope event reports
 * true; it starts unscoped.
 */
using UnityEngine;

public class AlignWithReticlePosition : MonoBehaviour 
{
	static readonly Vector3	unscopedPosition = new Vector3(0.0f, 115.2f, 0.0f);
	static readonly Vector3	scopedPosition = new Vector3(0.0f, 0.0f, 0.0f);

	void Awake()
	{
		Events.Subscribe<bool>(EventEnum.Scope, OnScope);
		OnScope(false);
	}

	void OnScope(bool value)
	{
		this.transform.localPosition = value ? scopedPosition : unscopedPosition;
	}
}
