/*
 * A row in the pending join-request list. It shows a CompanyRequest's name, icon, level and rank,
 * and its agree and decline buttons send a reply to the server for that request's player.
 */
using UnityEngine;
using System;

public class CompanyRequestItem : ScrollItem
{
    public readonly static Vector2 Size = new Vector2(1496, 196);

    static GameObject mTemplate;

    [SerializeField]
    UILabel mName;
    [SerializeField]
    UISprite mIcon;
    [SerializeField]
    UILabel mLevel;
    [SerializeField]
    LadderRankIconMini mMilitary;

    public static void SetTemplate(GameObject _template)
    {
        mTemplate = _template;
    }

    public static CompanyRequestItem GetNew()
    {
        GameObject clone = UnityEngine.Object.Instantiate(mTemplate);
        return clone.GetComponent<CompanyRequestItem>();
    }

    /// <summary>
    /// Data that is not a request clears the name, icon and level labels; the rank icon keeps its
    /// state.
    /// </summary>
    public override void SetData(object data)
    {
        mData = data;
        if (mData is DataStructure.CompanyRequest)
        {
            SetData(data as DataStructure.CompanyRequest);
        }
        else
        {
            mName.text = string.Empty;
            mIcon.spriteName = string.Empty;
            mLevel.text = string.Empty;
        }
    }

    /// <summary>
    /// req is expected to be non-null; the object overload only calls this after a type check.
    /// </summary>
    public void SetData(DataStructure.CompanyRequest req)
    {
        mName.text = req.mName;
        mIcon.spriteName = req.mIcon.ToString();
        mLevel.text = string.Format(Localization2.Get("company_member_lv"), req.mLevel);
        mMilitary.SetPoint(req.mPoint,req.mRoundDown,req.mGrand); 
    }

    /// <summary>
    /// Agree sends 1 and decline sends 0 for the request's mPlayer. Both read the mData stored by
    /// SetData.
    /// </summary>
    public void OnBtnAgreeClick()
    {
        DataStructure.CompanyRequest req = mData as DataStructure.CompanyRequest;
        ServerUtils.CompanyRequestReply(req.mPlayer, 1);
    }

    public void OnBtnDeclineClick()
    {
        DataStructure.CompanyRequest req = mData as DataStructure.CompanyRequest;
        ServerUtils.CompanyRequestReply(req.mPlayer, 0);
    }
}
