/*
 * One small slot of the battle crew strip. It shows the level and a rating background for a crew
 * id, or an empty background for -1, and reports its index when clicked.
 */
using UnityEngine;

public class CrewTipMember : MonoBehaviour
{
    public UISprite Bg;
    public UITexture Icon;
    public UILabel Level;
    int selfIndex= -1;
    // Use this for initialization
	void Start ()
	{
	
	}

    public void SetCrewTip(short id,int index)
    {
        
        selfIndex=index;
        // Looks the crew up in the local inventory; ratings outside 1 to 5 keep the previous
        // background. The level reads "Lv." followed by the crew level, for example "Lv.3".
        if (id != -1)
        {
            Instance.Crew crew = LocalInventory.Get<Instance.Crew>(id);
            Level.gameObject.SetActive(true);
            Level.text = "Lv." + crew.mLevel;
            switch (crew.data.mRating)
            {
                case 1:
                    Bg.spriteName = "crew_MemberWhiteBg";
                    break;
                case 2:
                    Bg.spriteName = "crew_MemberGreenBg";
                    break;
                case 3:
                    Bg.spriteName = "crew_MemberBlueBg";
                    break;
                case 4:
                    Bg.spriteName = "crew_MemberPurpeBg";
                    break;
                case 5:
                    Bg.spriteName = "crew_MemberOrangeBg";
                    break;
            }
        }
        else
        {
            // Empty slot: clears the icon, resets the tint and hides the level.
            Bg.color = Color.white;
            Icon.mainTexture = null;
            Bg.spriteName = "crew_EmptyBg";
            Level.gameObject.SetActive(false);
        }
        

    }


    public void OnButtonCrewTip()
    {
        // Sends the slot index, not the crew id, with CrewSetInBattle.
        Events.Invoke<int>(EventEnum.CrewSetInBattle, selfIndex);
    }

}
