/*
 * Keeps a UIGrid's star children matching a tank phase, with the count cycling every five phases.
 * It clones or destroys stars to reach that count, then activates background slots up to a
 * maximum.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIGrid))]
public class TankPhaseStar : MonoBehaviour
{
    [SerializeField]
    protected UIGrid background;

	protected UIGrid grid;

	public void Set(short phase,short max)
	{
		if(grid == null)
		{
			grid = GetComponent<UIGrid>();
		}

		// Maps phase onto 1..5 so the count repeats every five phases: phase 7 gives (6 % 5) + 1 =
		// 2 stars, and phase 5 gives 5.
		int num = (phase - 1)%5 + 1;

		// The first child is the template for clones, so the grid needs at least one star before
		// Set runs.
		GameObject star = grid.transform.GetChild(0).gameObject;

		if(num > grid.transform.childCount)
		{
			for(int i = grid.transform.childCount; i < num; i++)
			{
				GameObject newStar = GameObject.Instantiate(star) as GameObject;	
				
				newStar.transform.SetParent(grid.transform,false);
			}
		}
		else
		{
			List<Transform> child_list = grid.GetChildList();
			
			for(int i = num; i < child_list.Count; i++)
			{
                // Immediate destruction lets the Reposition and child list below see the reduced
                // count.
                GameObject.DestroyImmediate(child_list[i].gameObject);
			};			
		}

		grid.Reposition();

        foreach (Transform child in grid.GetChildList())
        {
            UISprite s = child.GetComponent<UISprite>();
            s.spriteName = "tank_star_3";
        }

        if (null != background)
        {
            List<Transform> backgroundChild = background.GetChildList();
            for (int i = 0; i < backgroundChild.Count; ++i)
            {
                Transform child = backgroundChild[i];

                child.gameObject.SetActive(i < max);
            }
        }
	}

	public int GetStarCount()
	{
		return grid.transform.childCount;
	}

	public GameObject GetStar(int index)
	{
		List<Transform> child_list = grid.GetChildList();

		if(index < child_list.Count)
		{
			return child_list[index].gameObject;
		}

		return null;	
	}
}
