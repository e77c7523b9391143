/*
 * Every live instance fades its texture toward a shared static target. SetIn and Lift set that
 * target and enable each instance. Update then moves the alpha by real frame time divided by
 * duration. A new instance starts at the current target with no fade.
 */
using UnityEngine;
using System.Collections.Generic;

// Blurred (depth of field) lobby background behind secondary panels: SetIn fades it in, Lift fades it out
public class Bokeh : MonoBehaviour
{
    public UITexture texture;
    public float duration = 0.3f;

    private static List<Bokeh> mInstances = new List<Bokeh>();
    private static bool mIn;

    private float mAmount;

    public static void SetIn()
    {
        mIn = true;
        foreach (Bokeh b in mInstances) b.enabled = true;
    }

    public static void Lift()
    {
        mIn = false;
        foreach (Bokeh b in mInstances) b.enabled = true;
    }

    void Awake()
    {
        mInstances.Add(this);
        mAmount = mIn ? 1f : 0f;
        Apply();
    }

    void OnDestroy()
    {
        mInstances.Remove(this);
    }

    void Update()
    {
        float target = mIn ? 1f : 0f;
        mAmount = duration > 0f ? Mathf.MoveTowards(mAmount, target, RealTime.deltaTime / duration) : target;
        Apply();
        // Disabled on arrival, so Update runs only while a fade is in progress.
        if (mAmount == target) enabled = false;
    }

    void Apply()
    {
        if (texture == null) return;
        texture.alpha = mAmount;
        texture.enabled = mAmount > 0f;
    }
}
