/*
 * Fills and opens a tip for a crew set: one content line per augmentation text, and a title with
 * the set name, the owned count over the member count, and a limit note.
 */
using UnityEngine;
using System.Collections.Generic;
public class CrewSkillTip : MonoBehaviour
{
    public UILabel title;
    public UILabel content;
	// Use this for initialization
	void Start ()
	{
	
	}

    public void SetSkillInfo(CrewSetTable.Data data)
    {
        content.text = string.Empty;
        List<string> skillList = LocalInventory.GetCrewAugmentationsByCrewSetTableData(data);
        for (int i = 0; i < skillList.Count; i++)
        {
            content.text += skillList[i]+"\n";
        }

        int cnt = LocalInventory.GetHaveCrewCnt(data);
        // Color tags make the name and count green, for example "(2/4)" when 2 of 4 members are
        // owned, and the limit text white.
        title.text = "[4BB13CFF]" + Localization2.Get(data.mNameKey);
        title.text += "(" + cnt.ToString() + "/" + data.mMembers.Length.ToString() + ")";
        title.text += "[FFFFFFFF]"+Localization2.Get("crew_limit");

        gameObject.SetActive(true);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

}
