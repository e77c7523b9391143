/*
 * Displays one grade heading of the skill tree and whichever requirement still blocks that grade.
 * Setup stores the one-based grade, writes the title and shifts the skill grid 155 units right for
 * even grades. Refresh needs Setup first, because it indexes the level table with the grade.
 */
using UnityEngine;

public class SkilltreeSection : MonoBehaviour
{
    public UILabel title;
    public UILabel requirement;

    public UIGrid skillGrid;
    /* DATA */
    private short mGrade;
    /* FUNC */
    public void Setup(short grade)
    {
        mGrade = grade;

        title.text = string.Format(Localization2.GetBold("skilltree_grade"), grade.ToString());

        if (grade % 2 == 0)
        {
            Vector3 position = skillGrid.transform.localPosition;
            position.x += 155;
            skillGrid.transform.localPosition = position;
        }
    }

    public void Refresh()
    {
        short playerLevelRequired = Defines.SkilltreeUnlockUserLevelRequirement[mGrade - 1];
        // Player level is checked before the prerequisite, so only the first unmet requirement is
        // shown, and an empty text means the grade is open.
        if (LocalAccount.Data.mLevel < playerLevelRequired)
        {
            requirement.text = string.Format(Localization2.GetBold("skilltree_requirement_0"), playerLevelRequired.ToString());
        }
        else if (!LocalSkilltree.PrerequisiteCheck(mGrade))
        {
            requirement.text = string.Format(Localization2.GetBold("skilltree_requirement_1"), 2.ToString(), (mGrade - 1).ToString());
        }
        else
        {
            requirement.text = string.Empty;
        }

    }
}
