/*
 * Raffle button for a fixed pull count and ticket cost set by StoreSlot. On click it checks a
 * vehicle condition and the ticket balance, then asks StoreSlot to send the raffle.
 */
using UnityEngine;

public class StoreSlotBtn : MonoBehaviour
{
    public UILabel pCost;
    public UILabel pTimes;

    private StoreSlot mManager;
    private short mTimes;
    private long mCost;

    public void Setup(StoreSlot mgr, long cost, short times)
    {
        mManager = mgr;
        gameObject.GetComponent<UIButton2>().isEnabled = true;
        pCost.text = string.Format(Localization2.Get("shop_slotcostticket"), cost);
        mCost = cost;
        pTimes.text = string.Format(Localization2.Get("shop_slottimes"), times);
        mTimes = times;
    }

    public void SetButtonEnable(bool value)
    {
        // StoreSlot disables both buttons while a spin runs and re-enables them when it ends.
        gameObject.GetComponent<UIButton2>().isEnabled = value;
    }

    public void OnButtonClicked()
    {
        // Checks the reward of raffle slot 1. If it is a vehicle the player already owns, pulling
        // is blocked with a popup.
        DataStructure.Reward reward = RewardTable.GetRaffleReward(1).mReward;
        if (reward.mType == RewardType.Vehicle)
        {
            Instance.Vehicle vehicle = LocalInventory.GetVehicleByKind(reward.mShortParam);
            if (vehicle != null && vehicle.mOwned)
            {
                Popup.Show(Localization2.Get("shop_slotunable"));
                return;
            }
        }

        Price price = new Price();
        price.Add(Currency.Ticket, mCost);
        if (!price.Affordable())
        {
            CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
            return;
        }
        mManager.OnButtonSlotClicked(mTimes);
    }
}
