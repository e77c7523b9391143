/*
 * Lists the pending join requests from LocalCompany.Instance.Requests in a pooled scroll view.
 * Show activates the panel and rebuilds the list, and momentum scrolling updates the layout. Every
 * reply result from the server rebuilds the list again, after showing an error popup when the code
 * is non-zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompanyRequests : MonoBehaviour
{
    ObjectPool<ScrollItemProxy<CompanyRequestItem>> mTargetPool = new ObjectPool<ScrollItemProxy<CompanyRequestItem>>();
    List<ScrollItemProxy<CompanyRequestItem>> mTargets = new List<ScrollItemProxy<CompanyRequestItem>>();

    [SerializeField]
    UIScrollView mReqScroll;
    [SerializeField]
    GameObject mReqRoot;
    [SerializeField]
    GameObject mReqTemplate;
    ScrollItemHelper<CompanyRequestItem> mScrollHelper;
    Vector2 mScrollSize;

    const int column = 1;
    const int rowNum = 4;

    #region unity
    void Awake()
    {
        mReqScroll.gameObject.SetActive(true);
        mReqScroll.onMomentumMove = OnScroll;
        mScrollHelper = new ScrollItemHelper<CompanyRequestItem>(mReqScroll);
        // The row template is stored statically on CompanyRequestItem, so it has to be set before
        // any row is created.
        CompanyRequestItem.SetTemplate(mReqTemplate);

        Events.Subscribe<short>(EventEnum.OnCompanyRequestReply, OnRequestReply);
    }

    void RefreshReqListing()
    {
        mScrollSize = new Vector2(mReqScroll.panel.width, mReqScroll.panel.height);

        List<DataStructure.CompanyRequest> reqs = LocalCompany.Instance.Requests;

        // Grows the proxy list from the pool or releases surplus proxies from the front, then
        // binds request i to proxy i. For example, 2 requests and 3 proxies release one proxy.
        int countRequire = reqs.Count - mTargets.Count;
        ScrollItemProxy<CompanyRequestItem> newProxy = null;
        for (int i = 0; i < countRequire; ++i)
        {
            newProxy = mTargetPool.Allocate();
            newProxy.Parent = mReqRoot.transform;
            mTargets.Add(newProxy);
        }
        if (countRequire < 0)
        {
            for (int i = 0; i < -countRequire; ++i)
            {
                mTargets[0].Reset();
                mTargetPool.Release(mTargets[0]);
                mTargets.RemoveAt(0);
            }
        }

        for (int i = 0; i < mTargets.Count; i++)
        {
            mTargets[i].Data = reqs[i];
        }

        mScrollHelper.Update(mTargets, CompanyRequestItem.Size, rowNum, column, true, true, true);

        // Selects the first row, passing null as the click data.
        if (mTargets.Count>0)
        {
            mTargets[0].Instance.OnItemClick(null);
        }
    }
    #endregion

    #region callbacks
    void OnScroll()
    {
        mScrollHelper.Update(mTargets, CompanyRequestItem.Size, rowNum, column, false, false, false);
    }
    #endregion

    public void Show()
    {
        gameObject.SetActive(true);

        RefreshReqListing();
    }

    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The list is rebuilt whether or not the reply failed, so it always matches the current
    /// Requests list.
    /// </summary>
    public void OnRequestReply(short errcode)
    {
        if (errcode != 0)
        {
            Popup.Show(GameUtility.GetErrorCodeStr((ErrorCode)errcode));
        }
        RefreshReqListing();
    }
}
