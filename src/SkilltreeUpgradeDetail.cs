/*
 * Fills the detail panel for a skill-tree entry's next level (name with level, passive
 * description, research time) and shows it; when the table row or the player's research record is
 * missing it returns without touching the panel.
 */
using UnityEngine;

public class SkilltreeUpgradeDetail : MonoBehaviour
{
	public UILabel detailName;
	public UILabel detailSkillDesc;
	public UILabel detailDuration;

	public void Show(short skilltreeKind)
	{
		SkilltreeTable.Data data = SkilltreeTable.Get(skilltreeKind);
		DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(skilltreeKind);
		if (data == null || researchData == null)
			return;

		// At level 2 the name shows level 3, while the duration reads mResearchDuration[2], the
		// entry indexed by the current level.
		short next = (short)(researchData.mLevel + 1);
		detailName.text = string.Format(Localization2.GetBold("skilltree_name_with_level"), Localization2.Get(data.mNameKey), next);
		detailSkillDesc.text = GameUtility.GetPassiveSkillDesc(SkillTable.Get(data.mSkillKind), researchData.mLevel, 1);
		detailDuration.text = GameUtility.BoldItalic(GameUtility.TimeStringWithColon(data.mResearchDuration[researchData.mLevel]));
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
