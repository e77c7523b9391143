/*
 * On enable, makes the widget pixel-perfect, then scales its size by FixedScreen.height /
 * Screen.height times scale. For example, 720 over 1440 halves the size, with truncation to int.
 */
using UnityEngine;

public class PixelPerfectSprite : MonoBehaviour
{
	public float scale = 1.0f;

	void OnEnable ()
	{
		Snap();
	}
	
	void Snap ()
	{
		float pixelSize = (float)FixedScreen.height / (float)Screen.height;
		pixelSize *= scale;

		UIWidget w = GetComponent<UIWidget>();

		if (w)
		{
	        w.MakePixelPerfect();
			w.width = (int)(w.width * pixelSize);
			w.height = (int)(w.height * pixelSize);
		}
	}
}
