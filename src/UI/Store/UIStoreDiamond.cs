/*
 * Diamond tab. Start sets up each grid child as a StoreDiamondItem with its index, price and
 * amount taken from the parallel arrays, so child order must match table order. Buying checks
 * tickets, builds a confirmation text, and on OK does one of two things. A week card (0) or month
 * card (1) is bought through FreecaPurchase with 7 or 30 days; any other index is sent as
 * PurchaseDiamond. The card purchase event refreshes the remaining days on every item.
 */
using UnityEngine;
using Event = EventEnum;
using System.Collections.Generic;

public class StoreDiamond : MonoBehaviour
{
    public UIGrid pGrid;

    /// <summary>
    /// Index 0 is the week card, 1 the month card, and 2 and up are diamond packs. Both arrays need
    /// at least as many entries as the grid has children.
    /// </summary>
    public static readonly int[] DiamondPurchaseAmount = new int[6]
    {
        68, 288, 588, 888, 1288, 1688 
    };

    public static readonly int[] DiamondPurchasePrice = new int[6] 
    {
        68, 288, 588, 888, 1288, 1688 
    };

    void Start()
    {
        Events.Subscribe<int, int>(Event.Recharge, OnRecharge);
        Events.Subscribe(Event.FreecaPurchase, OnFreecaPurchase);

        List<Transform> childList = pGrid.GetChildList();
        short index = 0;
        foreach (Transform child in childList)
        {
            child.GetComponent<StoreDiamondItem>().Setup(this,index,DiamondPurchasePrice[index],DiamondPurchaseAmount[index]);
            index++;
        }
    }

    void OnRecharge(int goodsType, int amount)
    {
        // Only goods type 0 shows the diamond recharge popup.
        if(goodsType == 0)
            Popup.Show(Localization2.Get("recharge_success_diamond").Replace("{0}",amount.ToString()));
    }

    void OnFreecaPurchase()
    {
        List<Transform> childList = pGrid.GetChildList();
        foreach (Transform child in childList)
        {
            child.GetComponent<StoreDiamondItem>().Refresh();
        }
    }

    public void OnButtonPurchaseGold(short index)
    {
        if(index >= 0 && index < DiamondPurchaseAmount.Length)
        {
            Price price = new Price();
            price.Add(Currency.Ticket, DiamondPurchasePrice[index]);
            if (!price.Affordable())
            {
                CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
                return;
            }

            string text = Localization2.Get("vehicle_purchase_confirm");
            // N0 adds group separators; for example, 1288 becomes "1,288" in an English culture.
            text = text.Replace("{0}", ":tickets" + DiamondPurchasePrice[index].ToString("N0"));
            
            if (index == 0)
                text = text.Replace("{1}", Localization2.Get("store_week_card"));
            else if (index == 1)
                text = text.Replace("{1}", ":diamond" + Localization2.Get("store_month_card"));
            else
                text = text.Replace("{1}", ":diamond" + GameUtility.AmountString(DiamondPurchaseAmount[index]));
            
            Notification.Show(text, 2);
            // The index travels boxed as object and is unboxed as short in RequestPurchaseDiamond,
            // so it must stay a short.
            Notification.SetCallbackOK(RequestPurchaseDiamond, index);
        }
    }

    void RequestPurchaseDiamond(object data)
    {
        short  type = (short)data;

        if(type == 0)
        {
            ServerUtils.FreecaPurchase(7);
        }
        else if(type == 1)
        {
            ServerUtils.FreecaPurchase(30);
        }
        else
        {
            NetPacket packet = NetPacket.Create(UserMessage.PurchaseDiamond);
            packet.Push((short)type);
            Servers.Forward.Send(packet);
        }
        Popup.Show(Localization2.Get("piece_purchase_success"));
    }
}
