/*
 * Runs the whole camera image through a material built from shader, created in Start and destroyed
 * with the component.
 */
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
    public Shader shader;

    private Material mMaterial;

    void Start()
    {
        mMaterial = new Material(shader);
        // Keeps the runtime material out of the hierarchy and saved scenes.
        mMaterial.hideFlags = HideFlags.HideAndDontSave;
    }

    void OnDestroy()
    {
        DestroyImmediate(mMaterial);
        mMaterial = null;
    }

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, mMaterial);
    }
}
