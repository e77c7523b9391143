/*
 * Requests the invisibility effect asynchronously and places the instance under the UI once it is
 * ready; Hide destroys both that instance and this HUD object.
 */
using UnityEngine;

public class AbilityInvisibilityHUD : MonoBehaviour
{
	private GameObject mFullScreenEffect;

	private void Start()
	{
		ABM.Prepare("effects", "ability_invisibility", OnEffectPrepared);
	}

	public void Hide()
	{
		if ((bool)mFullScreenEffect)
		{
			UnityEngine.Object.DestroyImmediate(mFullScreenEffect);
		}
		mFullScreenEffect = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnEffectPrepared(UnityEngine.Object data)
	{
		mFullScreenEffect = UnityEngine.Object.Instantiate(data as GameObject);
		UIEffect.SetParentRelation(mFullScreenEffect.transform, false);
	}
}
