/*
 * Shows the chosen vehicle's crew slots in the lobby, with one info panel for the selected slot.
 * Slots call back through the static instance set in Awake. SetStaffs fills the slots, and a
 * demount on that same vehicle refills them. The root hides while an exclusive UI system runs and
 * comes back when any system ends. When focus is lost, the hider closes the panel and every slot
 * arrow.
 */
using UnityEngine;

public class LobbyStaffInterface : MonoBehaviour {
    /// <summary>
    /// The info panel starts at OrginalInfoPosition and slides left to DesiredInfoPosition over 0.3
    /// seconds.
    /// </summary>
    private static Vector3 OrginalInfoPosition = new Vector3(734, -270, 0);
    private static Vector3 DesiredInfoPosition = new Vector3(593, -270, 0);

    public GameObject root;
    public LobbyStaffSlot[] staffs = new LobbyStaffSlot[3];
    public StaffInformation staffInfor;
    public AnykeyDisappear staffHider;

    private static LobbyStaffInterface mInstance;
    private Instance.Vehicle mVehicle;
    private short mShowSlot;
    /// <summary>
    /// Update copies the panel's own active state into this each frame, so the panel being closed
    /// elsewhere is still seen.
    /// </summary>
    private bool mInfoVisible;

    public static LobbyStaffInterface instance {
        get {
            return mInstance;
        }
    }

    public Instance.Vehicle vehicle {
        get {
            return mVehicle;
        }
    }
	
	void Start () {
        Events.Subscribe<UISystem>(EventEnum.UIExclusiveSystemBegin, OnUISystemBegin);
        Events.Subscribe<UISystem>(EventEnum.UISystemEnd, OnUISystemEnd);
        Events.Subscribe<Instance.Vehicle>(EventEnum.StaffDemount, OnStaffDemount);

        mInfoVisible = false;
        staffInfor.gameObject.SetActive(false);

        staffHider.onDisappear = OnStaffLoseFocus;

	}

    void Awake() {
        mInstance = this;
    }

    void Update() {
        if (staffInfor.gameObject.activeSelf != mInfoVisible) {
            mInfoVisible = staffInfor.gameObject.activeSelf;
        }
    }

    public void SetStaffs(Instance.Vehicle vehicle) {
        mVehicle = vehicle;
        // Indexes vehicle.mStaffs and staffs up to Defines.NumStaffSlots, so both must have at
        // least that many entries.
        for (short i = 0; i < Defines.NumStaffSlots; i++) {
            Instance.Staff staff = LocalInventory.Get<Instance.Staff>(vehicle.mStaffs[i]);
            staffs[i].Refresh(staff, i);
        }
    }

    void OnUISystemBegin(UISystem system) {
        if (system.exclusive) {
            root.gameObject.SetActive(false);
        }
    }

    void OnUISystemEnd(UISystem system) {
        root.gameObject.SetActive(true);
    }

    void OnStaffDemount(Instance.Vehicle vehicle) {
        // Only the vehicle on show is redrawn, and the panel closes because its staff may have
        // left.
        if (mVehicle == vehicle) {
            for (short i = 0; i < Defines.NumStaffSlots; i++) {
                Instance.Staff staff = LocalInventory.Get<Instance.Staff>(vehicle.mStaffs[i]);
                staffs[i].Refresh(staff, i);
            }
            staffInfor.gameObject.SetActive(false);
        }
    }

    void OnStaffLoseFocus(GameObject go) {
        staffInfor.gameObject.SetActive(false);
        for (int i = 0; i < staffs.Length; i++) {
            staffs[i].CloseArrow();
        }
    }

    public void OnStaffSlotSelected(Instance.Staff staff, short slot) {

        if (staff != null) {
            mShowSlot = slot;
            staffInfor.SetData(mVehicle, staff);
            staffInfor.gameObject.SetActive(true);
            // Alpha and position are reset first, so every selection replays the full fade and
            // slide.
            staffInfor.GetComponent<UIWidget>().alpha = 0;
            staffInfor.transform.localPosition = OrginalInfoPosition;
            TweenAlpha.Begin(staffInfor.gameObject, 0.3f, 1);
            TweenPosition.Begin(staffInfor.gameObject, 0.3f, DesiredInfoPosition);
        }
        else {
            staffInfor.gameObject.SetActive(false);
        }
    }

    public bool IsStaffSelected(short slot) {
        // True only while the panel shows this slot, so a second click on the slot closes it.
        if (mInfoVisible && slot == mShowSlot) {
            return true;
        }
        return false;
    }

    public void HideStaffInfo() {
        mInfoVisible = false;
        staffInfor.gameObject.SetActive(false);
    }
}
