/*
 * Fills an icon, a name and a bold description for one skill kind from SkillTable, and leaves the
 * widgets unchanged when the kind has no entry.
 */
using UnityEngine;



public class StaffPreviewItem : MonoBehaviour
{
    public UISprite mIcon;
    public UILabel mName;
    public UILabel mDesc;
    // Data
    private int mSkillKind;

    /// <summary>
    /// The description is built with both numeric arguments set to 0.
    /// </summary>
    public void SetData(int skillKind)
    {
        mSkillKind = skillKind;

        SkillTable.Data tableData = SkillTable.Get((short)mSkillKind);
        if (tableData != null)
        {
            this.mName.text = Localization2.GetBold(tableData.mNameId);
            this.mIcon.spriteName = tableData.mImageId;
            string desc = GameUtility.GetPassiveSkillDesc(tableData, 0, 0);
            this.mDesc.text = GameUtility.Bold(desc);
        }
    }
}
