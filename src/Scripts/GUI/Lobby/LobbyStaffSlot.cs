/*
 * One lobby crew slot. It shows a staff's avatar and rating-coloured sprites, or an empty frame.
 * Clicking an empty slot opens the staff picker; clicking a filled slot toggles the shared info
 * panel through LobbyStaffInterface.
 */
using UnityEngine;

public class LobbyStaffSlot : MonoBehaviour {
    public UISprite border;
    public UITexture avatar;
    public UISprite frame;
    public UISprite arrow;

    private Instance.Staff mStaff;
    private short mSlot;

    public void Refresh(Instance.Staff staff, short slot) {
        mStaff = staff;
        mSlot = slot;

        if (staff != null) {
            avatar.gameObject.SetActive(true);
            StaffTable.Data config = StaffTable.Get(staff.mKind);
            ABM.Bind("ui/icon/staff", "m_" + config.mNameId, avatar);
            // Only the last character of the sprite name is replaced with the rating:
            // lobby1_crew_border_0 becomes lobby1_crew_border_3 for rating 3.
            border.spriteName = border.spriteName.Substring(0, border.spriteName.Length - 1) + config.mRating;
            frame.spriteName = frame.spriteName.Substring(0, frame.spriteName.Length - 1) + config.mRating;
            arrow.spriteName = arrow.spriteName.Substring(0, arrow.spriteName.Length - 1) + config.mRating;
            arrow.gameObject.SetActive(false);
        }
        else {
            // An empty slot sets border and frame back to their _0 names, which the filled branch
            // edits on the next refresh. The arrow keeps its last sprite but stays hidden.
            avatar.mainTexture = null;
            avatar.gameObject.SetActive(false);
            border.spriteName = "lobby1_crew_border_0";
            frame.spriteName = "lobby1_crew_frame_0";
            arrow.gameObject.SetActive(false);
        }
    }

    public void CloseArrow() {
        arrow.gameObject.SetActive(false);
    }

    public void OnButtonClick() {
        if (mStaff == null) {
            // If no staff can be equipped, a notification appears instead, and pressing its OK
            // opens the chest display.
            if (!VehicleUtils.HasEquiableStaff(LobbyStaffInterface.instance.vehicle, mSlot)) {
                Notification.Show(Localization2.Get("tank_staff_no_equipable"), 2);
                Notification.SetCallbackOK(delegate(object data) { ChestDisplay.Show(); });
                return;
            }
            StaffPanel.Show(LobbyStaffInterface.instance.vehicle, mSlot);
        }
        else {
            // A second click on the selected slot hides the arrow and passes null, which closes
            // the info panel.
            if (LobbyStaffInterface.instance.IsStaffSelected(mSlot)) {
                arrow.gameObject.SetActive(false);
                LobbyStaffInterface.instance.OnStaffSlotSelected(null, mSlot);
            }
            else {
                arrow.gameObject.SetActive(true);
                LobbyStaffInterface.instance.OnStaffSlotSelected(mStaff, mSlot);
            }
        }
    }
}
