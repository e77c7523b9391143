/*
 * A pooled member-list row. GetNew clones a static template, SetData fills the widgets for a
 * CompanyMember or clears them, and the manage button raises onMangerClick with the row and its
 * member.
 */
using UnityEngine;
using System;

public class CompanyMemberItem : ScrollItem
{
    /// <summary>
    /// Row size in layout units, passed by CompanyMember to its scroll helper.
    /// </summary>
    public readonly static Vector2 Size = new Vector2(1496, 196);

    /// <summary>
    /// Shared by every row. SetTemplate has to run before GetNew, as CompanyMember.Awake does.
    /// </summary>
    static GameObject mTemplate;

    [SerializeField]
    UILabel mName;
    [SerializeField]
    UISprite mIcon;
    [SerializeField]
    GameObject mPosition;
    [SerializeField]
    GameObject mPosition2;
    [SerializeField]
    UILabel mLevel;
    [SerializeField]
    UILabel mLastOnline;
    [SerializeField]
    LadderRankIconMini mMilitary;

    [SerializeField]
    public UIButton2 mBtnManage;

    DataStructure.CompanyMember mMember;

    public static void SetTemplate(GameObject _template)
    {
        mTemplate = _template;
    }

    public static CompanyMemberItem GetNew()
    {
        GameObject clone = UnityEngine.Object.Instantiate(mTemplate);
        return clone.GetComponent<CompanyMemberItem>();
    }

    /// <summary>
    /// Any data that is not a CompanyMember casts to null and takes the clearing branch.
    /// </summary>
    public override void SetData(object data)
    {
        mData = data;
        SetData(data as DataStructure.CompanyMember);
    }

    public void SetData(DataStructure.CompanyMember member)
    {
        mMember = member;
        if (member != null)
        {
            mName.text = member.mName;
            mIcon.spriteName = member.mIcon.ToString();

            // Position 0 shows the mPosition badge. Other positions show mPosition2 with text from
            // the key company_position_N, e.g. company_position_3 for position 3.
            if (member.mPosition == 0)
            {
                mPosition2.SetActive(false);
                mPosition.SetActive(true);
            }
            else
            {
                mPosition.SetActive(false);
                mPosition2.SetActive(true);
                mPosition2.GetComponentInChildren<UILabel>().text = Localization2.Get(string.Format("company_position_{0}", member.mPosition));
            }

            mLevel.text = string.Format(Localization2.Get("company_member_lv"), mMember.mLevel);

            mLastOnline.text = Localization2.Get("company_member_status_" + mMember.mStatu);

            mMilitary.SetPoint(mMember.mPoint, mMember.mRoundDown, mMember.mGrand);

            // The manage button shows only when the local player is a member at position 0 and
            // this row belongs to someone else.
            DataStructure.CompanyMember manager = LocalCompany.Instance.GetMember(LocalAccount.Data.mAccountID);
            mBtnManage.gameObject.SetActive(null != manager && manager.mPosition == 0 && member.mPlayer != LocalAccount.Data.mAccountID);
        }
        else
        {
            // Clearing leaves the level, status and military rank widgets untouched.
            mName.text = string.Empty;
            mIcon.spriteName = string.Empty;
            mPosition.SetActive(false);
            mPosition2.SetActive(false);
            mBtnManage.gameObject.SetActive(false);
        }
    }

    public Action<CompanyMemberItem, DataStructure.CompanyMember> onMangerClick;
    /// <summary>
    /// Bound to the manage button; passes this row and its current member, which may be null.
    /// </summary>
    public void OnMangerClick()
    {
        if (null != onMangerClick)
        {
            onMangerClick(this, mMember);
        }
    }
}
