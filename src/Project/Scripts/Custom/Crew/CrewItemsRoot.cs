/*
 * Fills a pooled grid of CrewMember entries with every crew in the inventory, highest rating
 * first, and marks the first one as selected. Show reuses or instantiates entries and hides the
 * surplus. It then broadcasts ShowCrewListItem for the top crew so listeners, including each
 * CrewMember, update their highlight.
 */
using Instance;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrewItemsRoot : MonoBehaviour
{
	public UIGrid grid;

	public CrewMember prefab;

	private List<CrewMember> CrewMemberList = new List<CrewMember>();

	private CrewItemType currentCrewItemType = CrewItemType.ForBattle;

	public UIScrollView scrollView;

	private void Start()
	{
	}

	public void Show(CrewItemType type, Instance.Crew selectedCrew)
	{
		this.currentCrewItemType = type;
		List<Instance.Crew> listOf = LocalInventory.GetListOf<Instance.Crew>();
		// Sorts the returned list in place, descending, e.g. ratings 1, 3, 2 become 3, 2, 1.
		listOf.Sort((Instance.Crew left, Instance.Crew right) => right.data.mRating - left.data.mRating);
		for (int i = 0; i < listOf.Count; i++)
		{
			bool bSelected = false;
			// Only index 0 starts selected, matching the crew broadcast below.
			if (i == 0)
			{
				bSelected = true;
			}
			else
			{
				bSelected = false;
			}
			if (this.CrewMemberList.Count > i)
			{
				this.CrewMemberList[i].dragScrollView.scrollView = this.scrollView;
				this.CrewMemberList[i].SetData(listOf[i], this.currentCrewItemType, bSelected);
				this.CrewMemberList[i].gameObject.SetActive(true);
			}
			else
			{
				CrewMember crewMember = UnityEngine.Object.Instantiate<CrewMember>(this.prefab);
				crewMember.transform.parent = this.grid.transform;
				crewMember.transform.localScale = Vector3.one;
				this.CrewMemberList.Add(crewMember);
				this.CrewMemberList[i].SetData(listOf[i], this.currentCrewItemType, bSelected);
				this.CrewMemberList[i].dragScrollView.scrollView = this.scrollView;
			}
		}
		// With an empty inventory there is no first crew, so no event is sent.
		if (listOf.Count > 0)
		{
			Events.Invoke<Instance.Crew>(EventEnum.ShowCrewListItem, listOf[0]);
		}
		for (int j = listOf.Count; j < this.CrewMemberList.Count; j++)
		{
			this.CrewMemberList[j].gameObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
		this.grid.repositionNow = true;
		// Resets the scroll view once the grid finishes laying out; assigning with = replaces any
		// delegate from an earlier Show.
		this.grid.onReposition = delegate
		{
			this.scrollView.ResetPosition();
		};
	}
}
