/*
 * Singleton that holds UI effects under its own transform. Play loads a named prefab from the
 * "uieffect" bundle, instantiates it as a child and can put it on layer 30; it returns null when
 * no instance exists or the prefab fails to load. SetPosition scales a position by its depth
 * relative to effectCamera. SetParentRelation moves an existing transform under this object on
 * layer 27 or 30.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour
{
	private const int Layer	= 30;
	private const int LayerOverlay = 27;
	
	private static UIEffect mInstance;

	public Camera effectCamera;
	
	public static UIEffect instance { get { return mInstance; } }

	private void Awake()
	{
		// Whichever instance wakes last becomes the singleton.
		mInstance = this;
	}
	
	private void OnDestroy()
	{
		mInstance = null;
	}
	
	private GameObject PlayImpl(string effect, bool disabled, bool setLayer)
	{
		GameObject eff = ABM.Load<GameObject>("uieffect", effect);
		GameObject p = null;

		if (eff != null)
		{
			p = Instantiate(eff) as GameObject;
			p.SetActive(!disabled);
			// Passing false keeps the prefab's local position, rotation and scale under the new
			// parent.
			p.transform.SetParent(transform, false);
			
			if (setLayer) GameUtility.RecursiveSetLayer(p.transform, Layer);
		}

		return p;
	}
	
	private void SetPositionImpl(GameObject effect, Vector3 screenPos, float internalDistance)
	{
		float fullDistance = effectCamera.transform.localPosition.z;
		// Ratio is 1 at depth 0 and 0 at the camera's z. Example: camera z -10 and
		// internalDistance -5 give (-5+10)/10 = 0.5, halving the position.
		float ratio = (internalDistance - fullDistance) / (0 - fullDistance);

		screenPos *= ratio;
		effect.transform.localPosition = screenPos;
	}
	
	public static GameObject Play(string effect, bool disabled = false, bool uiLayer = true)
	{
		if (mInstance)
		{
			return mInstance.PlayImpl(effect, disabled, uiLayer);
		}
		
		return null;
	}
	
	public static void SetPosition(GameObject effect, Vector3 screenPos, float internalDistance)
	{
		if (mInstance)
		{
			mInstance.SetPositionImpl(effect, screenPos, internalDistance);
		}
	}
	
	public static void SetParentRelation(Transform pose, bool overlay = false)
	{
		if (mInstance)
		{
            pose.SetParent(mInstance.transform, false);

            if (overlay)
            {
                GameUtility.RecursiveSetLayer(pose, LayerOverlay);
            }
            else
            {
                GameUtility.RecursiveSetLayer(pose, Layer);
            }
		}
	}
}
