/*
 * One hot-selling pack entry. Setup fills the labels from the sales table for its id and shows the
 * purchased tag if the pack was already bought. Clicks on an unbought item pass the id, price text
 * and rewards up to the manager.
 */
using UnityEngine;

public class StoreHotSellingItem : MonoBehaviour
{
    public UILabel pTitle;
    public UILabel pOriginalPrice;
    public UILabel pCurrentPrice;
    public GameObject pPurchasedTag;

    private short mIndex;
    private RewardTable.SalesInfo mInfo;
    private StoreFeaturedHotSelling mManager;

    public void Setup(StoreFeaturedHotSelling mgr, short index)
    {
        mManager = mgr;
        mIndex = index;
        pTitle.text = string.Format(Localization2.Get("store_featured_gift" + index));
        mInfo = RewardTable.GetSalesReward(index);
        pOriginalPrice.text = string.Format(Localization2.Get("store_featured_orgprice"), " :tickets" + mInfo.mOriginalPrice);
        pCurrentPrice.text = string.Format(":tickets {0}", mInfo.mCurrentPrice);
        pPurchasedTag.SetActive(LocalRewards.SalesPurchasedList.Contains(index));
    }

    public void Refresh(short index)
    {
        // Refresh only ever turns the tag on, and only when the purchased id matches this item;
        // once shown, it stays.
        if (!pPurchasedTag.activeSelf)pPurchasedTag.SetActive(index == mIndex);
    }

    public void OnButtonSellingItemClicked()
    {
        if (pPurchasedTag.activeSelf) return;
        mManager.OnButtonSellingItemClicked(mIndex, string.Format(":tickets {0}", mInfo.mCurrentPrice), mInfo.mRewards);
    }
}
