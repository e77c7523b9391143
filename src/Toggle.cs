/*
 * A checkbox whose value setter tints the tick bright green when on and translucent grey when off.
 * OnEnable resets the value to defaultOn each time the object is enabled, and OnClick flips it.
 */
using UnityEngine;

public class Toggle : MonoBehaviour
{
	private static readonly Color OffColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	private static readonly Color OnColor = new Color(0.05f, 1, 0.25f);
	
	public UISprite tick;
	public bool defaultOn;
	
	bool mValue;
	
	public bool value { get { return mValue; } set { mValue = value; tick.color = (value) ? OnColor : OffColor; } }

	void OnEnable()
	{
		value = defaultOn;
	}
	
	public void OnClick()
	{
		value = !value;
		
		tick.color = (value) ? OnColor : OffColor;
	}
}
