/*
 * Fills one staff card in a chest reward view from the staff table and, when given, a staff
 * instance. Both public setters pass through SetStaff, which sets the icon, border, rating, name,
 * fixed augments and slot. With an instance it also shows random augments and the skill; with only
 * a kind it hides them. A UI effect is created for each card, kept on the border's position every
 * frame, and toggled and destroyed along with the card.
 */
using UnityEngine;

public class ChestStaffItem : MonoBehaviour {

    public UITexture icon;
    public UITexture border;
    public UISprite rating;
    public UILabel staffName;
    public UILabel slot;
    public UISprite slotIcon;

    public UILabel[] augTitle = new UILabel[3];
    public UILabel[] augData = new UILabel[3];
    public UIWidget augMask;

    public Transform skillRoot;
    public UISprite skillIcon;
    public UILabel skillName;

    public UILabel[] randAugTitle = new UILabel[3];
    public UILabel[] randAugData = new UILabel[3];

    /// <summary>
    /// Glow effect created by SetEffect, one per card; each new SetStaff destroys the previous one
    /// first. It is shown, hidden and destroyed along with this component.
    /// </summary>
    private GameObject mEffect;

    void OnEnable()
    {
        if (mEffect != null)
        {
            mEffect.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (mEffect != null)
        {
            mEffect.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (mEffect != null)
        {
            // The effect is positioned in the root's local space, so its position is recomputed
            // each frame from the border's world position to follow the card as it moves or
            // tweens.
            mEffect.transform.localPosition = this.gameObject.transform.root.InverseTransformPoint(border.transform.position);
        }
    }

    void OnDestroy()
    {
        if (mEffect != null)
        {
            GameObject.DestroyImmediate(mEffect);
        }
    }
    
    public void SetStaffInstance(Instance.Staff staff)
    {
        if (staff == null)
        {
            return;
        }

        SetStaff(staff.mKind, staff);
    }

    public void SetStaffKind(short staffKind)
    {
        SetStaff(staffKind, null);
    }

    /// <summary>
    /// A null staff means kind-only display: table data drives everything, and instance-only rows
    /// (random augments and skill) are hidden.
    /// </summary>
    private void SetStaff(short kind, Instance.Staff staff)
    {
        var data = StaffTable.Get(kind);

        ABM.Bind("ui/icon/staff", data.mNameId, icon);
        ABM.Bind("ui/textures", "staff_recruit_border_" + data.mRating, border);
        rating.spriteName = "tank_rating_s_" + data.mRating;

        staffName.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffRatingColor(data.mRating), Localization2.GetBold(data.mNameId));

        // Three fixed rows: those below mNumAugmentations are shown and filled, the rest hidden.
        // With 2 augmentations, rows 0 and 1 show and row 2 hides.
        for (int i = 0; i < 3; ++i)
        {
            augTitle[i].gameObject.SetActive(i < data.mNumAugmentations);
            augData[i].gameObject.SetActive(i < data.mNumAugmentations);
            if (i < data.mNumAugmentations)
            {
                augTitle[i].text = GameUtility.AugmentTypeToString(data.mAugmentations[i].mType);
                // The base value is a fraction shown as a percentage with its sign dropped, so
                // -0.05 displays like 5.00 %.
                augData[i].text = string.Format("{0:P}", Mathf.Abs(data.mAugmentations[i].mBaseData));
            }
        }
        if(augMask != null)
            augMask.height = 24 + data.mNumAugmentations * 30;

        slot.text = Localization2.GetBold("staff_slot_short_" + data.mApplicableSlot);
        slotIcon.spriteName = "staff_slot_" + data.mApplicableSlot;

        SetEffect(data);
        if (staff == null)
        {
            for (int i = 0; i < Defines.NumStaffRandomAugment; ++i)
            {
                if (randAugTitle[i] != null)
                {
                    randAugTitle[i].gameObject.SetActive(false);
                }
                if (randAugData[i] != null)
                {
                    randAugData[i].gameObject.SetActive(false);
                }
            }
            skillRoot.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < Defines.NumStaffRandomAugment; ++i)
            {
                // The rating is 1-based, so rating 1 reads entry 0 of StaffRandomAugmentActive;
                // only that many leading random rows are shown.
                if (i < Defines.StaffRandomAugmentActive[data.mRating - 1])
                {
                    randAugTitle[i].gameObject.SetActive(true);
                    randAugData[i].gameObject.SetActive(true);
                    var tip = string.Format(Localization2.Get("tank_random_property_1"), Defines.StaffRandomAugmentUnlockLevel[i]);
                    randAugTitle[i].text = GameUtility.AugmentTypeToString((AugmentType)staff.mAugmentType[i]) + tip;
                    var sardata = StaffRandomAugmentTable.Get(staff.mAugmentType[i]);
                    // The instance's augment level indexes the per-type mData array, and the value
                    // is shown as an absolute percentage.
                    randAugData[i].text = string.Format("{0:P}", Mathf.Abs(sardata.mData[staff.mAugmentLevel[i]]));
                }
                else
                {
                    randAugTitle[i].gameObject.SetActive(false);
                    randAugData[i].gameObject.SetActive(false);
                }
            }
            // A skill kind of 0 or less hides the skill row; a skill kind with no table entry
            // leaves its name and icon unchanged.
            skillRoot.gameObject.SetActive(staff.mSkillKind > 0);
            if (staff.mSkillKind > 0)
            {
                var skillData = SkillTable.Get(staff.mSkillKind);
                if (skillData != null)
                {
                    skillName.text = Localization2.GetBold(skillData.mNameId);
                    skillIcon.spriteName = skillData.mImageId;
                }
            }
        }
    }

    private void SetEffect(StaffTable.Data data)
    {
        if (mEffect != null)
        {
            GameObject.DestroyImmediate(mEffect);
        }

        // The effect name is built from the rating plus 3, so rating 2 plays "crew_evolve_5".
        mEffect = UIEffect.Play("crew_evolve_" + (data.mRating+3), true, true);
        mEffect.transform.localPosition = this.gameObject.transform.root.InverseTransformPoint(border.transform.position);
        mEffect.SetActive(true);
    }
}
