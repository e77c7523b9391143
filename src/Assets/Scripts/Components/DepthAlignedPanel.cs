/*
 * Orders the draw depth of UIPanels carrying this component by local z. All enabled instances
 * share one static list and counter, so the list is re-sorted once the counter reaches the panel
 * count.
 */
using UnityEngine;
using System.Collections.Generic;

// 同一カーブ上のパネルの深度を Z 座標の負値でソートする。
public class DepthAlignedPanel : MonoBehaviour
{
	static List<UIPanel> mPanels = new List<UIPanel>();

	static int mUpdated = 0;

	void OnEnable()
	{
		UIPanel panel = GetComponent<UIPanel>();

		if (panel)
		{
			mPanels.Add(panel);
		}
	}

	void OnDisable()
	{
		UIPanel panel = GetComponent<UIPanel>();

		if (panel)
		{
			mPanels.Remove(panel);
		}
	}

	void LateUpdate()
	{
		mUpdated++;

		if (mUpdated >= mPanels.Count)
		{
			// 昇順
			mPanels.Sort(Comparer);

			// Depths count down from -10: z values -3, 0 and 5 get -10, -11 and -12.
			int depth = -10;

			for (int i = 0; i < mPanels.Count; ++i)
			{
							mPanels[i].depth = depth--;
			}

			mUpdated = 0;
		}
	}

	int Comparer(UIPanel a, UIPanel b)
	{
		float diff = a.transform.localPosition.z - b.transform.localPosition.z;

		if (diff > 0f)
		{
			return 1;
		}
		if (diff < 0f)
		{
			return -1;
		}
		return 0;
	}
}
