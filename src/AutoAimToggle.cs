/*
 * Each toggle flips auto-aim on the aiming controller and tweens this object's color to the active
 * or inactive color; clearing the UIButton's tween target leaves the color to that tween alone.
 */
using UnityEngine;

public class AutoAimToggle : MonoBehaviour 
{
	public AimingController		aiming;
	public Color				activeColor;
	public Color				inactiveColor;
	UISprite mSprite;

	public void OnToggle()
	{
		if (!mSprite) mSprite = GetComponent<UISprite>();

		GetComponent<UIButton>().tweenTarget = null;
		
		this.aiming.AutoAimEnabled = !this.aiming.AutoAimEnabled;
		
		TweenColor.Begin(this.gameObject, 0.1f, this.aiming.AutoAimEnabled ? this.activeColor : this.inactiveColor);
	}
}
