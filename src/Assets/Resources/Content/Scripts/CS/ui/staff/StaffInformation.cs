/*
 * Fills a staff detail card either from an owned staff, through SetData(vehicle, staff), or from
 * table data alone, through SetData(StaffTable.Data). It writes the icon, name, level, rating,
 * slot, three growth augment rows and the random augment rows into the label arrays. The stored
 * vehicle, staff, slot and table data are then read by the click handlers, which open the equip,
 * replace, upgrade or skill preview views or send a demount request. While the card is enabled, a
 * UI effect chosen by rating follows the icon, and it is destroyed on disable or when the card is
 * cleared. A static field tracks the action-button panel opened last across all cards.
 */
using UnityEngine;
using System.Collections.Generic;


public class StaffInformation : MonoBehaviour
{
    public Transform root;

    public UITexture icon;
    public UITexture border;
    public UILabel staffName;
    public UILabel level;
    public UISprite rating;

    public UILabel slotName;
    public UISprite slotIcon;

    public Transform skillRoot;

    public UISprite skillIcon;
    public UILabel skillName;
    public UILabel skillDesc;

    public Transform btnsRoot;

    public Transform noEquip;
    public UILabel emptySlotName;

    /// <summary>
    /// Entries 0 to 2 hold the growth augments from the staff table; entries from index 3 on hold
    /// the staff's random augments, written at i + 3.
    /// </summary>
    public UILabel[] randomAngmentNames = new UILabel[6];
    public UILabel[] randomAngments = new UILabel[6];

    [Header("previewList")]
    public GameObject previewListRoot;
    public UILabel previewTips;
    public GameObject previewButton;
    public GameObject previewContent;

    public GameObject skillItemTemplate;
    public UIGrid skillItemGrid;

    /// <summary>
    /// Pool of preview rows that OnButtonPreviewClick grows to match the skill count and never
    /// shrinks; rows beyond the current count are hidden, not destroyed.
    /// </summary>
    public List<StaffPreviewItem> mSkillPreviewItems = new List<StaffPreviewItem>();

    private Instance.Vehicle mVehicle;
    private Instance.Staff mStaff;
    private short mSlot;
    /// <summary>
    /// Set by both SetData overloads and cleared when SetData gets a null staff; SetEffect and the
    /// preview list read it and do nothing while it is null.
    /// </summary>
    private StaffTable.Data mStaffData;

    private GameObject mEffect;
    /// <summary>
    /// Hex color strings passed to GameUtility.ColoredString for growth rows, unlocked random rows,
    /// and locked or unknown rows.
    /// </summary>
    public static string ColorGrowthAugment = "D9DBDBFF";
	public static string ColorRamdomAugment = "4B9CD8FF";
	public static string ColorUnknownAgument = "858B8CFF";

    /// <summary>
    /// Static, so opening the buttons on one card closes those last opened on another card; each
    /// card's Start clears it.
    /// </summary>
    private static Transform LastBtnsRootShow;

    void Start()
    {
        if (btnsRoot != null)
        {
            btnsRoot.gameObject.SetActive(false);
        }
        LastBtnsRootShow = null;
    }

    void OnEnable()
    {
        SetEffect();
    }

    void OnDisable()
    {
        if (mEffect != null)
        {
            GameObject.DestroyImmediate(mEffect);
        }
    }

    void Update()
    {
        if (mEffect != null)
        {
            // Keeps the effect over the icon every frame by expressing the icon's world position
            // in the space of this object's root transform, the same way SetEffect first placed
            // it.
            mEffect.transform.localPosition = base.gameObject.transform.root.InverseTransformPoint(icon.transform.position);
        }
    }

    /// <summary>
    /// Replaces any existing effect with a new one, so repeated calls do not stack effects; with no
    /// table data it leaves the current effect untouched.
    /// </summary>
    private void SetEffect()
    {
        if (mStaffData != null)
        {
            if (mEffect != null)
            {
                GameObject.DestroyImmediate(mEffect);
            }

            // The effect name uses the rating plus 3; for example, rating 2 gives "crew_evolve_5".
            mEffect = UIEffect.Play("crew_evolve_" + (mStaffData.mRating + 3).ToString(), true, true);
            mEffect.transform.localPosition = base.gameObject.transform.root.InverseTransformPoint(icon.transform.position);
            mEffect.SetActive(true);
        }
    }

    /// <summary>
    /// A null staff clears the table data, shows the empty-slot view if there is one, hides the
    /// buttons, destroys the effect and hides root.
    /// </summary>
    public void SetData(Instance.Vehicle vehicle, Instance.Staff staff)
    {
        mVehicle = vehicle;
        mStaff = staff;

        if (null != previewListRoot)
        {
            previewListRoot.gameObject.SetActive(false);
        }

        if (staff != null)
        {
            StaffTable.Data data = StaffTable.Get(staff.mKind);
            mStaffData = data;
            // Later slot-based actions read this slot; for an empty card it comes from SetSlot
            // instead.
            mSlot = data.mApplicableSlot;
            ABM.Bind("ui/icon/staff", data.mNameId, icon);
            staffName.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffRatingColor(data.mRating), Localization2.GetBold( data.mNameId));
            level.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(staff.mLevel), string.Format(Localization2.Get("tank_staff_level"), staff.mLevel));
            // Swaps only the last character of the prefab's sprite name for the rating; for
            // example, "..._1" with rating 3 becomes "..._3".
            rating.spriteName = rating.spriteName.Substring(0, rating.spriteName.Length - 1) + data.mRating.ToString();
            // Cards with no empty-slot view use the "staff_border_l_" textures, and the others use
            // "staff_border_m_".
            if (noEquip == null)
            {
                ABM.Bind("ui/textures", "staff_border_l_" + data.mRating.ToString(), border);
            }
			else
			{
                ABM.Bind("ui/textures", "staff_border_m_" + data.mRating.ToString(), border);
			}
            slotName.text = Localization2.GetBold("staff_slot_short_" + data.mApplicableSlot.ToString());
            slotIcon.spriteName = "staff_slot_" + data.mApplicableSlot.ToString() ;
			// SetEffect is skipped while the card is inactive, because OnEnable calls it once the
			// card is shown.
			if(gameObject.activeSelf)
			{
				SetEffect();
			}

            // Growth rows: the first mNumAugmentations of the three are shown, each with the
            // modifier computed for this staff at that index; the rest are hidden.
            for (int i = 0; i < 3; ++i)
            {
                randomAngmentNames[i].gameObject.SetActive(i < data.mNumAugmentations);
                randomAngments[i].gameObject.SetActive(i < data.mNumAugmentations);

                if (i < data.mNumAugmentations)
                {
                    float mod = 0;
                    AugmentType type;
                    GameUtility.CalcStaffAugmentModifier(staff, (short)i, out mod, out type);

                    randomAngmentNames[i].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString(data.mAugmentations[i].mType), ColorGrowthAugment);
                    // Mathf.Abs drops the sign before percent formatting, so a modifier of -0.05
                    // is shown as the same percentage as 0.05.
                    randomAngments[i].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(mod)), ColorGrowthAugment);
                }
            }

            // Random rows. The rating sets how many rows are active, through a table indexed by
            // rating minus one, so ratings start at 1. An active row shows its type and value, in
            // the locked color with the unlock text added while the staff's level is below that
            // row's unlock level. Inactive rows are blanked.
            for (int i = 0; i < staff.mAugmentType.Length; ++i)
            {
                int index = i + 3;
                if (i < Defines.StaffRandomAugmentActive[data.mRating - 1])
                {
                    if (staff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[i])
                    {
                        randomAngmentNames[index].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)staff.mAugmentType[i]),ColorRamdomAugment);

                        StaffRandomAugmentTable.Data rand;
                        rand = StaffRandomAugmentTable.Get(staff.mAugmentType[i]);
                        // The value shown is the table entry at the staff's augment level for this
                        // row, in the same way for locked rows below.
                        randomAngments[index].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(rand.mData[staff.mAugmentLevel[i]])),ColorRamdomAugment);
                    }
                    else
                    {
                        string unlockDesc = string.Format(Localization2.Get("tank_random_property_1"), Defines.StaffRandomAugmentUnlockLevel[i]);
                        randomAngmentNames[index].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)staff.mAugmentType[i]) + unlockDesc, ColorUnknownAgument);

                        StaffRandomAugmentTable.Data rand;
                        rand = StaffRandomAugmentTable.Get(staff.mAugmentType[i]);
                        randomAngments[index].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(rand.mData[staff.mAugmentLevel[i]])), ColorUnknownAgument);
                    }
                }
                else
                {
                    randomAngmentNames[index].text = string.Empty;
                    randomAngments[index].text = string.Empty;
                }
            }
      
            if (null != previewListRoot)
            {
                previewListRoot.gameObject.SetActive(false);
            }

            // A skill found in SkillTable shows its name, icon and description at the staff's
            // level; otherwise the whole skill block is hidden.
            SkillTable.Data skillData = SkillTable.Get(staff.mSkillKind);
            if (skillData != null)
            {
                skillRoot.gameObject.SetActive(true);
                skillName.text = Localization2.GetBold(skillData.mNameId);
                skillIcon.spriteName = skillData.mImageId;
                string desc = GameUtility.GetPassiveSkillDesc(skillData, staff.mLevel, 0);
                skillDesc.text = GameUtility.Bold(desc);
            }
            else
            {
                skillRoot.gameObject.SetActive(false);
            }

            if (noEquip != null)
            {
                noEquip.gameObject.SetActive(false);
            }

            root.gameObject.SetActive(true);
        }
        else
        {
            mStaffData = null;
            if (noEquip != null)
            {
                noEquip.gameObject.SetActive(true);
                // Restarts the empty view's fade tween from its beginning each time the card is
                // cleared.
                TweenAlpha tween = noEquip.GetComponentInChildren<TweenAlpha>();
                if (tween != null)
                {
                    tween.ResetToBeginning();
                }
            }

            if (btnsRoot != null)
            {
                btnsRoot.gameObject.SetActive(false);
            }

            if (mEffect != null)
            {
                GameObject.DestroyImmediate(mEffect);
            }

            root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Records the slot for an empty card, so OnStaffClick looks for staff that fits it, and labels
    /// the empty view with that slot's name.
    /// </summary>
    public void SetSlot(short slot)
    {
        mSlot = slot;
        if (emptySlotName != null)
        {
            emptySlotName.text = Localization2.GetBold("staff_slot_short_" + mSlot.ToString());
        }
    }

    /// <summary>
    /// Shows a staff type without an owned instance. A temporary level-0 Staff supplies the level
    /// text and the growth modifiers. Random rows show only a generic locked label with their
    /// unlock level, and the skill block stays hidden, with preview tips shown in its place.
    /// </summary>
    public void SetData(StaffTable.Data staffData)
    {
        mStaffData = staffData;
        // Only kind and level are set on this temporary staff, and it is not stored in mStaff.
        Instance.Staff staff = new Instance.Staff();
        staff.mKind = staffData.mKind;
        staff.mLevel = 0;
        mSlot = staffData.mApplicableSlot;

        if (null != previewListRoot)
        {
            previewListRoot.gameObject.SetActive(false);
        }

        ABM.Bind("ui/icon/staff", staffData.mNameId, icon);
        staffName.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffRatingColor(staffData.mRating), Localization2.GetBold(staffData.mNameId));
        level.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(staff.mLevel), string.Format(Localization2.Get("tank_staff_level"), staff.mLevel));
        rating.spriteName = rating.spriteName.Substring(0, rating.spriteName.Length - 1) + staffData.mRating.ToString();
        if (noEquip == null)
        {
            ABM.Bind("ui/textures", "staff_border_l_" + staffData.mRating.ToString(), border);
        }
        else
        {
            ABM.Bind("ui/textures", "staff_border_m_" + staffData.mRating.ToString(), border);
        }
        slotName.text = Localization2.GetBold("staff_slot_short_" + staffData.mApplicableSlot.ToString());
        slotIcon.spriteName = "staff_slot_" + staffData.mApplicableSlot.ToString();
		if(gameObject.activeSelf)
		{
			SetEffect();
		}

        for (int i = 0; i < 3; ++i)
        {
            randomAngmentNames[i].gameObject.SetActive(i < staffData.mNumAugmentations);
            randomAngments[i].gameObject.SetActive(i < staffData.mNumAugmentations);

            if (i < staffData.mNumAugmentations)
            {
                float mod = 0;
                AugmentType type;
                GameUtility.CalcStaffAugmentModifier(staff, (short)i, out mod, out type);

                randomAngmentNames[i].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString(staffData.mAugmentations[i].mType), ColorGrowthAugment);
                randomAngments[i].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(mod)), ColorGrowthAugment);
            }
        }

        // The row count comes from the length of the temporary staff's mAugmentType array.
        for (int i = 0; i < staff.mAugmentType.Length; ++i)
        {
            int index = i + 3;
            if (i < Defines.StaffRandomAugmentActive[staffData.mRating - 1])
            {
                string unlockDesc = string.Format(Localization2.Get("tank_random_property_1"), Defines.StaffRandomAugmentUnlockLevel[i]);
                randomAngmentNames[index].text = GameUtility.ColoredString(Localization2.Get("staff_random_attribute") + unlockDesc, ColorUnknownAgument);
                randomAngments[index].text = string.Empty;
            }
            else
            {
                randomAngmentNames[index].text = string.Empty;
                randomAngments[index].text = string.Empty;
            }
        }

        skillRoot.gameObject.SetActive(false);
        // A skill preview is offered only when the first listed skill kind is positive; an empty
        // list counts as no skill.
        bool hasSkill = staffData.mSkillKinds.Count > 0 && staffData.mSkillKinds[0] > 0;
        if (hasSkill)
        {
            previewTips.text = Localization2.Get("staff_skill_desc_subtitle");
            previewButton.gameObject.SetActive(true);
        }
        else
        {
            previewTips.text = Localization2.Get("staff_skill_desc_subtitle_1");
            previewButton.gameObject.SetActive(false);
        }
        root.gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles three cases. If this card's buttons are open, they are closed. For an owned staff,
    /// any other card's buttons are closed and these are opened. For an empty slot, StaffPanel
    /// opens for the slot, or, when no owned staff fits it, a notice is shown whose OK opens
    /// ChestDisplay.
    /// </summary>
    public void OnStaffClick()
    {
        if (btnsRoot.gameObject.activeSelf)
        {
            btnsRoot.gameObject.SetActive(false);
            LastBtnsRootShow = null;
        }
        else if (mStaff != null)
        {
            if (LastBtnsRootShow != null)
            {
                LastBtnsRootShow.gameObject.SetActive(false);
            }
            btnsRoot.gameObject.SetActive(true);
            LastBtnsRootShow = btnsRoot;
        }
        else
        {
            if (!VehicleUtils.HasEquiableStaff(mVehicle, mSlot))
            {
                Notification.Show(Localization2.Get("tank_staff_no_equipable"), 2);
                Notification.SetCallbackOK(data =>
                {
                    ChestDisplay.Show();
                }, null);
                return;
            }

            StaffPanel.Show(mVehicle, mSlot);
        }
    }

    /// <summary>
    /// Needs a staff on the card, since mStaff.mKind is read directly. It checks that some staff
    /// fits this staff's slot, then hides the lobby staff info, when that interface exists, before
    /// opening StaffPanel.
    /// </summary>
    public void OnStaffReplaceClick()
    {
        StaffTable.Data data = StaffTable.Get(mStaff.mKind);
        if (!VehicleUtils.HasEquiableStaff(mVehicle, data.mApplicableSlot))
        {
            Notification.Show(Localization2.Get("tank_staff_no_equipable"), 2);
            Notification.SetCallbackOK(data2 =>
            {
                ChestDisplay.Show();
            }, null);
            return;
        }

		if(LobbyStaffInterface.instance != null )
		{
			LobbyStaffInterface.instance.HideStaffInfo();
		}

        StaffPanel.Show(mVehicle, data.mApplicableSlot);
    }

    /// <summary>
    /// Opens the upgrade panel for this staff's slot on the vehicle; like replace, it needs mStaff
    /// to be set.
    /// </summary>
    public void OnStaffUpgradeClick()
    {
        StaffTable.Data data = StaffTable.Get(mStaff.mKind);
        StaffUpgradePanel.Show(mVehicle, data.mApplicableSlot);
    }

    public void OnStaffDemountClick()
    {
        if (mVehicle != null && mStaff != null)
        {
            // Only the request is sent here; this method does not change the card itself.
            ServerUtils.VehicleDemountStaff(mVehicle.mID, mStaff.mID);
        }
    }

    public void OnPreviewListCloseClick()
    {
        previewListRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing until one of the SetData overloads has set table data.
    /// </summary>
    public void OnButtonPreviewClick()
    {
        if (mStaffData == null)
        {
            return;
        }

        previewListRoot.gameObject.SetActive(true);
        UIHider.Show(previewContent.transform, false);

        // Creates only the shortfall: for example, 2 pooled rows and 4 skills create 2 more, and
        // with 1 skill later, rows 1 to 3 are hidden.
        if (mSkillPreviewItems.Count < mStaffData.mSkillKinds.Count)
        {
            int count = mStaffData.mSkillKinds.Count - mSkillPreviewItems.Count;
            for (int i = 0; i < count; ++i)
            {
                StaffPreviewItem si = GameObject.Instantiate(skillItemTemplate).GetComponent<StaffPreviewItem>();
                // Parenting to the grid with scale 1 and position zero puts each new row in the
                // grid's space before Reposition lays the rows out.
                si.transform.parent = skillItemGrid.transform;
                si.transform.localScale = Vector3.one;
                si.transform.localPosition = Vector3.zero;
                mSkillPreviewItems.Add(si);
            }
        }

        for (int i = 0; i < mSkillPreviewItems.Count; ++i )
        {
            if (i < mStaffData.mSkillKinds.Count)
            {
                mSkillPreviewItems[i].gameObject.SetActive(true);
                mSkillPreviewItems[i].SetData(mStaffData.mSkillKinds[i]);
            }
            else
            {
                mSkillPreviewItems[i].gameObject.SetActive(false);
            }
        }

        skillItemGrid.Reposition();
    }
}
