/*
 * Blits the camera image through a material made from shader, created on the first render and
 * destroyed on disable.
 */
using UnityEngine;

public class ImageEffect : MonoBehaviour {
	public Shader shader;

	Material mMaterial;

	void OnDisable() {
		if(mMaterial != null)
			DestroyImmediate(mMaterial);

		mMaterial = null;
	}

	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {

		// With no shader no material exists and nothing is blitted.
		if( mMaterial == null && shader != null)
		{
			mMaterial = new Material(shader);
		}

		if( mMaterial != null)
		{
			Graphics.Blit (source, destination, mMaterial);
		}
	}
}
