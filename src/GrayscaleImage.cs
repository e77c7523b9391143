/*
 * Apply sets a shared target and attaches or re-enables the component on the main camera; each
 * frame the amount moves toward that target, or toward 0 after Unapply, and the component turns
 * itself off once back at 0.
 */
using UnityEngine;

// Post-process grayscale on the main camera; fades in to the applied amount while mEffective, out otherwise
public class GrayscaleImage : MonoBehaviour
{
    public static bool mEffective;

    private static float mTarget;
    private const float fadeTime = 0.5f;

    private float mAmount;

    public float amount { get { return mAmount; } }

    public static void Apply(float amount)
    {
        mTarget = Mathf.Clamp01(amount);
        mEffective = true;
        Camera cam = Camera.main;
        if (cam != null)
            NGUITools.AddMissingComponent<GrayscaleImage>(cam.gameObject).enabled = true;
    }

    public static void Unapply()
    {
        mEffective = false;
    }

    void Update()
    {
        float target = mEffective ? mTarget : 0f;
        // The step is deltaTime / 0.5, so a full 0 to 1 fade takes half a second.
        mAmount = Mathf.MoveTowards(mAmount, target, Time.deltaTime / fadeTime);
        if (!mEffective && mAmount <= 0f)
            enabled = false;
    }
}
