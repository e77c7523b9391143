/*
 * Draws one crew cell in the list: its level, a background tint by rating, an in-battle badge and
 * a highlight. In Start it subscribes to ShowCrewListItem and highlights itself when the broadcast
 * crew's mID matches its own. Clicking rebroadcasts its own crew, so every cell's highlight
 * follows the last crew sent.
 */
using Instance;
using System;
using UnityEngine;

public class CrewMember : MonoBehaviour
{
	public GameObject InBattleSprite;

	public UITexture CrewIcon;

	public UILabel CrewLevel;

	public UISprite HighLightSprite;

	public UISprite bg;

	private CrewItemType selfType;

	private Instance.Crew selfCrew;

	private bool bSelfSelected;

	public UIDragScrollView dragScrollView;

	private void Start()
	{
		Events.Subscribe<Instance.Crew>(EventEnum.ShowCrewListItem, new Events.HandlerImpl1<Instance.Crew>.Method(this.OnCrewSelected));
	}

	private void OnCrewSelected(Instance.Crew crew)
	{
		// Matches by mID alone, so exactly the cells holding the broadcast crew light up.
		if (this.selfCrew.mID == crew.mID)
		{
			this.bSelfSelected = true;
			this.HighLightSprite.gameObject.SetActive(true);
		}
		else
		{
			this.bSelfSelected = false;
			this.HighLightSprite.gameObject.SetActive(false);
		}
	}

	public void SetData(Instance.Crew crew, CrewItemType type, bool bSelected = false)
	{
		this.selfCrew = crew;
		this.selfType = type;
		this.bSelfSelected = bSelected;
		this.CrewLevel.text = "LV." + crew.mLevel;
		bool active = false;
		this.HighLightSprite.gameObject.SetActive(this.bSelfSelected);
		// Scans every non-empty battle slot and looks its crew up; the badge shows if any of them
		// has this crew's mID.
		for (int i = 0; i < LocalAccount.Data.mBattleCrews.Length; i++)
		{
			if (LocalAccount.Data.mBattleCrews[i] != -1)
			{
				Instance.Crew crew2 = LocalInventory.Get<Instance.Crew>(LocalAccount.Data.mBattleCrews[i]);
				if (crew2.mID == crew.mID)
				{
					active = true;
				}
			}
		}
		// Ratings 1 to 5 map to tints; any other rating leaves the previous color, which on a
		// reused cell comes from its earlier crew.
		switch (this.selfCrew.data.mRating)
		{
		case 1:
			this.bg.color = new Color(1f, 1f, 1f, 1f);
			break;
		case 2:
			this.bg.color = new Color(0.297f, 0.953f, 0.805f, 1f);
			break;
		case 3:
			this.bg.color = new Color(0.32f, 0.789f, 1f, 1f);
			break;
		case 4:
			this.bg.color = new Color(0.562f, 0.441f, 0.961f, 1f);
			break;
		case 5:
			this.bg.color = new Color(0.945f, 0.648f, 0.355f, 1f);
			break;
		}
		this.InBattleSprite.gameObject.SetActive(active);
	}

	public void OnButtonCrewMember()
	{
		// ForBattle and ForReplace send the same event; any other type does nothing.
		switch (this.selfType)
		{
		case CrewItemType.ForBattle:
			Events.Invoke<Instance.Crew>(EventEnum.ShowCrewListItem, this.selfCrew);
			break;
		case CrewItemType.ForReplace:
			Events.Invoke<Instance.Crew>(EventEnum.ShowCrewListItem, this.selfCrew);
			break;
		}
	}
}
