/*
 * Pushes a scene's skybox, ambient light, fog and optional reflection cubemap into the global
 * RenderSettings on Start, and can put the earlier globals back. The first Apply snapshots the
 * current globals into the mOld fields, later Apply calls reuse that snapshot, and Fallback writes
 * it back.
 */
using UnityEngine;

public class AdditiveRenderSettings : MonoBehaviour
{
	public Material skybox;
	public Color ambient;
	public float ambientIntensity;

	public FogMode fogMode;
	public Color fogColor;
	public float fogDensity;
	public float fogStart;
	public float fogEnd;
	public Texture reflection;

	Material mOldSkybox;
	Color mOldAmbient;
	float mOldAmbientIntensity;
	FogMode mOldFogMode;
	Color mOldFogColor;
	float mOldFogDensity;
	float mOldFogStart;
	float mOldFogEnd;
	bool mOldFog;
	bool mCached;

	void Start ()
	{
		Apply();
	}

	void Cache()
	{
		mCached = true;
		mOldSkybox = RenderSettings.skybox;
		mOldAmbient = RenderSettings.ambientLight;
		mOldAmbientIntensity = RenderSettings.ambientIntensity;
		mOldFogMode = RenderSettings.fogMode;
		mOldFogColor = RenderSettings.fogColor;
		mOldFogDensity = RenderSettings.fogDensity;
		mOldFogStart = RenderSettings.fogStartDistance;
		mOldFogEnd = RenderSettings.fogEndDistance;
		mOldFog = RenderSettings.fog;
	}

	public void Apply()
	{
		// Only the first Apply caches, so Fallback returns to the values from before this
		// component first applied; Fallback before any Apply writes default field values.
		if( !mCached )
			Cache();

		RenderSettings.skybox = skybox;
		// Intensity is baked into the colour, e.g. ambient (0.5,0.5,0.5) with intensity 2 gives
		// (1,1,1); alpha is scaled too.
		RenderSettings.ambientLight = ambient * ambientIntensity;
		RenderSettings.ambientIntensity = 1; //tmp workaround.
		// Fog is enabled for Exponential and ExponentialSquared and disabled for Linear.
		RenderSettings.fog = (fogMode != FogMode.Linear);
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;

		if( reflection != null )
			Shader.SetGlobalTexture("_Cube", reflection);
	}

	public void Fallback()
	{
		RenderSettings.skybox = mOldSkybox;
		RenderSettings.ambientLight = mOldAmbient;
		RenderSettings.ambientIntensity = mOldAmbientIntensity;
		RenderSettings.fogMode = mOldFogMode;
		RenderSettings.fogColor = mOldFogColor;
		RenderSettings.fogDensity = mOldFogDensity;
		RenderSettings.fogStartDistance = mOldFogStart;
		RenderSettings.fogEndDistance = mOldFogEnd;
		RenderSettings.fog = mOldFog;
	}
}
