/*
 * Attached to a camera, it refills its own render texture after each render of that camera by
 * blitting its material with no source texture. Setup must run first, because OnPostRender does
 * nothing while the material or texture is missing. OnDisable destroys the material and releases
 * the texture.
 */
using UnityEngine;

public class DoFParameterize : MonoBehaviour 
{
    private Material mMaterial;
    private RenderTexture mTargetTexture;

    public RenderTexture texture { get { return mTargetTexture; } }

    void OnDisable()
    {
        if (mMaterial)
        {
            Destroy(mMaterial);
        }
        mMaterial = null;

        if (mTargetTexture)
        {
            mTargetTexture.Release();
        }
        mTargetTexture = null;
    }

    public void Setup(Shader shader, int width, int height)
    {
        mMaterial = new Material(shader);
        mTargetTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
    }

    void OnPostRender()
    {
        if (mMaterial && mTargetTexture)
        {
            mTargetTexture.DiscardContents();
            Graphics.Blit(null, mTargetTexture, mMaterial);
        }
    }
}
