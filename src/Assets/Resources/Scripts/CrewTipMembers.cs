/*
 * Fills each CrewTipMember from LocalAccount.Data.mBattleCrews by index, then shows the strip;
 * Members needs at least as many entries as mBattleCrews.
 */
using UnityEngine;

public class CrewTipMembers : MonoBehaviour {
    public CrewTipMember[] Members;
	// Use this for initialization
	void Start () {
	
	}

    public void SetCrewTips()
    {
        for (int i = 0; i < LocalAccount.Data.mBattleCrews.Length; i++)
        {
            Members[i].SetCrewTip(LocalAccount.Data.mBattleCrews[i],i);
        }
        gameObject.SetActive(true);
    }

}
