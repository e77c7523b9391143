/*
 * Gauge of the total raffle count, filled as count / 200. Setup sets the fill directly, while
 * Refresh eases it toward the new value before updating the label.
 */
using UnityEngine;
using System.Collections;

public class StoreSlotSpring : MonoBehaviour
{
    public UILabel pRaffleTimes;
    public UISprite pWater;

    private StoreSlot mManager;
    private short mRaffleTimes;

    public void Setup(StoreSlot mgr, short raffleTimes)
    {
        mManager = mgr;
        mRaffleTimes = raffleTimes;
        pRaffleTimes.text = string.Format(Localization2.Get("shop_slotspring"), raffleTimes);
        pWater.fillAmount = raffleTimes / 200f;
    }

    public void Refresh(short raffleTimes)
    {
        mRaffleTimes = raffleTimes;

        StartCoroutine(WaterAnimation());
    }

    IEnumerator WaterAnimation()
    {
        float maxFillAmount = mRaffleTimes / 200f;
        float fillAmount = pWater.fillAmount;

        while (true)
        {
            // Each frame closes 5% of the remaining gap, so 0.5 to 0.6 takes about 59 frames; a
            // lower target snaps at once.
            fillAmount = Mathf.Lerp(fillAmount, maxFillAmount, 0.05f);

            yield return 0;
            pWater.fillAmount = fillAmount;

            if (maxFillAmount - fillAmount < 0.005f)
            {
                pWater.fillAmount = maxFillAmount;
                break;
            }
        }

        pRaffleTimes.text = string.Format(Localization2.Get("shop_slotspring"), mRaffleTimes);
    }
}
