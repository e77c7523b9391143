/*
 * Starts a Vector3 tween from the getter's value, or from the zero vector when there is no getter.
 * A duration of zero or less applies the target at once.
 */
using UnityEngine;
using System;

public class TweenVector3 : TweenGeneric<Vector3>
{
	public static TweenVector3 Begin(GameObject go, Func<Vector3> getter, Action<Vector3> setter, Vector3 target, float duration)
	{
		TweenVector3 comp = Begin<TweenVector3>(go, duration);
        comp.getter = getter;
        comp.setter = setter;
        comp.startValue = getter == null ? default(Vector3) : getter();
        comp.endValue = target;

		if (duration <= 0.0f)
		{
			comp.Sample(1.0f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
