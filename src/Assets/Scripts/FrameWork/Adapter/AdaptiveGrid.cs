/*
 * On each enable, sets the UIGrid cell width to a*FixedScreen.width + b and shifts the grid left
 * by half the span of one line.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

// 横幅によってセル幅を調整
public class AdaptiveGrid : MonoBehaviour
{
	public int itemPerLine;
	public float a;
	public float b;
	void OnEnable()
	{
		UIGrid grid = GetComponent<UIGrid>();
		
		if (grid)
		{
			grid.cellWidth = a * FixedScreen.width + b;
			Vector3 localPosition = grid.transform.localPosition;
			// E.g. 3 per line and width 200 give x = -200; 4 per line gives 1.5 cells.
			localPosition.x = -(itemPerLine - 1) / 2.0f * grid.cellWidth;
			grid.Reposition();
			// Written after Reposition so this x is the one that remains.
			grid.transform.localPosition = localPosition;
		}
	}
}
