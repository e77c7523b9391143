/*
 * Keeps one handbook tab selected at a time. A click deselects the tab stored in the shared static
 * mCurrent, records itself there and applies its selected sprite, label color and x offset.
 */
using UnityEngine;

public class StaffHandbookTab : MonoBehaviour
{
    public UISprite icon;
    public UILabel title;
    public string normalSpriteName;
    public string selectedSpriteName;
    public Color normalLabelColor;
    public Color selectedLabelColor;
    public Vector3 selectedOffset;

    public short index;

    /// <summary>
    /// Shared by every tab, so selecting one tab undoes the look of the one before it; it stays
    /// null until the first click.
    /// </summary>
    private static StaffHandbookTab mCurrent;
    private UIButton2 button;

    public static StaffHandbookTab Current { get { return mCurrent; } }

    // Use this for initialization
    void Awake()
    {
        Deselect();
    }

    public void OnItemClick()
    {
        if (null != mCurrent)
        {
            mCurrent.Deselect();
        }
        
        mCurrent = this;
        Select();
    }

    private void Select()
    {
        icon.spriteName = selectedSpriteName;
        title.color = selectedLabelColor;
        // Only x changes, to selectedOffset.x; Deselect puts x back to 0, and y and z are kept in
        // both.
        transform.localPosition = new Vector3(selectedOffset.x, transform.localPosition.y, transform.localPosition.z);
    }

    private void Deselect()
    {
        icon.spriteName = normalSpriteName;
        title.color = normalLabelColor;
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
    }
}
