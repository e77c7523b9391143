/*
 * Sets global fog to on for this camera's render only, restoring the previous flag afterwards.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FogSetting : MonoBehaviour {
	public bool on;
	bool previousFogState;

	void OnPreRender () {
		previousFogState = RenderSettings.fog;
		RenderSettings.fog = on;
	}

	void OnPostRender()
	{
		RenderSettings.fog = previousFogState;
	}
}
