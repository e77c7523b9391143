/*
 * On Start, scales this object uniformly so one grid item fits the screen width minus a margin on
 * each side, capped at maxWidth. It can also shift the object vertically to make up for the
 * changed height, and then offset it horizontally when isAnchorGridPos is set.
 */
using UnityEngine;

public class GridScaler : MonoBehaviour
{
	public enum Type { Left, Right }
	
	[Header("Grid Scale")]
	public int maxWidth;
	public int margin;
	public UIWidget gridItem;
	public bool defaultModifyHeight = true;
	
	[Header("Grid Position")]
	public bool isAnchorGridPos = false;
	public Type type;
	public float distance = 0.0f;
	
	void Start ()
	{
		Scale();
		
		if (isAnchorGridPos)
		{
			AnchorGridPosition();
		}
	}
	
	void Scale ()
	{
		int wid = FixedScreen.width - margin * 2;
		wid = Mathf.Min(maxWidth, wid);
		// Example: FixedScreen.width 720 and margin 20 give 680, capped by maxWidth 600 to 600;
		// with gridItem.width 300 the scale is 2.
		float scale = (float)wid / gridItem.width;
		// Scale is zero or negative when the screen is narrower than twice the margin, or when
		// maxWidth is not positive; the fallback then uses screen width over maxWidth.
		if (scale <= 0f) scale = (float)FixedScreen.width / maxWidth;

		transform.localScale = Vector3.one * scale;
		
		if (defaultModifyHeight)
		{
			// Half of the height gained or lost. With height 100 and scale 2 this gives
			// 0.5*(100-200) = -50.
			float pix = 0.5f * (gridItem.height - scale * gridItem.height);

			Vector3 pos = transform.localPosition;
			pos.y += pix;
			transform.localPosition = pos;
		}
	}
	
	void AnchorGridPosition ()
	{
		Vector3 pos = transform.localPosition;

		int wid = FixedScreen.width - margin * 2;
		wid = Mathf.Min(maxWidth, wid);
		// The scale is computed again here without the fallback from Scale.
		float scale = (float)wid / gridItem.width;
		// Distance minus half the scaled item width; Left subtracts it from x and Right adds it.
		float posCor = distance - gridItem.width * scale * 0.5f;
		
		switch (type)
		{
			case Type.Left:
				pos.x -= posCor;
				break;
				
			case Type.Right:
				pos.x += posCor;
				break;
		}
		
		transform.localPosition = pos;
	}
}
