/*
 * Starts an int tween from the getter's current value, or from 0 when there is no getter. A
 * duration of zero or less applies the target at once.
 */
using UnityEngine;
using System;

public class TweenInt : TweenGeneric<int>
{
	public static TweenInt Begin(GameObject go, Func<int> getter, Action<int> setter, int target, float duration)
	{
		TweenInt comp = Begin<TweenInt>(go, duration);
        comp.getter = getter;
        comp.setter = setter;
        comp.startValue = getter == null ? 0 : getter();
        comp.endValue = target;

		if (duration <= 0.0f)
		{
			comp.Sample(1.0f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
