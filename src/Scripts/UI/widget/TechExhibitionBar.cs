/*
 * Shows a bar that fades in over 0.3 seconds with a tank's localized name; Off hides it.
 */
using UnityEngine;

public class TechExhibitionBar : MonoBehaviour
{
	public UILabel label;

	public void On(TankTable.Data data)
	{
		gameObject.SetActive(true);
		TweenAlpha.Begin(gameObject,0.3f,1f);
		label.text = Localization2.GetBold(data.mNameKey);
	}

	public void Off ()
	{
		gameObject.SetActive(false);
	}
}
