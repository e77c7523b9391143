/*
 * On Start, moves this panel under the first UIRoot in UIRoot.list that has no TemporaryUI
 * component (falling back to list[0]). If that root differs from the panel's own root, it destroys
 * the old root's whole object, then disables this component so the move runs once.
 */
using UnityEngine;

public class IncrementalUIPanel : MonoBehaviour
{
	public IncrementalUIPanel()
	{
	}

	void Start ()
	{
		UIRoot current = GetComponent<UIRect>().root;
		
		if (UIRoot.list.Count > 0)
		{
			UIRoot first = UIRoot.list[0];
			
			foreach (UIRoot uir in UIRoot.list)
			{
				if (uir.GetComponent<TemporaryUI>())
				{
					continue;
				}
				else
				{
					first = uir;
					break;
				}
			}
			
			if (first != current)
			{
				transform.SetParent(first.transform, false);
				
				if (current) DestroyImmediate(current.gameObject);
			}
		}

		enabled = false;
	}
}
