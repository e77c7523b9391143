/*
 * Renders a staff card: a name colored by rating, a level colored by level, rating, border and
 * slot art, up to three base attributes with their next-level values, random augment rows and the
 * passive skill. SetStaff must run first, because SetUpgradeLv and the effect coroutine read the
 * stored staff. SetUpgradeLv redraws the attributes previewing a gain of lv levels instead of one.
 * ShowAttibuteUpgradeVFX starts a coroutine that spawns effects on the attribute rows, and every
 * spawned object stays in mEffects until ClearVFXS or OnDestroy destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StaffShow : MonoBehaviour
{
    public UITexture border;
    public UITexture icon;
    public UILabel staffName;
    public UILabel level;
    public UISprite rating;
    public UILabel slotName;
    public UISprite slotIcon;
    public Transform skillRoot;
    public UISprite skillIcon;
    public UILabel skillName;
    public UILabel skillDesc;

    /// <summary>
    /// Three fixed rows. Rows at an index at or above mNumAugmentations are hidden.
    /// </summary>
    public TankAttributeIncreaseItem[] basicAttribute = new TankAttributeIncreaseItem[3];
    /// <summary>
    /// Indexed the same way as staff.mAugmentType, so these arrays need at least as many entries as
    /// that array.
    /// </summary>
    public UILabel[] randomAngmentNames = new UILabel[3];
    public UILabel[] randomAngments = new UILabel[3];

    /// <summary>
    /// Hex color strings passed to ColoredString for augment text.
    /// </summary>
    public static string ColorGrowthAugment = "D9DBDBFF";
    public static string ColorRamdomAugment = "4B9CD8FF";
    public static string ColorUnknownAgument = "858B8CFF";

    private GameObject mAttributeUpgradeVFX;

    /// <summary>
    /// Level gain being previewed, set by SetUpgradeLv.
    /// </summary>
    private short mAddLv;

    private Instance.Staff mStaff;
    private Instance.Vehicle mVehicle;
    private List<GameObject> mEffects = new List<GameObject>();

    

    void OnDestroy()
    {
		ClearVFXS();
    }
    public void SetStaff(Instance.Vehicle vehicle, Instance.Staff staff)
    {
        mStaff = staff;
        mVehicle = vehicle;

        //card settings.
        StaffTable.Data tableData = StaffTable.Get(staff.mKind);
        this.staffName.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffRatingColor(tableData.mRating), Localization2.GetBold(tableData.mNameId));
        this.level.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(staff.mLevel), string.Format(Localization2.Get("tank_staff_level"), staff.mLevel));
        
        // Replaces the last character of the current sprite name with the rating. For example, a
        // name ending in '1' becomes one ending in '4' for rating 4. This only holds for
        // single-digit ratings.
        this.rating.spriteName = rating.spriteName.Substring(0, rating.spriteName.Length - 1) + tableData.mRating.ToString();
        ABM.Bind("ui/textures", "staff_border_s_" + tableData.mRating.ToString(), border);
        this.slotName.text = Localization2.GetBold("staff_slot_short_" + tableData.mApplicableSlot.ToString());
        this.slotIcon.spriteName = "staff_slot_" + tableData.mApplicableSlot.ToString();
        ABM.Bind("ui/icon/staff", tableData.mNameId, icon);


        // basic attribute
        for (int i = 0; i < 3; i++)
        {
            this.basicAttribute[i].gameObject.SetActive(i < tableData.mNumAugmentations);
            if (i < tableData.mNumAugmentations)
            {
                // Linear growth: base + level × delta. For example, base 10, delta 2 and level 3
                // give 16 now and 18 at level 4.
                float currentValue = tableData.mAugmentations[i].mBaseData + staff.mLevel * tableData.mAugmentations[i].mDeltaData;
                float elevelup = tableData.mAugmentations[i].mBaseData + (staff.mLevel + 1) * tableData.mAugmentations[i].mDeltaData;
                this.basicAttribute[i].SetData(GameUtility.AugmentTypeToString(tableData.mAugmentations[i].mType), currentValue, elevelup, false);
            }
        }


        // random attribute
        for (int i = 0; i < staff.mAugmentType.Length; i++)
        {

            int realIndex = i;
            // A staff of rating r uses the first StaffRandomAugmentActive[r-1] random slots, and
            // later rows are blanked. The rating must be at least 1 to index the array.
            if (i < Defines.StaffRandomAugmentActive[tableData.mRating - 1])
            {
                // A slot counts as unlocked once the level reaches its unlock level and its type
                // is set (≥ 0). Otherwise the row shows the type plus an unlock hint in the grey
                // color.
                if (staff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[i] && staff.mAugmentType[i] >= 0)
                {
                    randomAngmentNames[realIndex].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)staff.mAugmentType[i]), ColorRamdomAugment);
                    StaffRandomAugmentTable.Data randomTableData = StaffRandomAugmentTable.Get(staff.mAugmentType[i]);
                    // {0:P} formats the absolute table value as a percentage, so 0.05 shows as
                    // 5.00 %. The value is picked by this slot's augment level.
                    randomAngments[realIndex].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(randomTableData.mData[staff.mAugmentLevel[i]])), ColorRamdomAugment);
                }
                else
                {
                    string optionTip = string.Format(Localization2.Get("tank_random_property_1"), Defines.StaffRandomAugmentUnlockLevel[i]);
                    randomAngmentNames[realIndex].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)staff.mAugmentType[i]) + optionTip, ColorUnknownAgument);
                    StaffRandomAugmentTable.Data randomTableData = StaffRandomAugmentTable.Get(staff.mAugmentType[i]);
                    randomAngments[realIndex].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(randomTableData.mData[staff.mAugmentLevel[i]])), ColorUnknownAgument);
                }
            }

            else
            {
                randomAngmentNames[realIndex].text = string.Empty;
                randomAngments[realIndex].text = string.Empty;
            }
        }

        // skill
        SkillTable.Data skillData = SkillTable.Get(staff.mSkillKind);
        if (skillData != null)
        {
            this.skillRoot.gameObject.SetActive(true);
            this.skillName.text = Localization2.GetBold(skillData.mNameId);
            this.skillIcon.spriteName = skillData.mImageId;
            string desc = GameUtility.GetPassiveSkillDesc(skillData, staff.mLevel, 0);
            this.skillDesc.text = GameUtility.Bold(desc);
        }
        else
        {
            this.skillRoot.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Repeats SetStaff's attribute drawing, but previews mLevel + lv. Base rows show the value at
    /// that level. Random slots that would unlock within lv levels use the unlocked color but keep
    /// the hint text. Base row visibility is left as SetStaff set it.
    /// </summary>
    public void SetUpgradeLv(short lv)
    {
        mAddLv = lv;

        StaffTable.Data tableData = StaffTable.Get(mStaff.mKind);

        // basic attribute
        for (int i = 0; i < 3; i++)
        {
            if (i < tableData.mNumAugmentations)
            {
                float currentValue = tableData.mAugmentations[i].mBaseData + this.mStaff.mLevel * tableData.mAugmentations[i].mDeltaData;
                float elevelup = tableData.mAugmentations[i].mBaseData + (this.mStaff.mLevel + mAddLv) * tableData.mAugmentations[i].mDeltaData;
                this.basicAttribute[i].SetData(GameUtility.AugmentTypeToString(tableData.mAugmentations[i].mType), currentValue, elevelup, false);
            }
        }
        for (int i = 0; i < mStaff.mAugmentType.Length; i++)
        {

            int realIndex = i;
            if (i < Defines.StaffRandomAugmentActive[tableData.mRating - 1])
            {
                if (mStaff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[i] && mStaff.mAugmentType[i] >= 0)
                {
                    randomAngmentNames[realIndex].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)mStaff.mAugmentType[i]), ColorRamdomAugment);
                    StaffRandomAugmentTable.Data randomTableData = StaffRandomAugmentTable.Get(mStaff.mAugmentType[i]);
                    randomAngments[realIndex].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(randomTableData.mData[mStaff.mAugmentLevel[i]])), ColorRamdomAugment);
                }
                else if (mStaff.mLevel + mAddLv >= Defines.StaffRandomAugmentUnlockLevel[i])
                {
                    string optionTip = string.Format(Localization2.Get("tank_random_property_1"), Defines.StaffRandomAugmentUnlockLevel[i]);
                    randomAngmentNames[realIndex].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)mStaff.mAugmentType[i]) + optionTip, ColorRamdomAugment);
                    StaffRandomAugmentTable.Data randomTableData = StaffRandomAugmentTable.Get(mStaff.mAugmentType[i]);
                    randomAngments[realIndex].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(randomTableData.mData[mStaff.mAugmentLevel[i]])), ColorRamdomAugment);
                }
                else
                {
                    string optionTip = string.Format(Localization2.Get("tank_random_property_1"), Defines.StaffRandomAugmentUnlockLevel[i]);
                    randomAngmentNames[realIndex].text = GameUtility.ColoredString(GameUtility.AugmentTypeToString((AugmentType)mStaff.mAugmentType[i]) + optionTip, ColorUnknownAgument);
                    StaffRandomAugmentTable.Data randomTableData = StaffRandomAugmentTable.Get(mStaff.mAugmentType[i]);
                    randomAngments[realIndex].text = GameUtility.ColoredString(string.Format("{0:P}", Mathf.Abs(randomTableData.mData[mStaff.mAugmentLevel[i]])), ColorUnknownAgument);
                }
            }

            else
            {
                randomAngmentNames[realIndex].text = string.Empty;
                randomAngments[realIndex].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Creates an empty holder as a sibling of target, at target's local position plus offset. It
    /// then places the effect at the holder's world position, converted into this card's local
    /// space. Index 1 picks one effect variant and any other value picks the other. Both the holder
    /// and the effect go into mEffects.
    /// </summary>
    void SetAttibuteUpgradeVFX(GameObject target, int index,Vector3 offset)
    {
        GameObject obj = null;
        if (index == 1)
        {
            obj = UIEffect.Play("tank_attribute_upgrade_1");
        }
        else
        {
            obj = UIEffect.Play("tank_attribute_upgrade");
        }

        GameObject tempEffectHolder = new GameObject();
        
        tempEffectHolder.transform.SetParent(target.transform.parent);
        tempEffectHolder.transform.localScale = target.transform.localScale;
        tempEffectHolder.transform.localPosition = target.transform.localPosition;
        tempEffectHolder.transform.localPosition += offset;
        mEffects.Add(tempEffectHolder);


        obj.transform.localPosition = this.transform.InverseTransformPoint(tempEffectHolder.transform.position);
        mEffects.Add(obj);
    }

    /// <summary>
    /// Clears this object's coroutines first, so a new run replaces one in progress. Effects
    /// already spawned are not cleared here.
    /// </summary>
    public void ShowAttibuteUpgradeVFX()
    {
        Coroutines.Clear(gameObject);
        Coroutines.Append(gameObject, StateUpgradeVfx(), "UpgradeVFX");
    }

    /// <summary>
    /// Runs in two passes. First, variant 1 effects, shifted 236 units right, go on every visible
    /// base row and on each newly unlocked random row. After 0.3 s, variant 0 effects go at the
    /// rows' own positions, with the random rows spaced 0.1 s apart.
    /// </summary>
    IEnumerable StateUpgradeVfx()
    {

        Vector3 vfxOffeset = new Vector3(236, 0, 0);
        //for basicAttribute
        for (int i = 0; i < 3; i++)
        {
            if (basicAttribute[i].gameObject.activeSelf)
            {
                SetAttibuteUpgradeVFX(basicAttribute[i].gameObject, 1, vfxOffeset);
            }
        }

        {
            
            // fromcount counts active slots already unlocked at
            // StaffUpgradePanel.StaffLevelWhenClick, and count counts those unlocked at the
            // current level. Rows from fromcount up to count get effects. For example, one slot
            // unlocked before and three now gives rows 1 and 2.
            int fromcount = 0;
            int count = 0;

            //for randomAttribute
            StaffTable.Data staffData = StaffTable.Get(mStaff.mKind);
            for (int i = 0; i < Defines.StaffRandomAugmentUnlockLevel.Length; i++)
            {
                if (i < Defines.StaffRandomAugmentActive[staffData.mRating - 1])
                {
                    if (StaffUpgradePanel.StaffLevelWhenClick >= Defines.StaffRandomAugmentUnlockLevel[i])
                    {
                        fromcount++;
                    }
                    if (mStaff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[i])
                    {
                        count++;
                    }
                }
            }
            for (int i = fromcount; i < count; i++)
            {
                SetAttibuteUpgradeVFX(randomAngments[i].transform.parent.gameObject, 1, vfxOffeset);
            }

            yield return CoroutineUtils.Wait(0.3f);

            for (int i = 0; i < 3; i++)
            {
                if (basicAttribute[i].gameObject.activeSelf)
                {
                    SetAttibuteUpgradeVFX(basicAttribute[i].gameObject, 0, Vector3.zero);
                }
            }

            for (int i = fromcount; i < count; i++)
            {
                SetAttibuteUpgradeVFX(randomAngments[i].transform.parent.gameObject, 0, Vector3.zero);
                yield return CoroutineUtils.Wait(0.1f);
            }
        }
    }

    //새로운 Effect를 시작하기전에 옛날 Effect를 정리한다..
	public void ClearVFXS()
	{
		// Object.Destroy takes effect at the end of the frame. The list is cleared so the next run
		// starts empty.
		for (int i = 0; i < mEffects.Count; i++)
		{
			Destroy(mEffects[i]);
		}
		mEffects.Clear();
	}
    
}
