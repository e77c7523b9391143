/*
 * Starts a string tween from the getter's text, or from an empty string when there is no getter.
 * Lerp yields null unless both ends parse as integers.
 */
using UnityEngine;
using System;

public class TweenString : TweenGeneric<string>
{
	public static TweenString Begin(GameObject go, Func<string> getter, Action<string> setter, string target, float duration)
	{
		TweenString comp = Begin<TweenString>(go, duration);
        comp.getter = getter;
        comp.setter = setter;
        comp.startValue = getter == null ? string.Empty : getter();
        comp.endValue = target;

		if (duration <= 0.0f)
		{
			comp.Sample(1.0f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
