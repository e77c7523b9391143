//using Events = Networked.Events;
using UnityEngine;


/// <summary>
/// Fades its panel toward the static visible flag at 5 alpha per second, so a full fade takes 0.2
/// s. The panel stays disabled while fully hidden, and Awake resets visible to false.
/// </summary>
public class FirstPersonMask : MonoBehaviour 
{
	public static bool	visible = false;

	bool	mVisible = false;
	bool	mTransitioning = false;
	UIPanel	mPanel = null;

	void Awake()
	{
		visible = false;

		mPanel = GetComponent<UIPanel>();
		mPanel.enabled = false;
		mPanel.alpha = 0;
	}

	void Update()
	{
		if (visible != mVisible)
		{
			mVisible = visible;
			mPanel.enabled = true;
			mTransitioning = true;
		}

		if (mTransitioning)
		{
			float	alpha = mPanel.alpha;
			if (mVisible)
			{
				alpha += 5f * Time.deltaTime;
				if (alpha > 1f)
				{
					alpha = 1f;
					mTransitioning = false;
				}
			}
			else
			{
				alpha -= 5f * Time.deltaTime;
				if (alpha < 0f)
				{
					alpha = 0f;
					mTransitioning = false;
					mPanel.enabled = false;
				}
			}
			mPanel.alpha = alpha;
		}
	}
}
