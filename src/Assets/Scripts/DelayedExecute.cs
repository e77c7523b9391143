/*
 * Schedules deferred actions on a GameObject or on a script. Each public extension method builds
 * an iterator that waits through CoroutineUtils.Wait and then acts, and hands it to the object's
 * Append under a label that names the action. FadeAndDeactivate, ActivateAndFadeIn and
 * DelayedEnable first call Clear on the game object before scheduling their own work.
 */
using System.Collections;
using UnityEngine;

public static class ExtensionMethods
{
    public static void DelayedExecute(this GameObject go, float duration, Delegates.Void func)
    {
        // Only the iterator is created here; none of its body runs until whatever Append drives
        // advances it, so func fires after the wait, not during this call.
        go.Append(DelayedExecuteImpl(go, duration, func), "DelayedExecute");
    }

    static private IEnumerable DelayedExecuteImpl(GameObject go, float duration, Delegates.Void func)
    {
        yield return CoroutineUtils.Wait(duration);        
        func();
    }

    public static void DelayedDestroy(this GameObject go, float duration)
    {
        go.Append(DelayedDestroyImpl(go, duration), "DelayedDestroy");
    }

    static private IEnumerable DelayedDestroyImpl(GameObject go, float duration)
    {
        yield return CoroutineUtils.Wait(duration);
        // DestroyImmediate removes the object as soon as the wait ends, rather than at the end of
        // the frame.
        Object.DestroyImmediate(go);
    }

    public static void DelayedDeactivate(this GameObject go, float duration)
    {
        go.Append(DelayedDeactivateImpl(go, duration), "DelayedDeactivate");
    }

    static private IEnumerable DelayedDeactivateImpl(GameObject go, float duration)
    {
        yield return CoroutineUtils.Wait(duration);
        go.SetActive(false);
    }

    public static void FadeAndDeactivate(this GameObject go, float duration)
    {
        // Clear runs before the new fade is appended.
        go.Clear();
        go.Append(FadeAndDeactivateImpl(go, duration), "FadeAndDeactivate");
    }

    static private IEnumerable FadeAndDeactivateImpl(GameObject go, float duration)
    {
        // The alpha tween and the wait share one duration, so the object is deactivated at about
        // the moment it reaches alpha 0.
        TweenAlpha.Begin(go, duration, 0f);
        yield return CoroutineUtils.Wait(duration);
        go.SetActive(false);
    }

    public static void ActivateAndFadeIn(this GameObject go, float duration, float targetAlpha)
    {
        go.Clear();
        go.SetActive(true);
        TweenAlpha ta = go.GetComponent<TweenAlpha>();
        if (ta == null)
            ta = go.AddComponent<TweenAlpha>();
        // A TweenAlpha is added when missing so there is always one to reset. Resetting value to 0
        // before Begin makes the fade start fully transparent, even if the object was left
        // visible.
        ta.value = 0f;
        TweenAlpha.Begin(go, duration, targetAlpha);
    }

    public static void DelayedEnable(this MonoBehaviour script, float duration, bool enable)
    {
        // Clear acts on the script's whole game object, not only on this script.
        script.gameObject.Clear();
        script.gameObject.Append(DelayedEnableImpl(script, duration, enable), "DelayedEnable");
    }

    static private IEnumerable DelayedEnableImpl(MonoBehaviour script, float duration, bool enable)
    {
        yield return CoroutineUtils.Wait(duration);
        script.enabled = enable;
    }
}
