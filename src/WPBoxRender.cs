/*
 * At Start, creates a render texture of the configured size and depth, points mRenderTextureCam at
 * it, and shows it on the viewer UITexture. The camera's depth is set to -3.
 */
using UnityEngine;
using Instance;

public class WPBoxRender : MonoBehaviour
{

	public Camera mRenderTextureCam;

	private RenderTexture mRenderTexture;

	public Vector2 size = new Vector2(512f, 512f);

	public int depth = 16;

	private void Awake()
	{
	}

	// Use this for initialization
	void Start () 
	{
		viewer.color = Color.white;
		mRenderTextureCam.gameObject.SetActive(true);

		RectTransform rect = viewer.GetComponent<RectTransform>();
		// The size components are truncated to int; the defaults give 512×512 with a 16-bit depth
		// buffer.
		Init((int)size.x, (int)size.y, depth);
	}

	public void Init(int width, int height, int depth)
	{

		mRenderTexture = new RenderTexture(width, height, depth);
		mRenderTexture.autoGenerateMips = false;
		// HideAndDontSave keeps the texture out of the hierarchy and out of saved scenes.
		mRenderTexture.hideFlags = HideFlags.HideAndDontSave;
		mRenderTexture.name = "WPBoxRender";

		mRenderTextureCam.targetTexture = mRenderTexture;

		viewer.mainTexture = mRenderTexture;
		mRenderTextureCam.depth = -3f;
	}

	public RenderTexture GetTexture()
	{
		return mRenderTexture;
	}

	public UITexture viewer;
}
