/*
 * Shows one crew set skill icon and name, dark or lit by how many of the set's crew the player
 * owns, with a max marker at the top threshold. SetNormalSkill is a lighter variant that only sets
 * visibility, stored data and a white tint.
 */
using UnityEngine;

public class CrewSkill : MonoBehaviour
{
    public UISprite SkillIcon;
    public UILabel SkillName;
    public CrewSetTable.Data selfData;
    public UISprite skillMax;

	// Use this for initialization
	void Start ()
	{
	
	}

    /// <summary>
    /// Null data hides the slot and stores null; locked forces the dark look whatever the owned
    /// count.
    /// </summary>
    public void SetSkill(CrewSetTable.Data data=null,bool locked = true)  //null代表空设置，不被激活
    {
        if (data == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
        selfData = data;
        
        if (data != null)
        {
            SkillName.text = Localization2.Get(data.mNameKey);

            int cnt= LocalInventory.GetHaveCrewCnt(data);
            if (locked)
            {
                SkillIcon.color = Color.black;
                skillMax.gameObject.SetActive(false);
            }
            else
            {
                // Below the first threshold the icon is dark, at exactly the first it is lit, and
                // at exactly the second it also shows the max marker. A count strictly between the
                // thresholds, or above the second, matches no branch and keeps the earlier color
                // and marker.
                if (cnt < Defines.CrewSetSKillCondition[0])
                {
                    SkillIcon.color = Color.black;
                    skillMax.gameObject.SetActive(false);
                }
                else if (cnt == Defines.CrewSetSKillCondition[0])
                {
                    SkillIcon.color = Color.white;
                    skillMax.gameObject.SetActive(false);
                }
                else if(cnt == Defines.CrewSetSKillCondition[1])
                {
                    SkillIcon.color = Color.white;
                    skillMax.gameObject.SetActive(true);
                } 
            }
            // The icon sprite has the same name as the skill's localization key.
            SkillIcon.spriteName = data.mNameKey;
        }
       
    }

    public void SetNormalSkill(CrewSetTable.Data	data=null)
    {
        if (data == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
        // Unlike SetSkill, this leaves the name label and the sprite unchanged.
        selfData = data;    
        SkillIcon.color = Color.white;


    }
}
