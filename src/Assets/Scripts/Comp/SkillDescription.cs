/*
 * Fills a skill panel: Setup finds the staff entry by kind and writes the skill's name and sprite,
 * then Refresh writes the staff level label.
 */
using UnityEngine;

public class SkillDescription : MonoBehaviour
{
    public UILabel nameLabel;
    public UISprite image;
    public UILabel levelLabel;
    public UILabel desc;

	private SkillTable.Data mData = null;

	private Instance.Staff mStaff = null;

	public void Setup(StaffTable.Data gearData, short skillKind)
	{
		mStaff = LocalInventory.GetStaffByKind(gearData.mKind);

		Setup(skillKind);
	}

	private void Setup(short skillKind)
	{
		mData = SkillTable.Get(skillKind);

        nameLabel.text = Localization2.Get(mData.mNameId);
        image.spriteName = mData.mImageId;
	}

	public void Refresh()
	{
		short level = 1;
		// Without a staff entry, levelLabel keeps its previous text, so the default level of 1 is
		// never shown.
		if (mStaff != null)
		{
			level = mStaff.mLevel;

            levelLabel.text = Localization2.Get("level") + level.ToString();
		}
	}
}
