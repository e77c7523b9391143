/*
 * A handbook grid of every staff definition, filtered by a rating tab and sorted by rating then
 * kind. Setup runs on the first enable once the scroll view has a panel, and it opens on tab 0.
 * Cells raise StaffHandbookClick, and the handler opens a detail panel with the owned count, which
 * OnStaffDetailClick closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StaffHandbook : MonoBehaviour
{
    public GameObject template;
    public UIScrollView scrollview;
    public Transform highlight;
    public Transform detailPanel;
    public StaffHandbookTab[] tabs = new StaffHandbookTab[5];
    public StaffInformation detailStaff;
    public UILabel detailOwned;

    ObjectPool<ScrollItemProxy<StaffHandbookItem>> mTargetPool = new ObjectPool<ScrollItemProxy<StaffHandbookItem>>();
    List<ScrollItemProxy<StaffHandbookItem>> mTargets = new List<ScrollItemProxy<StaffHandbookItem>>();
    ScrollItemHelper<StaffHandbookItem> scrollHelper;
    Vector2 mItemSize = new Vector2(408, 608);
    const int mCol = 4;
    const int mRow = 4;
    bool mInitialized;
    short mFilterRating;


    void OnEnable()
    {
        detailPanel.gameObject.SetActive(false);
        
        // Setup waits until scrollview.panel exists and is retried on each enable until it
        // succeeds.
        if (!mInitialized && null != scrollview.panel)
        {
            Initialize();
            mInitialized = true;
        }
    }
    
    void Initialize()
    {
        StaffHandbookItem.SetTemplate(template);
        scrollHelper = new ScrollItemHelper<StaffHandbookItem>(scrollview);
        scrollview.onMomentumMove = OnScroll;
        Events.Subscribe<StaffTable.Data>(EventEnum.StaffHandbookClick, new Events.HandlerImpl1<StaffTable.Data>.Method(OnStaffHandbookClick));

        OnButtonTab(0);
    }

    void OnScroll()
    {
        scrollHelper.Update(mTargets, mItemSize, mRow, mCol);
    }
    
    void RefreshStaffList()
    {
        var datas = StaffTable.GetAll();
        var cache = new List<StaffTable.Data>();
        foreach (var data in datas.Values)
        {
            // A filter of 0 keeps every rating.
            if (mFilterRating != 0 && data.mRating != mFilterRating) continue;
            
            cache.Add(data);
        }
        // Sorts ascending by rating, with ties broken by kind.
        cache.Sort((StaffTable.Data left, StaffTable.Data right) =>
        {
            if (left.mRating == right.mRating)
            {
                return left.mKind - right.mKind;
            }
            return left.mRating - right.mRating;
        });

        int change = cache.Count - mTargets.Count;

        for (int i = 0; i < change; i++)
        {
            var t = mTargetPool.Allocate();
            t.Parent = scrollview.transform;
            mTargets.Add(t);
        }


        // Surplus proxies return to the pool. The rest get fresh data below, so list order comes
        // from cache.
        if (change < 0)
        {
            for (int i = 0; i < -change; i++)
            {
                mTargets[0].Reset();
                mTargetPool.Release(mTargets[0]);
                mTargets.RemoveAt(0);
            }
        }


        for (int i = 0; i < mTargets.Count; i++)
        {
            mTargets[i].Data = cache[i];
        }
        
        scrollHelper.Update(mTargets, mItemSize, mRow, mCol, true, true, true);
    }

    /// <summary>
    /// The tab index doubles as the rating filter: 0 shows all, and n shows rating n. It must stay
    /// within the tabs array.
    /// </summary>
    public void OnButtonTab(Int16 index)
    {
        mFilterRating = index;
        RefreshStaffList();
        tabs[index].OnItemClick();

        // Moves the highlight to the clicked tab's height, keeping its x and z.
        highlight.localPosition = new Vector3(highlight.localPosition.x, tabs[index].transform.localPosition.y, highlight.localPosition.z);
    }
    
    public void OnStaffHandbookClick(StaffTable.Data staffData)
    {
        detailPanel.gameObject.SetActive(true);
        detailStaff.SetData(staffData);
        var owned = LocalInventory.GetStaffCountByKind(staffData.mKind);
        detailOwned.text = string.Format(Localization2.GetBold("staff_owned"), owned);
    }
    public void OnStaffDetailClick()
    {
        detailPanel.gameObject.SetActive(false);
    }

    
}
