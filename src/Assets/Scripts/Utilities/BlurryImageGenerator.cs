/*
 * Renders a copy of a reference camera into a small buffer and blurs it over several frames with
 * separable passes. It then shows the result on a UITexture through a depth-of-field composite
 * material. OnEnable builds four render textures, a hidden child camera, two blur materials and a
 * DoFParameterize on that camera. OnDisable frees them all, so every enable starts from scratch.
 * Update advances a state machine up to iterationPerFrame steps per frame: render, first blur
 * pass, later passes alternating between mBlurred0 and mBlurred1, and finally a vertical pass into
 * mBlurredFinal.
 */
using UnityEngine;

public class BlurryImageGenerator : MonoBehaviour
{
    public Camera refCamera;
    public int frameBufferHeight;
    public Shader blurShaderFirstPass;
    public Shader blurShaderLaterPass;
    public Shader dofParameterizeShader;
    public Shader dofCompositeShader;
    public float sigma;
    public float step;
    public int iterations;
    public int iterationPerFrame;

    public UITexture textureOutput;

    private RenderTexture mFrameBuffer;
    private RenderTexture mBlurred0;
    private RenderTexture mBlurred1;
    private RenderTexture mBlurredFinal;

    private Camera mCamera;
    private Transform mCameraPose;
    private Transform mRefCameraPose;
    private Material mBlurMaterialFirst;
    private Material mBlurMaterialLater;
    private Material mDoFCompositeMaterial;
    private DoFParameterize mDoFParameterize;

    private enum State
    {
        Frame = 0,
        BlurPass,
        Count,
    }

    /// <summary>
    /// 0 renders the frame, 1 runs the first-pass shader, and higher values count later blur passes
    /// up to BlurPass + iterations - 1.
    /// </summary>
    private int mState = (int)State.Frame;

    void OnEnable()
    {
        mRefCameraPose = refCamera.transform;
        float aspectRatio = (float)refCamera.pixelWidth / (float)refCamera.pixelHeight;
        // The width keeps the reference camera's aspect: a 1920x1080 camera with frameBufferHeight
        // 270 gives 480 x 270.
        int width = (int)(aspectRatio * frameBufferHeight);
        // Only the frame buffer gets a 16-bit depth buffer, because the camera draws geometry into
        // it; the other three are targets for full-screen blits only.
        mFrameBuffer = new RenderTexture(width, frameBufferHeight, 16, RenderTextureFormat.ARGB32);
        mBlurred0 = new RenderTexture(width, frameBufferHeight, 0, RenderTextureFormat.ARGB32);
        mBlurred1 = new RenderTexture(width, frameBufferHeight, 0, RenderTextureFormat.ARGB32);
        mBlurredFinal = new RenderTexture(width, frameBufferHeight, 0, RenderTextureFormat.ARGB32);

        mCamera = new GameObject("_Camera", typeof(Camera)).GetComponent<Camera>();
        mCameraPose = mCamera.transform;
        mCameraPose.SetParent(transform, false);
        mCamera.CopyFrom(refCamera);
        // Disabled so it renders only when Update calls Render, not every frame.
        mCamera.enabled = false;
        mCamera.targetTexture = mFrameBuffer;
        mCamera.depthTextureMode = DepthTextureMode.Depth;
        
        // Two weights, the center tap and one neighbor tap at distance 1, for a three-tap kernel.
        Vector2 blurWeight = new Vector2(MathU.GaussianWeight(0f, sigma), MathU.GaussianWeight(1f, sigma));
        // Dividing by center plus both neighbors makes the three taps sum to 1: weights (0.4, 0.2)
        // become (0.5, 0.25).
        blurWeight /= blurWeight.x + blurWeight.y + blurWeight.y;
        mBlurMaterialFirst = new Material(blurShaderFirstPass);
        mBlurMaterialFirst.SetVector("Weight", blurWeight);
        mBlurMaterialLater = new Material(blurShaderLaterPass);
        mBlurMaterialLater.SetVector("Weight", blurWeight);

        mState = (int)State.Frame;

        // Placed on the hidden camera so that its OnPostRender fills the parameter texture right
        // after each mCamera.Render call.
        mDoFParameterize = mCamera.gameObject.AddComponent<DoFParameterize>();
        mDoFParameterize.Setup(dofParameterizeShader, width, frameBufferHeight);

        if (textureOutput)
        {
            mDoFCompositeMaterial = new Material(dofCompositeShader);
            textureOutput.material = mDoFCompositeMaterial;

            // The first pass reads the parameter texture only when an output widget exists.
            mBlurMaterialFirst.SetTexture("_Parameter", mDoFParameterize.texture);
        }
    }

    void OnDisable()
    {
        mFrameBuffer.Release();
        mFrameBuffer = null;
        mBlurred0.Release();
        mBlurred0 = null;
        mBlurred1.Release();
        mBlurred1 = null;
        mBlurredFinal.Release();
        mBlurredFinal = null;

        DestroyImmediate(mCamera.gameObject);
        mCamera = null;
        mCameraPose = null;

        if (mBlurMaterialFirst != null)
        {
            DestroyImmediate(mBlurMaterialFirst);
        }
        mBlurMaterialFirst = null;

        if (mBlurMaterialLater != null)
        {
            DestroyImmediate(mBlurMaterialLater);
        }
        mBlurMaterialLater = null;

        if (mDoFCompositeMaterial != null)
        {
            DestroyImmediate(mDoFCompositeMaterial);
        }
        mDoFCompositeMaterial = null;
    }

    void Update()
    {
        for (int i = 0; i < iterationPerFrame; ++i)
        {
            if (mState == (int)State.Frame)
            {
                // Copies the reference camera's world rotation and position into this camera's
                // local pose.
                mCameraPose.localRotation = mRefCameraPose.rotation;
                mCameraPose.localPosition = mRefCameraPose.position;
                mCamera.Render();
            }
            else if (mState == (int)State.BlurPass)
            {
                mBlurred0.DiscardContents();
                mBlurMaterialFirst.SetVector("Offset", new Vector2(step, 0f));
                Graphics.Blit(mFrameBuffer, mBlurred0, mBlurMaterialFirst);
            }
            else
            {
                mBlurred0.DiscardContents();
                mBlurMaterialLater.SetVector("Offset", new Vector2(step, 0f));
                Graphics.Blit(mBlurred1, mBlurred0, mBlurMaterialLater);
            }

            // With iterations 3 the final vertical pass runs in state 3, so a full cycle takes
            // four steps: render, first pass, then two later passes. With iterationPerFrame 4, one
            // frame completes it.
            if (mState == (int)State.BlurPass + iterations - 1)
            {
                mBlurredFinal.DiscardContents();
                mBlurMaterialLater.SetVector("Offset", new Vector2(0f, step));
                Graphics.Blit(mBlurred0, mBlurredFinal, mBlurMaterialLater);

                if (textureOutput)
                {
                    textureOutput.material.SetTexture("_Parameter", mDoFParameterize.texture);
                    textureOutput.mainTexture = mBlurredFinal;
                }

                mState = (int)State.Frame;
                // Leaves the loop after publishing, so a new cycle starts next frame even if steps
                // remain.
                break;
            }
            else
            {
                // Non-final steps write the vertical pass to mBlurred1, which the next later pass
                // reads as its source.
                mBlurred1.DiscardContents();
                mBlurMaterialLater.SetVector("Offset", new Vector2(0f, step));
                Graphics.Blit(mBlurred0, mBlurred1, mBlurMaterialLater);
                ++mState;
            }
        }
    }
}
