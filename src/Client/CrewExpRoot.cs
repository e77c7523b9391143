/*
 * Previews levelling a crew by feeding it the selected material crews. It reads the
 * CrewFusionTable row for the crew's level and rating and sums the material experience of each
 * active, selected entry in CrewItemsForUpgrade.CrewMemberList. From these it shows old and new
 * progress bars, the target level and a coin cost, and writes the target level back to the parent
 * CrewPanel's toLevel.
 */
using UnityEngine;

public class CrewExpRoot : MonoBehaviour
{
	public UIProgressBar oldBar;
	public UIProgressBar newBar;
	public UILabel FromLevel;
	public UILabel ToLevel;
	public UILabel MaxLabel;
	public UILabel PercentValue;
	
	void Start()
	{
		
	}

	public void Show(Instance.Crew selectedCrew, CrewPanel parent, UILabel costLabel, GameObject UpdateCostBtnText)
	{
		var level = CrewFusionTable.GetCost(selectedCrew.mLevel, selectedCrew.data.mRating);
		// Zero upgrade experience means the crew can't level further at its rating, so the bar and
		// cost are hidden and toLevel stays at the current level.
		if(level.mUpgradeExperience == 0)
		{
			oldBar.gameObject.SetActive(false);
			if(level.mRating == 5)
			{
				MaxLabel.text = Localization2.Get("crew_maxlevel");
			}
			else
			{
				MaxLabel.text = "MAX" + Localization2.Get("report_2_grade") + Localization2.Get("crew_requestupgrdeto");
				switch(level.mRating)
				{
				case 1:
					MaxLabel.text += Localization2.Get("crew_green");
					break;
				case 2:
					MaxLabel.text += Localization2.Get("crew_blue");
					break;
				case 3:
					MaxLabel.text += Localization2.Get("crew_purple");
					break;
				case 4:
					MaxLabel.text += Localization2.Get("crew_orange");
					break;
				}
			}
			parent.toLevel = selectedCrew.mLevel;
			costLabel.gameObject.SetActive(false);
			UpdateCostBtnText.transform.localPosition = Vector3.zero;
		}
		else
		{
			costLabel.gameObject.SetActive(true);
			FromLevel.text = "Lv." + selectedCrew.mLevel;
			oldBar.gameObject.SetActive(true);
			MaxLabel.text = string.Empty;

			long addition = 0;
			for( int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++ )
			{
				if( CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf &&
				   CrewItemsForUpgrade.CrewMemberList[i].bSelected)
				{
					var data = CrewFusionTable.GetCost(CrewItemsForUpgrade.CrewMemberList[i].selfCrew.mLevel, CrewItemsForUpgrade.CrewMemberList[i].selfCrew.data.mRating);
					addition += data.mMaterialExperience;
				}
			}

			// Experience still needed to reach Defines.MaxCrewLevel: the upgrade experience of
			// every level from the current one up to the cap, minus what the crew already holds.
			long toplusExp = 0;
			var crewdata = CrewTable.Get(selectedCrew.mKind);
			for(short i = selectedCrew.mLevel; i < Defines.MaxCrewLevel; i++)
			{
				var leveldata = CrewFusionTable.GetCost(i, crewdata.mRating);
				toplusExp += leveldata.mUpgradeExperience;
			}
			toplusExp -= selectedCrew.mExperience;

			// Only experience that can still be absorbed is charged: with 300 offered and 200
			// needed to the cap, the cost is 200 times CrewCostCoinPerExp.
			long costExp = addition <= toplusExp ? addition : toplusExp;
			costLabel.text = (costExp * Defines.CrewCostCoinPerExp).ToString();
			UpdateCostBtnText.transform.localPosition = new Vector3(0, -20, 0);
			oldBar.value = (float)selectedCrew.mExperience / (float)level.mUpgradeExperience;
			// Example: holding 40 of 100 and offering 30 sets the old bar to 0.4 and the new bar
			// to 0.7. Past 100 the new bar stops at 1, while ToLevel, which uses the uncapped sum,
			// can land several levels higher.
			if(selectedCrew.mExperience + addition > level.mUpgradeExperience)
			{
				newBar.value = 1;
			}
			else
			{
				newBar.value = (float)(selectedCrew.mExperience + addition) / (float)level.mUpgradeExperience;
			}
			PercentValue.text = (costExp + selectedCrew.mExperience) + "/" +  level.mUpgradeExperience;
			ToLevel.text = "Lv." + CrewFusionTable.GetUpToLevel(selectedCrew, selectedCrew.mExperience + addition);
			parent.toLevel = CrewFusionTable.GetUpToLevel(selectedCrew, selectedCrew.mExperience + addition);
		}
		gameObject.SetActive(true);
	}
}
