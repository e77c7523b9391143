/*
 * One selectable material crew in the feeding list. SetData binds the crew, clears the selection
 * and highlight, and colours the background by rating with the same colours as the evolve slots.
 */
using UnityEngine;

public class CrewForEatMember : MonoBehaviour
{
	public UITexture crewIcon;
	public GameObject HighLightSprite;
	public UILabel Level;
	public UISprite bg;
	
	public bool bSelected;
	public Instance.Crew selfCrew;
	
	public UIDragScrollView dragScrollView;
	
	void Start()
	{
		
	}
	
	public void SetData(Instance.Crew crew)
	{
		selfCrew = crew;
		bSelected = false;
		HighLightSprite.SetActive(false);
		Level.text = "Lv."+crew.mLevel;
		
		switch(crew.data.mRating)
		{
		case 1: bg.color = new Color(1f , 1f, 1f, 1f); break;
		case 2: bg.color = new Color(0.297f, 0.953f, 0.805f, 1f); break;
		case 3: bg.color = new Color(0.32f, 0.789f, 1f, 1f); break;
		case 4: bg.color = new Color(0.562f, 0.441f, 0.961f, 1f); break;
		case 5: bg.color = new Color(0.945f, 0.648f, 0.355f, 1f); break;
		}
	}
	
	/// <summary>
	/// Leaves bSelected and the highlight as they are. It only raises CrewSelectForEat, with true
	/// to add an unselected crew or false to remove a selected one.
	/// </summary>
	public void OnButtonSelect()
	{
		if(!bSelected)
		{
			//add
			Events.Invoke<Instance.Crew, bool>(EventEnum.CrewSelectForEat, selfCrew, true);
		}
		else
		{
			//remove
			Events.Invoke<Instance.Crew, bool>(EventEnum.CrewSelectForEat, selfCrew, false);
		}
	}
}
