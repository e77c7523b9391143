using UnityEngine;

// The project's NGUI button: runs onClick on a click while enabled, with UIButton2.current set during the call.
public class UIButton2 : UIButton
{
	public static new UIButton2 current;

	protected override void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			base.OnClick();
		}
		finally
		{
			current = null;
			UIButton.current = null;
		}
	}
}
