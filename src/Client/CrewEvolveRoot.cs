/*
 * Fills the evolve panel for a selected crew. A crew whose rating has no entry in
 * Defines.NumCrewEvolveMaterials gets the max-evolve text. Otherwise that entry sets how many
 * slots are shown, and they are filled in list order with the active, selected members of
 * CrewItemsForUpgrade.CrewMemberList, with the remaining slots set empty.
 */
using UnityEngine;

public class CrewEvolveRoot : MonoBehaviour
{
	public CrewEvolveItem[] CrewEvolveItems;
	public UILabel EvolveMaxLevel;
	public UIGrid grid;
	public GameObject EvolveItemsRoot;
	
	void Start()
	{
		
	}

	public void Show(Instance.Crew selectedcrew)
	{
		// Rating r reads entry r-1, so with a four-entry array, rating 5 gives 3 < 4 and counts as
		// fully evolved.
		if(Defines.NumCrewEvolveMaterials.Length - 1 < selectedcrew.data.mRating - 1 )
		{
			gameObject.SetActive(true);
			EvolveMaxLevel.text = Localization2.Get("crew_evolvemax");
			EvolveItemsRoot.SetActive(false);
		}
		else
		{
			EvolveItemsRoot.SetActive(true);
			EvolveMaxLevel.text = string.Empty;

			int num = Defines.NumCrewEvolveMaterials[selectedcrew.data.mRating - 1];
			for(int i = 0; i < 4; i++)
			{
				CrewEvolveItems[i].gameObject.SetActive(i < num);
			}

			int count = 0;
			for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++ )
			{
				if( CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf &&
				   CrewItemsForUpgrade.CrewMemberList[i].bSelected)
				{
					CrewEvolveItems[count++].SetData(CrewItemsForUpgrade.CrewMemberList[i].selfCrew);
				}
			}

			for(; count < Defines.NumCrewEvolveMaterials.Length; count++)
			{
				CrewEvolveItems[count].SetData();
			}

			gameObject.SetActive(true);
			grid.repositionNow = true;
		}
	}
}
