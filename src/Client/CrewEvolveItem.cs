/*
 * Shows one evolve-material slot. An empty slot gets no icon and a light-blue background, and a
 * filled slot gets a background colour picked by the crew's rating, 1 to 5.
 */
using UnityEngine;

public class CrewEvolveItem : MonoBehaviour
{
	public UITexture CrewIcon;
	public UISprite Bg;
	
	void Start()
	{
		
	}

	public void SetData(Instance.Crew crew = null)
	{
		if(crew == null)
		{
			CrewIcon.mainTexture = null;
			Bg.color = new Color(0.66f, 0.81f, 0.96f, 1f);
		}
		else
		{
			switch(crew.data.mRating)
			{
			case 1: Bg.color = new Color(1f, 1f, 1f, 1f); break;
			case 2: Bg.color = new Color(0.297f, 0.953f, 0.805f, 1f); break;
			case 3: Bg.color = new Color(0.32f, 0.789f, 1f, 1f); break;
			case 4: Bg.color = new Color(0.562f, 0.441f, 0.961f, 1f); break;
			case 5: Bg.color = new Color(0.945f, 0.648f, 0.355f, 1f); break;
			}
		}
	}
}
