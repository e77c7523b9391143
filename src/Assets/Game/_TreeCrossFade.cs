/*
 * Fades a tree as the main camera gets close. At start each transparent material gets a per-tree
 * copy with a cross-fade crown shader, a noise texture and a wind flag. Each frame the renderer
 * switches to these copies within 30 units and back beyond that, setting their alpha from the
 * distance.
 */
using UnityEngine;

public class TreeCrossFade : MonoBehaviour
{
    static Shader mFadeShaderCrown;
    static Shader mFadeShaderTrunk;
    const float fadeThreshold = 30;
    const float minAlpha = 0.05f;
    const float minAlphaDistance = 5;

    MeshRenderer mRenderer;
    Material[] mCachedMaterials;
    Material[] mFadeMaterials;
    Camera mCamera;
    bool mReplaced = false;

    /// <summary>
    /// The shader is loaded once from Resources and shared by all instances through the static
    /// field.
    /// </summary>
    static Shader fadeShaderCrown
    {
        get
        {
            if (mFadeShaderCrown == null)
                mFadeShaderCrown = Resources.Load("Shaders/CrossfadeTreeCrown") as Shader;
            return mFadeShaderCrown;
        }
    }

    static Shader fadeShaderTrunk
    {
        get
        {
            if (mFadeShaderTrunk == null)
                mFadeShaderTrunk = Resources.Load("Shaders/CrossfadeTreeTrunk") as Shader;
            return mFadeShaderTrunk;
        }
    }

    void Start()
    {
        mCamera = Camera.main;
        mRenderer = GetComponent<MeshRenderer>();
        if (mRenderer)
        {
            mCachedMaterials = mRenderer.sharedMaterials;
            mFadeMaterials = new Material[mCachedMaterials.Length];
            for (int i = 0; i < mCachedMaterials.Length; ++i)
            {
                // Only materials whose shader name contains "Transparent" are copied; the rest go
                // into the fade array unchanged.
                bool hasAlpha = mCachedMaterials[i].shader.name.Contains("Transparent");
                if (hasAlpha)
                {
                    mFadeMaterials[i] = new Material(mCachedMaterials[i]);
                    mFadeMaterials[i].shader = fadeShaderCrown;
                    mFadeMaterials[i].SetTexture("_Noise", GameUtility.NoiseTexture());
                    mFadeMaterials[i].SetInt("_WindEffect", WindEffect.affecting ? 1 : 0);
                }
                else
                    mFadeMaterials[i] = mCachedMaterials[i];
            }
        }
    }

    void Update()
    {
        if (mRenderer)
        {
            // Viewport z is the distance in world units along the camera's forward axis.
            Vector3 local = mCamera.WorldToViewportPoint(transform.position);
            float alpha = 0;
            bool fade = local.z < fadeThreshold;
            if (fade)
            {
                // mReplaced makes the material swap happen once per crossing rather than every
                // frame.
                if (!mReplaced)
                {
                    mRenderer.sharedMaterials = mFadeMaterials;
                    mReplaced = true;
                }

                // Alpha rises linearly from 0.05 at 5 units to 1.0 at 30; at 17.5 units it is 0.95
                // * 0.5 + 0.05 = 0.525.
                if (local.z < minAlphaDistance)
                    alpha = minAlpha;
                else
                    alpha = 0.95f * (local.z - minAlphaDistance) / 25f + minAlpha;

                for (int i = 0; i < mFadeMaterials.Length; ++i)
                    mFadeMaterials[i].SetFloat("_Alpha", alpha);
            }
            else if (mReplaced)
            {
                // Beyond the threshold the original shared materials are restored.
                mRenderer.sharedMaterials = mCachedMaterials;
                mReplaced = false;
            }
        }
    }
}
