/*
 * Starts a float tween from the getter's current value, or from 0 when there is no getter. A
 * duration of zero or less applies the target at once and disables the component.
 */
using UnityEngine;
using System;

public class TweenFloat : TweenGeneric<float>
{
	public static TweenFloat Begin(GameObject go, Func<float> getter, Action<float> setter, float target, float duration)
	{
		TweenFloat comp = Begin<TweenFloat>(go, duration);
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
