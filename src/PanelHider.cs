/*
 * Drives one UIHider layer for this panel. Show activates the object and re-shows the layer. Hide
 * starts the layer's hide, and `duration` seconds later Update disables or destroys the object,
 * depending on `function`.
 */
using UnityEngine;

public class PanelHider : MonoBehaviour
{
	public enum Function
    {
		Disable, Destroy
    }
	
	public Function function;
	public UIHider.Layer layer;
	public float duration = 1.0f;
	
	bool mHiding = false;
	float mHideTimer;
	
	private void Update()
    {
		if (mHiding)
		{
			mHideTimer += Time.deltaTime;
			
			if (mHideTimer > duration)
			{
				mHiding = false;
				if (function == Function.Disable)
				{
					gameObject.SetActive(false);
				}
				else if (function == Function.Destroy)
				{
					Destroy(gameObject);
				}
			}
		}
	}
	
	public void Show()
    {
		gameObject.SetActive(true);
		// The layer is hidden instantly before Show, so the show always starts from the hidden
		// state.
		UIHider.HideImmediately(layer, false);
		UIHider.Show(layer, false);
		// Cancels any pending disable or destroy left from an earlier Hide.
		mHiding = false;
	}
	
	public void Hide (bool includesLowerLayers = false)
	{
		UIHider.Hide(layer, includesLowerLayers);
		mHiding = true;
		mHideTimer = 0.0f;
	}
}
