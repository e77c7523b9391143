/*
 * Builds a pooled list of crew entries that can be picked as material for upgrading or evolving
 * another crew, and plays the visual effects around that pick. Show reads the inventory and drops
 * every crew sitting in a battle slot. In StateEvolve it also keeps only the selected rating, then
 * sorts by rating and fills a static pool of CrewForEatMember items, hiding any surplus.
 * OnSelectEatCrew toggles highlights on matching entries. The PlayEffect methods spawn effects at
 * the selected entries, move them toward the tween target, and mark the ability labels. Show must
 * run before any PlayEffect method, because those read the parent, tween target and ability labels
 * that Show stores.
 */
using Instance;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrewItemsForUpgrade : MonoBehaviour
{
	public UIGrid grid;

	public CrewForEatMember prefab;

	/// <summary>
	/// Static, so every instance of this class shares one pool and it outlives any single instance
	/// until OnDestroy clears it; only the first entries that Show filled are active, the rest stay
	/// hidden.
	/// </summary>
	public static List<CrewForEatMember> CrewMemberList = new List<CrewForEatMember>();

	private GameObject effect3;

	/// <summary>
	/// Each effect list holds what the matching PlayEffect call spawned, so the next call can
	/// destroy that batch before spawning a new one.
	/// </summary>
	private List<GameObject> effects1List = new List<GameObject>();

	private List<GameObject> effect2List = new List<GameObject>();

	private List<GameObject> effect4List = new List<GameObject>();

	private List<UILabel> selfAbilitys;

	public CrewPanel selfParent;

	public GameObject selfTweenTarget;

	public UIScrollView scrollView;

	/// <summary>
	/// Set by Show and consumed by the next Update, so the scroll view reset is deferred out of
	/// Show into the following frame.
	/// </summary>
	private bool bNeedResetPosition;

	private void Start()
	{
	}

	private void Update()
	{
		if (this.bNeedResetPosition)
		{
			this.scrollView.ResetPosition();
			this.bNeedResetPosition = false;
		}
	}

	public void OnSelectEatCrew(Instance.Crew crew, bool selected)
	{
		for (int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
		{
			// A match needs both the same ID and the same rating, and only visible entries are
			// touched; hidden pooled entries still hold crew data from an earlier Show.
			if (CrewItemsForUpgrade.CrewMemberList[i].selfCrew.mID == crew.mID && CrewItemsForUpgrade.CrewMemberList[i].selfCrew.data.mRating == crew.data.mRating && CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf)
			{
				CrewItemsForUpgrade.CrewMemberList[i].bSelected = selected;
				CrewItemsForUpgrade.CrewMemberList[i].HighLightSprite.SetActive(selected);
			}
		}
	}

	private void OnDestroy()
	{
		for (int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
		{
			UnityEngine.Object.Destroy(CrewItemsForUpgrade.CrewMemberList[i]);
		}
		// Emptying the static pool means the next Show starts by instantiating fresh entries.
		CrewItemsForUpgrade.CrewMemberList.Clear();
	}

	public void Show(CrewPanel parent, GameObject tweenTarget, List<UILabel> abilitys, CrewPanel.states state, int selectedRating)
	{
		this.selfParent = parent;
		this.selfTweenTarget = tweenTarget;
		this.selfAbilitys = abilitys;
		List<Instance.Crew> listOf = LocalInventory.GetListOf<Instance.Crew>();
		List<Instance.Crew> list = new List<Instance.Crew>();
		for (int i = 0; i < listOf.Count; i++)
		{
			bool flag = false;
			// A crew whose mID appears in any battle slot is excluded; -1 marks an empty slot and
			// is skipped so it never matches.
			for (int j = 0; j < LocalAccount.Data.mBattleCrews.Length; j++)
			{
				if (LocalAccount.Data.mBattleCrews[j] != -1 && listOf[i].mID == LocalAccount.Data.mBattleCrews[j])
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				// In StateEvolve only crews of selectedRating are offered; in any other state
				// every crew not in battle is offered.
				if (state == CrewPanel.states.StateEvolve)
				{
					if (selectedRating == listOf[i].data.mRating)
					{
						list.Add(listOf[i]);
					}
				}
				else
				{
					list.Add(listOf[i]);
				}
			}
		}
		// Ascending by rating, e.g. ratings 3, 1, 2 come out as 1, 2, 3.
		list.Sort((Instance.Crew left, Instance.Crew right) => left.data.mRating - right.data.mRating);
		for (int k = 0; k < list.Count; k++)
		{
			// Reuse the pooled entry at index k when one exists; otherwise instantiate a new one,
			// which keeps the prefab's own active state.
			if (CrewItemsForUpgrade.CrewMemberList.Count > k)
			{
				CrewItemsForUpgrade.CrewMemberList[k].SetData(list[k]);
				CrewItemsForUpgrade.CrewMemberList[k].dragScrollView.scrollView = this.scrollView;
				CrewItemsForUpgrade.CrewMemberList[k].gameObject.SetActive(true);
			}
			else
			{
				CrewForEatMember crewForEatMember = UnityEngine.Object.Instantiate<CrewForEatMember>(this.prefab);
				CrewItemsForUpgrade.CrewMemberList.Add(crewForEatMember);
				CrewItemsForUpgrade.CrewMemberList[k].SetData(list[k]);
				CrewItemsForUpgrade.CrewMemberList[k].dragScrollView.scrollView = this.scrollView;
				// Reparenting keeps the world scale, so the local scale is reset to one under the
				// grid.
				crewForEatMember.transform.parent = this.grid.transform;
				crewForEatMember.transform.localScale = Vector3.one;
			}
		}
		// Entries past the filtered count are hidden and deselected so PlayEffect1 and PlayEffect2
		// skip them; e.g. a pool of 5 with 3 crews hides indices 3 and 4.
		for (int l = list.Count; l < CrewItemsForUpgrade.CrewMemberList.Count; l++)
		{
			CrewItemsForUpgrade.CrewMemberList[l].bSelected = false;
			CrewItemsForUpgrade.CrewMemberList[l].gameObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
		this.grid.repositionNow = true;
		this.bNeedResetPosition = true;
	}

	public void PlayChangeEffect(CrewPanel parent)
	{
		if (parent.CrewEvolveEffect != null)
		{
			UnityEngine.Object.DestroyImmediate(parent.CrewEvolveEffect);
			parent.CrewEvolveEffect = null;
		}
		if (parent.selectedCrewItem.data.mRating > 1)
		{
			// The effect name uses rating minus 2: rating 2 plays crew_evolve_0 and rating 5 plays
			// crew_evolve_3; rating 1 gets no effect, and the old one is already gone.
			parent.CrewEvolveEffect = UIEffect.Play("crew_evolve_" + (parent.selectedCrewItem.data.mRating - 2).ToString(), true, true);
			// The world position of the crew texture is converted into the parent's local space
			// because the effect is placed by localPosition.
			parent.CrewEvolveEffect.transform.localPosition = parent.gameObject.transform.InverseTransformPoint(parent.CrewTexture.transform.position);
			parent.CrewEvolveEffect.SetActive(true);
		}
	}

	public void PlayEffect1()
	{
		for (int i = 0; i < this.effects1List.Count; i++)
		{
			UnityEngine.Object.Destroy(this.effects1List[i]);
		}
		this.effects1List.Clear();
		for (int j = 0; j < CrewItemsForUpgrade.CrewMemberList.Count; j++)
		{
			if (CrewItemsForUpgrade.CrewMemberList[j].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[j].bSelected)
			{
				GameObject gameObject = UIEffect.Play("crewEvolve", false, true);
				gameObject.transform.localPosition = this.selfParent.transform.InverseTransformPoint(CrewItemsForUpgrade.CrewMemberList[j].gameObject.transform.position);
				this.effects1List.Add(gameObject);
			}
		}
	}

	public void PlayEffect2()
	{
		for (int i = 0; i < this.effect2List.Count; i++)
		{
			UnityEngine.Object.Destroy(this.effect2List[i]);
		}
		this.effect2List.Clear();
		for (int j = 0; j < CrewItemsForUpgrade.CrewMemberList.Count; j++)
		{
			if (CrewItemsForUpgrade.CrewMemberList[j].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[j].bSelected)
			{
				GameObject mTrailEffect = UIEffect.Play("crew_fusion_1", false, true);
				mTrailEffect.transform.localPosition = this.selfParent.transform.InverseTransformPoint(CrewItemsForUpgrade.CrewMemberList[j].gameObject.transform.position);
				this.effect2List.Add(mTrailEffect);
				// Tweens the trail from its current local position to the tween target over 0.5;
				// mTrailEffect is declared inside the loop, so each closure moves its own effect.
				NGUITweenerExtension.Begin(mTrailEffect.gameObject, () => mTrailEffect.transform.localPosition, delegate(Vector3 x)
				{
					mTrailEffect.transform.localPosition = x;
				}, this.selfParent.gameObject.transform.InverseTransformPoint(this.selfTweenTarget.transform.position), 0.5f);
			}
		}
	}

	public void PlayEffect3()
	{
		// Only one fusion effect exists at a time; each call replaces the previous one.
		if (this.effect3 != null)
		{
			UnityEngine.Object.Destroy(this.effect3);
		}
		this.effect3 = UIEffect.Play("crew_fusion_2", false, true);
		this.effect3.transform.localPosition = this.selfParent.transform.InverseTransformPoint(this.selfTweenTarget.transform.position);
	}

	public void PlayEffect4()
	{
		for (int i = 0; i < this.effect4List.Count; i++)
		{
			UnityEngine.Object.Destroy(this.effect4List[i].gameObject);
		}
		this.effect4List.Clear();
		for (int j = 0; j < this.selfAbilitys.Count; j++)
		{
			GameObject gameObject = UIEffect.Play("crewAbility", false, true);
			gameObject.transform.localPosition = this.selfParent.transform.InverseTransformPoint(this.selfAbilitys[j].transform.position);
			// Shifts the effect left by half the label width to its left edge; width is an
			// integer, so a width of 121 shifts by 60.
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x - this.selfAbilitys[j].width / 2, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			this.effect4List.Add(gameObject);
		}
	}

	/// <summary>
	/// Removes the ability effects without spawning new ones.
	/// </summary>
	public void EndPlayEffect4()
	{
		for (int i = 0; i < this.effect4List.Count; i++)
		{
			UnityEngine.Object.Destroy(this.effect4List[i].gameObject);
		}
		this.effect4List.Clear();
	}
}
