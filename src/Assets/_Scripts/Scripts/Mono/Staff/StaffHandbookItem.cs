/*
 * A grid cell for one staff definition. It shows the icon, rating border and sprite, the
 * rating-coloured name and the applicable slot. Owned staff show in full colour with a count, and
 * unowned staff use a grey shader and a black tint. A click broadcasts the definition through
 * StaffHandbookClick.
 */
using UnityEngine;

public class StaffHandbookItem : ScrollItem
{
    public UITexture icon;
    public UITexture border;
    public UISprite rating;
    public UILabel staffName;
    public UILabel slot;
    public UISprite slotIcon;
    public UILabel owned;

    StaffTable.Data mStaffData;
    static GameObject mTemplate;

    public static void SetTemplate(GameObject _template)
    {
        mTemplate = _template;
    }
    public static StaffHandbookItem GetNew()
    {
        return GameObject.Instantiate(mTemplate).GetComponent<StaffHandbookItem>();
    }

    public override void SetData(object data)
    {
        // Anything other than StaffTable.Data becomes null. Set is then skipped, so the cell keeps
        // its previous visuals.
        var data2 = data as StaffTable.Data;
        mStaffData = data2;
        if (data2 != null) Set(data2);
    }

    void Set(StaffTable.Data data)
    {
        var staffCount = LocalInventory.GetStaffCountByKind(data.mKind);
        
        ABM.Bind("ui/icon/staff", data.mNameId, icon);
        ABM.Bind("ui/textures", "staff_handbook_border_" + data.mRating, border);
        rating.spriteName = "tank_rating_s_" + data.mRating;

        // Wraps the name in the label's [colour]…[-] markup, using the rating's colour.
        staffName.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffRatingColor(data.mRating), Localization2.GetBold(data.mNameId));
        slot.text = Localization2.GetBold("staff_slot_short_" + data.mApplicableSlot);
        slotIcon.spriteName = "staff_slot_" + data.mApplicableSlot;
        if (staffCount > 0)
        {
            owned.text = string.Format(Localization2.GetBold("staff_owned"), staffCount);
            icon.shader = Shader.Find("Unlit/Transparent Colored");
            icon.color = Color.white;
        }
        else
        {
            owned.text = string.Empty;
            icon.shader = Shader.Find("Unlit/Transparent Colored_grey");
            icon.color = Color.black;
        }
    }

    public void OnButtonClick()
    {
        Events.Invoke<StaffTable.Data>(EventEnum.StaffHandbookClick, mStaffData);
    }
}
