/*
 * Gathers the Begin factories of the typed tweens in one class, each forwarding its arguments
 * unchanged to that tween type's own Begin. Only the float and Vector3 overloads are extension
 * methods on GameObject. The others must be called as NGUITweenerExtension.Begin(go, ...). The
 * overload is chosen from the types of the getter, setter and target.
 */
using UnityEngine;
using System;

public static class NGUITweenerExtension
{
    public static TweenInt Begin(GameObject go, Func<int> getter, Action<int> setter, int target, float duration)
    {
        return TweenInt.Begin(go, getter, setter, target, duration);
    }

    public static TweenFloat Begin(this GameObject go, Func<float> getter, Action<float> setter, float target, float duration)
    {
        return TweenFloat.Begin(go, getter, setter, target, duration);
    }

    public static TweenDouble Begin(GameObject go, Func<double> getter, Action<double> setter, double target, float duration)
    {
        return TweenDouble.Begin(go, getter, setter, target, duration);
    }

    public static TweenVector2 Begin(GameObject go, Func<Vector2> getter, Action<Vector2> setter, Vector2 target, float duration)
    {
        return TweenVector2.Begin(go, getter, setter, target, duration);
    }

    public static TweenVector3 Begin(this GameObject go, Func<Vector3> getter, Action<Vector3> setter, Vector3 target, float duration)
    {
        return TweenVector3.Begin(go, getter, setter, target, duration);
    }

    public static TweenString Begin(GameObject go, Func<string> getter, Action<string> setter, string target, float duration)
    {
        return TweenString.Begin(go, getter, setter, target, duration);
    }
}
