/*
 * Shows one staff entry in a scrolling list, with its frame, icon, name, level and rating, and
 * records whether any vehicle has it equipped. Static state shared by all items drives two click
 * modes. Single mode highlights one item, keeps it in mLastActive and raises StaffSelected.
 * Multi-select adds or removes items in the shared mSelection list, limited by the Enough flag and
 * a 99-item cap, and raises StaffMultiSelected. SetTemplate must be called before GetNew creates
 * items, and each item builds its fade-out and trail effects once and destroys them with itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StaffItem : ScrollItem
{
    public static readonly Vector2 Size = new Vector2(800, 200);

    public UITexture image;
    public UISprite frame;
    public UILabel name;
    public UILabel level;
    public UISprite rating;
    public Transform contentRoot;
    public Transform highlight;
    public Transform selectFlag;

    private Instance.Staff mStaff;
    private bool mEquiped;
    private bool mInSection;

    private static GameObject mTemplate;

    /// <summary>
    /// These statics are shared by every StaffItem; Current and Selection expose them to other
    /// code.
    /// </summary>
    private static bool mMultiSelect = false;
    private static StaffItem mLastActive = null;
    private static List<StaffItem> mSelection = new List<StaffItem>();
    private static bool mEnough = false;

    private GameObject mVFXFadeout = null;
    private GameObject mVFXTrail = null;

    public Instance.Staff instance { get { return mStaff; } }
    public bool HasEquiped { get { return mEquiped; } }

    /// <summary>
    /// Turning multi-select off clears the shared selection; setting the same value again does
    /// nothing.
    /// </summary>
    public static bool MultiSelect
    {
        get { return mMultiSelect; }
        set
        {
            if (value != mMultiSelect)
            {
                mMultiSelect = value;
                if (!value) ClearSelection();
            }
        }
    }

    protected override bool DefaultClickEvent
    {
        get { return false; }
    }
    public static StaffItem Current
	{
		get{ return mLastActive;}
	}
    public static List<StaffItem> Selection { get { return mSelection; } }
    public static bool Enough { get { return mEnough; } set { mEnough = value; } }

    public static void SetTemplate(GameObject _template)
    {
        mTemplate = _template;
    }

    /// <summary>
    /// Instantiates the template stored by SetTemplate, so that call must come first.
    /// </summary>
    public static StaffItem GetNew()
    {
        return GameObject.Instantiate(mTemplate).GetComponent<StaffItem>();
    }

    /// <summary>
    /// Data that is not an Instance.Staff arrives as null, which only stores null and leaves the
    /// view unchanged.
    /// </summary>
    public override void SetData(object data)
    {
        SetData(data as Instance.Staff);
    }

    public void SetData(Instance.Staff staff)
    {
        mStaff = staff;

        if (mStaff != null)
        {
            StaffTable.Data data = StaffTable.Get(staff.mKind);
            frame.spriteName = "tank_Gearbg" + data.mRating;
            ABM.Bind("ui/icon/staff", "m_" + data.mNameId, image);
            name.text = Localization2.GetBold(data.mNameId);
            level.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(staff.mLevel), string.Format(Localization2.Get("tank_staff_level"), staff.mLevel));
            rating.spriteName = "tank_rating_s_" + data.mRating.ToString();
            highlight.gameObject.SetActive(false);
            selectFlag.gameObject.SetActive(false);

            RefreshEquipped();
        }
    }

    public void OnClicked()
    {
        // In single mode, a repeat click on the active item does nothing; an item without staff
        // still takes the highlight but raises no event.
        if (!MultiSelect)
        {
            if (mLastActive != this)
            {
                if (null != mLastActive) mLastActive.highlight.gameObject.SetActive(false);
                highlight.gameObject.SetActive(true);
                mLastActive = this;
				if(mStaff != null )
				{
                	Events.Invoke<StaffItem>(EventEnum.StaffSelected, this);
				}
            }
        }
        else
        {
            // The Enough and 99-item limits apply only when adding; removing an item always
            // succeeds.
            if (!mInSection)
            {
                if (Enough)
                {
                    Popup.Show(Localization2.Get("tank_staff_material_too_much"));
                    return;
                }
                if (mSelection.Count >= 99)
                {
                    Popup.Show(Localization2.Get("tank_staff_material_limit"));
                    return;
                }
            }
            Toggle(!mInSection);
            // Passes the new state, so true means the item was just added.
            Events.Invoke<StaffItem, bool>(EventEnum.StaffMultiSelected, this, mInSection);
        }
    }

    /// <summary>
    /// Scans each vehicle in the local inventory, slot by slot, for this staff's ID and stops at
    /// the first match; mStaff must be set.
    /// </summary>
    public void RefreshEquipped()
    {
        Instance.Vehicle vehicle = null;
        List<Instance.Vehicle> vehicles = LocalInventory.GetListOf<Instance.Vehicle>();
        foreach (Instance.Vehicle item in vehicles)
        {
            for (int i = 0; i < Defines.NumStaffSlots; ++i)
            {
                if (item.mStaffs[i] == mStaff.mID)
                {
                    vehicle = item;
                    break;
                }
            }

            if (vehicle != null)
            {
                break;
            }
        }

        mEquiped = !(vehicle == null);
    }

    void Toggle(bool select)
    {
        if (MultiSelect)
        {
            if (select)
            {
                if (!mInSection)
                {
                    mSelection.Add(this);
                    mInSection = true;
                }
            }
            else
            {
                if (mInSection)
                {
                    mSelection.Remove(this);
                    mInSection = false;
                }
            }

            highlight.gameObject.SetActive(select);
            selectFlag.gameObject.SetActive(select);
        }
    }

    /// <summary>
    /// Resets every selected item whose highlight still exists, then empties the shared list.
    /// </summary>
    public static void ClearSelection()
    {
        for (int i = 0; i < mSelection.Count; ++i)
        {
            if( null != mSelection[i].highlight)
            {
                mSelection[i].highlight.gameObject.SetActive(false);
                mSelection[i].mInSection = false;
            }
        }
        mSelection.Clear();
    }

    public void ShowFadeOutVFX(Transform parent)
    {
		// Any coroutine work already queued on this item is cleared before the fade-out step is
		// appended.
		if (Coroutines.Busy(gameObject))
			Coroutines.Clear(gameObject, false);

		Coroutines.Append(gameObject, this.StateFadeOutVFX(parent), "StateFadeOutVFX", 0);
    }

	IEnumerable StateFadeOutVFX(Transform parent)
	{
        // The effect is created once and reused; each later call only moves it to this item's
        // position in parent's space.
        if (null == mVFXFadeout)
        {
            mVFXFadeout = UIEffect.Play("crew_fusion_0", false, true);
        }

        mVFXFadeout.transform.localPosition = parent.InverseTransformPoint(transform.position);

		yield return null;
	}

	/// <summary>
	/// Places the trail effect at this item and moves it, through the given getter and setter,
	/// toward target's position over duratioin, with both positions expressed in parent's space.
	/// </summary>
	public void ShowTrailVFX(Transform parent, Transform target,float duratioin)
	{
        if (null == mVFXTrail)
        {
            mVFXTrail = UIEffect.Play("crew_fusion_1", false, true);
        }

        mVFXTrail.transform.localPosition = parent.InverseTransformPoint(transform.position);

        mVFXTrail.Begin(
            () => { return mVFXTrail.transform.localPosition; },
            (v) => { mVFXTrail.transform.localPosition = v; },
            parent.InverseTransformPoint(target.position), duratioin);
	}

    /// <summary>
    /// Destroys both effects along with the item.
    /// </summary>
    void OnDestroy()
    {
        if (null != mVFXFadeout)
        {
            GameObject.DestroyImmediate(mVFXFadeout);
        }

        if (null != mVFXTrail)
        {
            GameObject.DestroyImmediate(mVFXTrail);
        }
    }
}
