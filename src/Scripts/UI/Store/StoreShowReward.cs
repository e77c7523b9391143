/*
 * Preview popup for a pack. ShowRewards activates it, stores the buy callback, and lists each
 * reward both as text in the detail label and as an instantiated template in the grid. Buying
 * invokes the callback and then closes. Closing destroys the grid items and removes every
 * delegate, so the next opening starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreShowReward: MonoBehaviour
{
    public GameObject pTemplate;
    public UILabel pPrice;
    public UILabel pDetail;
    public UIGrid pGrid;

    Delegates.Void ButtonOkDelegate;

    public void ShowRewards(string price, List<DataStructure.Reward> rewards, Delegates.Void delegateBuy)
    {
        gameObject.SetActive(true);
        ButtonOkDelegate = delegateBuy;
        pPrice.text = price;

        string detail = string.Empty;
        foreach (DataStructure.Reward reward in rewards)
        {
            // Example: rewards A and B produce "A. B. " as the detail argument.
            detail += reward.ToString() + ". ";
            GameObject item = (GameObject)Instantiate(pTemplate);
            item.GetComponent<RewardItem>().SetMailReward(reward);
            item.transform.SetParent(pGrid.transform, false);
        }
        pDetail.text = string.Format(Localization2.Get("store_featured_giftcontent"), detail);

        pGrid.Reposition();
    }

    public void OnButtonBuyClicked()
    {
        ButtonOkDelegate();
        OnButtonCloseClicked();
    }

    public void OnButtonCloseClicked()
    {
        List<Transform> childList = pGrid.GetChildList();
        foreach (Transform child in childList)
        {
            DestroyImmediate(child.gameObject);
        }

        // GetInvocationList returns an array, so unsubscribing inside the loop does not disturb
        // iteration and leaves the field null.
        foreach (Delegates.Void delegateItem in ButtonOkDelegate.GetInvocationList())
        {
            ButtonOkDelegate -= delegateItem;
        }
        gameObject.SetActive(false);
    }
}
