/*
 * Before each cull, keeps a hidden helper camera in sync with this camera so it renders only
 * HighlightableObject.Layer over the main image. The helper is created on demand and destroyed
 * when this component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class HighlightingEffect : MonoBehaviour
{
	public Shader highlightingShader;
	
	GameObject mShaderCameraGO;
	Camera mShaderCamera;
	Camera mRefCam;

	void Awake()
	{
		mRefCam = GetComponent<Camera>();
	}

	void OnDisable()
	{
		if( mShaderCameraGO != null )
		{
			DestroyImmediate(mShaderCameraGO);
			mShaderCamera = null;
		}
	}

	void Start ()
	{
	}

	void OnPreCull()
	{
		if( !mShaderCameraGO )
		{
			mShaderCameraGO = new GameObject("HighlightingCamera", typeof(Camera));
			mShaderCameraGO.hideFlags = HideFlags.HideAndDontSave;
		}
			
		if( !mShaderCamera )
		{
			mShaderCamera = mShaderCameraGO.GetComponent<Camera>();
		}

		mShaderCamera.CopyFrom(mRefCam);
		mShaderCamera.cullingMask = 1 << HighlightableObject.Layer;
		mShaderCamera.rect = new Rect(0, 0, 1, 1);
		mShaderCamera.renderingPath = RenderingPath.UsePlayerSettings;
		mShaderCamera.hdr = false;
		mShaderCamera.useOcclusionCulling = false;
		mShaderCamera.backgroundColor = new Color(0, 0, 0, 0);
        // Clearing only depth and rendering at depth + 1 makes the helper draw after this camera,
        // over its colour output.
        mShaderCamera.clearFlags = CameraClearFlags.Depth;
		mShaderCamera.depth = mRefCam.depth + 1;
	}
}
