using UnityEngine;

/// <summary>
/// Put this script on each item inside of wheel hierarchy for the wheel to know what item is interacting with
/// </summary>
public class UIWheelInteractiveItem : UnityEngine.MonoBehaviour
{
	public bool propagating;

	UIWheel mOwner = null;
	
	UIWheel owner
	{
		get {
			if (mOwner == null)
			{
				// A match is cached. If none is found, the search repeats on every access.
				for (Transform t = base.transform.parent; t != null && mOwner == null; t = t.parent)
				{
					mOwner = t.GetComponent<UIWheel>();
				}
			}
			
			return mOwner;
		}
	}
	
	private void OnClick()
	{
		if (owner != null)
		{
			owner.SetFocus(this.transform);
		}
	}
	
	private void OnPress(bool value)
	{
		// Only propagating items forward press and drag, letting the wheel spin from them.
		if (propagating == false || owner == null) return;
		owner.OnPress(value);
	}
	
	private void OnDrag(Vector2 offset)
	{
		if (propagating == false || owner == null) return;
		owner.OnDrag(offset);
	}
}
