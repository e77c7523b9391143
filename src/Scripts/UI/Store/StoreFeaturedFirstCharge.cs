/*
 * Controls the first-charge reward button, where sales id 0 stands for this reward. Setup
 * subscribes to purchase results, and each reset picks a state. If id 0 is already in the
 * purchased list, the button is hidden. If money has been spent, it offers a redeem. Otherwise it
 * offers a charge, which jumps to the diamond tab.
 */
using UnityEngine;
using Event = EventEnum;

public class StoreFeaturedFirstCharge : MonoBehaviour
{
    public UIButton2 pChargeBtn;
    public UILabel pChargeLabel;

    public void Setup()
    {
        Events.Subscribe<int>(Event.SalesRewardPurchase, OnSalesRewardPurchase);
        ResetChargeButtonState();
    }

    void OnEnable()
    {
        ResetChargeButtonState();
    }

    void OnSalesRewardPurchase(int salesId)
    {
        // Only sales id 0 concerns this button; the hot-selling section handles the other ids.
        if (salesId != 0) return;
        ResetChargeButtonState();
    }

    void ResetChargeButtonState()
    {
        if (LocalRewards.SalesPurchasedList.Contains(0))
        {
            pChargeBtn.gameObject.SetActive(false);
            return;
        }
        if (LocalAccount.Data.mMoneySpent > 0)
        {
            pChargeBtn.isEnabled = true;
            pChargeLabel.text = GameUtility.Bold
            (string.Format(Localization2.Get("firstcharge_redeem")));
        }
        else
        {
            pChargeBtn.isEnabled = true;
            pChargeLabel.text = GameUtility.Bold
            (string.Format(Localization2.Get("firstcharge_charge")));
        }
    }

    public void OnChargeButtonClicked()
    {
        if (LocalRewards.SalesPurchasedList.Contains(0)) return;

        if (LocalAccount.Data.mMoneySpent > 0)
        {
            NetPacket packet = NetPacket.Create(UserMessage.SalesRewardPurchase);
            packet.Push(0);
            Servers.Forward.Send(packet);
            // Stays disabled until the SalesRewardPurchase event for id 0 triggers a reset.
            pChargeBtn.isEnabled = false;
        }
        else
        {
            StorePanel.instance.SetTab(Merchandise.Diamond);
        }
    }
}
