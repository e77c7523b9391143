/*
 * Tweens any value reached through a getter and setter delegate, rather than a fixed component
 * property. UITweener calls OnUpdate with the current factor. Lerp turns that factor into a value
 * between startValue and endValue, and the value is written through the setter. The typed
 * subclasses fill in these fields in their Begin methods.
 */
using UnityEngine;
using System;

public class TweenGeneric<T> : UITweener
{
    protected Func<T> getter;
    protected Action<T> setter;
    protected T startValue = default(T);
    protected T endValue = default(T);


    // Tweened property value
    public T value
    {
        get
        {
            return getter == null ? default(T) : getter();
        }
        set
        {
            setter(value);
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Lerp(startValue, endValue, factor); }

    protected virtual T Lerp(T start, T end, float factor)
    {
        T result = default(T);

        // The branch is chosen by boxing default(T), which detects int, float, double, Vector2 and
        // Vector3. A string's default is null, so string needs the typeof check. Any other T
        // returns default(T).
        if (result is int)
        {
            // The cast truncates toward zero. For example, 0 to 10 at factor 0.55 gives 5.5, which
            // becomes 5.
            int calced = (int)Mathf.Lerp(Convert.ToInt32(start), Convert.ToInt32(end), factor);
            result = (T)Convert.ChangeType(calced, typeof(T));
        }
        else if (result is float)
        {
            float calced = Mathf.Lerp(Convert.ToSingle(start), Convert.ToSingle(end), factor);
            result = (T)Convert.ChangeType(calced, typeof(T));
        }
        else if (result is double)
        {
            // This is computed in double precision rather than with Mathf.Lerp, which works in
            // float. The factor is clamped to 0..1, as Mathf.Lerp does.
            double calced = Convert.ToDouble(start) + (Convert.ToDouble(end) - Convert.ToDouble(start)) * Mathf.Clamp01(factor);
            result = (T)Convert.ChangeType(calced, typeof(T));
        }
        else if (result is Vector2)
        {
            // T is Vector2 in this branch, so the ChangeType calls pass the values through
            // unchanged. The Vector3 branch below works the same way.
            Vector2 calced = Vector2.Lerp((Vector2)Convert.ChangeType(start, typeof(Vector2)), (Vector2)Convert.ChangeType(end, typeof(Vector2)), factor);
            result = (T)Convert.ChangeType(calced, typeof(T));
        }
        else if (result is Vector3)
        {
            Vector3 calced = Vector3.Lerp((Vector3)Convert.ChangeType(start, typeof(Vector3)), (Vector3)Convert.ChangeType(end, typeof(Vector3)), factor);
            result = (T)Convert.ChangeType(calced, typeof(T));
        }
        else if (typeof(T) == typeof(string))
        {
            // This branch is used only when both ends parse as integers. Otherwise it returns
            // null.
            int startInt;
            string s = Convert.ToString(start);
            if (!int.TryParse(s, out startInt))
            {
                return result;
            }

            int endInt;
            string e = Convert.ToString(end);
            if (!int.TryParse(e, out endInt))
            {
                return result;
            }

            // For example, start "0", end "100" and factor 0.25 give "25".
            int calced = (int)Mathf.Lerp(startInt, endInt, factor);
            result = (T)Convert.ChangeType(calced.ToString(), typeof(string));
        }

        return result;
    }

	/// <summary>
	/// Left empty, so the start stays as Begin captured it.
	/// </summary>
	public override void SetStartToCurrentValue () { }
	/// <summary>
	/// Writes endValue through the setter rather than storing the current value as the end.
	/// </summary>
	public override void SetEndToCurrentValue ()
    {
        if (setter != null) setter(endValue);
    }
}
