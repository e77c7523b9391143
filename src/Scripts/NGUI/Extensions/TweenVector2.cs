/*
 * Starts a Vector2 tween from the getter's value, or from the zero vector when there is no getter.
 * A duration of zero or less applies the target at once.
 */
using UnityEngine;
using System;

public class TweenVector2 : TweenGeneric<Vector2>
{
	public static TweenVector2 Begin(GameObject go, Func<Vector2> getter, Action<Vector2> setter, Vector2 target, float duration)
	{
		TweenVector2 comp = Begin<TweenVector2>(go, duration);
        comp.getter = getter;
        comp.setter = setter;
        comp.startValue = getter == null ? default(Vector2) : getter();
        comp.endValue = target;

		if (duration <= 0.0f)
		{
			comp.Sample(1.0f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
