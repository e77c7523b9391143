/*
 * Runs the hot-selling packs, whose ids come from array position: item i gets id i+1. A click
 * records the pack id and opens the reward preview, with PurchaseDelegate as its buy action. That
 * action checks tickets, disables the item's button and sends the purchase. The purchase event
 * then refreshes every item and re-enables that button.
 */
using UnityEngine;
using Event = EventEnum;
using System.Collections.Generic;

public class StoreFeaturedHotSelling : MonoBehaviour
{
    public StoreHotSellingItem[] pSellingItems;
    public StoreShowReward pShowReward;

    /// <summary>
    /// Holds -1 until an item is clicked and a 1-based sales id after that, hence the -1 when
    /// indexing pSellingItems.
    /// </summary>
    private int mPurchaseIndex;

    public void Setup()
    {
        Events.Subscribe<int>(Event.SalesRewardPurchase, OnSalesRewardPurchase);
        for (int i = 0; i < pSellingItems.Length; i++)
        {
            pSellingItems[i].Setup(this, (short)(i + 1));
        }
        pShowReward.gameObject.SetActive(false);
        mPurchaseIndex = -1;
    }

    void OnSalesRewardPurchase(int salesId)
    {
        // Id 0 is the first-charge reward, handled by the other section.
        if (salesId == 0) return;
        for (int i = 0; i < pSellingItems.Length; i++)
        {
            pSellingItems[i].Refresh((short)salesId);
        }
        pSellingItems[mPurchaseIndex - 1].GetComponent<UIButton2>().isEnabled = true;
    }

    void PurchaseDelegate()
    {
        Price price = new Price();
        price.Add(Currency.Ticket, RewardTable.GetSalesReward((short)mPurchaseIndex).mCurrentPrice);
        if (!price.Affordable())
        {
            CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
            return;
        }
        pSellingItems[mPurchaseIndex - 1].GetComponent<UIButton2>().isEnabled = false;
        NetPacket packet = NetPacket.Create(UserMessage.SalesRewardPurchase);
        packet.Push((int)mPurchaseIndex);
        Servers.Forward.Send(packet);
    }

    public void OnButtonSellingItemClicked(short index, string price, List<DataStructure.Reward> rewards)
    {
        mPurchaseIndex = index;
        pShowReward.ShowRewards(price, rewards, PurchaseDelegate);
    }
}
