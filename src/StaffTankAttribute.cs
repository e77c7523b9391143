/*
 * Fills one attribute row with the augment type's display name and the modifier's absolute value
 * formatted as a percentage.
 */
using UnityEngine;

public class StaffTankAttribute : MonoBehaviour
{
    public UILabel title;
    public UILabel data;

    public void SetAttribute( short type, float modifier)
    {
        title.text = GameUtility.AugmentTypeToString((AugmentType)type);
        data.text = string.Format("{0:P}", Mathf.Abs(modifier));
    }
}
