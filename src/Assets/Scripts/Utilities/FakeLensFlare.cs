/*
 * Fakes a glint on a host surface. UpdateHost places the flare at an offset along the host's
 * scaled local Y. It takes the half vector between the view direction from eyePos and lightDir,
 * then maps its dot with the surface normal through two thresholds to cubed alpha values for the
 * bloom and horizontal widgets.
 */
using UnityEngine;

public class FakeLensFlare : MonoBehaviour
{
    public Vector3 eyePos;
    public Vector3 lightDir;
    public float threshold0;
    public float threshold1;

    public float intensity0;
    public float intensity1;

    public float offset;
    public float stretch;

    public UIWidget bloom;
    public UIWidget horizontal;

    private UIWidget mWidget;
    private Transform mPose;

    void Awake()
    {
        mPose = transform;
    }

    public void UpdateHost(Vector3 position, Vector3 localY, float scaleY, Vector3 normal)
    {
        Vector3 flarePos = position + localY * offset * scaleY;
        Vector3 viewZ;
        {
            Vector3 viewZunnormalized = eyePos - flarePos;
            viewZ = viewZunnormalized.normalized;
        }
        Vector3 halfVector;
        {
            Vector3 sum = viewZ + lightDir;
            halfVector = sum.normalized;
        }
        float dot = Vector3.Dot(normal, halfVector);
        // Values at or below the threshold give 0 and a dot of 1 gives 1: threshold0 0.9 and dot
        // 0.95 give 0.5, which is 0.125 after cubing.
        float lighten = (Mathf.Clamp(dot, threshold0, 1f) - threshold0) / (1f - threshold0);
        float flare = (Mathf.Clamp(dot, threshold1, 1f) - threshold1) / (1f - threshold1);
        lighten = lighten * lighten * lighten;
        flare = flare * flare * flare;

        bloom.alpha = intensity0 * lighten;
        horizontal.alpha = intensity1 * flare;

        // Counter-rotates against the bloom panel so the flare keeps a fixed orientation on
        // screen.
        mPose.localRotation = Quaternion.Inverse(bloom.panel.cachedTransform.localRotation);
        mPose.localPosition = flarePos;
        // Scale grows linearly with depth: z 0 gives 1 and z 1000 gives 2. The horizontal axis is
        // then widened by flare times stretch.
        Vector3 scale = Vector3.one * (flarePos.z + 1000) / 1000f;
        scale.x *= (1f + flare * stretch);
        mPose.localScale = scale;
    }
}
