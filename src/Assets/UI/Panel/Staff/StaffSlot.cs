/*
 * Shows one staff slot of a vehicle and routes clicks on it. Set draws the staff's icon, rating
 * frame and level. For an empty slot it shows the slot name, plus a notice when the vehicle is
 * usable (owned, an unexpired rental or a free tank) and equipable staff exists. Clicking an empty
 * slot opens StaffPanel, or shows a notification whose OK opens ChestDisplay when nothing fits.
 * Clicking a filled slot opens StaffTankPanel for a usable vehicle and otherwise asks the server
 * to unequip the staff.
 */
using UnityEngine;
using System;

public class StaffSlot : MonoBehaviour
{
    public UISprite frame;
    public Transform itemRoot;
    public UITexture image;
    public UILabel level; 
    public UISprite front;
    public UILabel slotName;
    public UISprite notice;

    static Delegates.Callback1 okCallback = null;

    Instance.Staff mStaff;
    Instance.Vehicle mVehicle;
    short mSlot;

    public Instance.Staff instance { get { return mStaff; } }

    public void Set(Instance.Vehicle vehicle, Instance.Staff staff, short slot)
    {
        mStaff = staff;
        mSlot = slot;
        mVehicle = vehicle;

        if (staff != null)
        {
            StaffTable.Data data = StaffTable.Get(staff.mKind);

            itemRoot.gameObject.SetActive(true);
            itemRoot.gameObject.SetActive(true);
            ABM.Bind("ui/icon/staff", "m_" + data.mNameId, image);
            // Same last-character swap as the frame: the rating replaces the final character of
            // each sprite name.
            frame.spriteName = frame.spriteName.Substring(0, frame.spriteName.Length - 1) + data.mRating.ToString();
            front.spriteName = front.spriteName.Substring(0, front.spriteName.Length - 1) + data.mRating.ToString();
            level.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(staff.mLevel), string.Format(Localization2.Get("tank_staff_level"), staff.mLevel));
            slotName.gameObject.SetActive(false);

             
            notice.gameObject.SetActive(false);
        }
        else
        {
            frame.spriteName = "lobby1_crew_border_0";
            itemRoot.gameObject.SetActive(false);
            slotName.gameObject.SetActive(true);
            slotName.text = Localization2.GetBold("staff_slot_" + slot.ToString());
            //장착할곳에 새로운 엔진이 생겼는지 아닌지를 notice를 활성화 한다
            if (vehicle.mOwned || (vehicle.mExpireTime != 0 && Timer.sysTime < vehicle.mExpireTime) || LocalFreeTank.HasTank(vehicle.mKind))
            {
                // The notice is computed only for a usable vehicle: owned, rented with a nonzero
                // expiry not yet reached, or listed in LocalFreeTank.
                notice.gameObject.SetActive(VehicleUtils.HasEquiableStaff(mVehicle, mSlot));
            }
            else
            {
                notice.gameObject.SetActive(false);
            }
           
        }
    }

    /// <summary>
    /// Uses the same three usability tests as Set, in the same order. A staff on an unusable
    /// vehicle is demounted on the server instead of opening a panel.
    /// </summary>
    public void OnClicked()
    {
        if (mStaff == null)
        {
            if (!VehicleUtils.HasEquiableStaff(mVehicle, mSlot))// 장착가능한 엔진이 없다면 
            {
                Notification.Show(Localization2.Get("tank_staff_no_equipable"), 2);

                // The OK callback opens ChestDisplay, and null is passed as its data.
                Notification.SetCallbackOK(new Delegates.Callback1(delegate (System.Object data)
                {
                    ChestDisplay.Show();
                }), null);

                return;
            }
            StaffPanel.Show(mVehicle, mSlot);
        }
        else
        {
            if (mVehicle.mOwned)
            {
                StaffTankPanel.Show(mVehicle.mKind);
            }
            else if (mVehicle.mExpireTime != 0 && Timer.sysTime < mVehicle.mExpireTime)
            {
                StaffTankPanel.Show(mVehicle.mKind);
            }
            else if (LocalFreeTank.HasTank(mVehicle.mKind))
            {
                StaffTankPanel.Show(mVehicle.mKind);
            }
            else
            {
                ServerUtils.VehicleDemountStaff(mVehicle.mID, mStaff.mID);
            }
        }


    }


}
