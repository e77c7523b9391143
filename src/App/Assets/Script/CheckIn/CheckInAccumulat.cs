/*
 * Builds the accumulative reward list: one CIAccumulatItem card for each check-in table entry with
 * mNum 2, the entries the daily grid frames in yellow, showing that entry's second reward. Refresh
 * forwards to every card, and OnDestroy destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckInAccumulat : MonoBehaviour 
{
    public GameObject pItem;
    public UIGrid pGrid;

    List<CIAccumulatItem> mItems = new List<CIAccumulatItem>();

    private void OnDestroy()
    {
        foreach (var item in mItems)
        {
            GameObject.Destroy(item.gameObject);
        }

        mItems.Clear();
    }

    public void Setup()
    {
        List<RewardTable.CheckInRewardInfo> info = RewardTable.FullCheckInRewards();

        foreach (RewardTable.CheckInRewardInfo i in info)
        {
            if (i.mNum == 2)    //yellow
            {
                GameObject card = (GameObject)Instantiate(pItem);
                // The daily cell shows mRewards[0]; this list uses mRewards[1] of the same entry.
                card.GetComponent<CIAccumulatItem>().Setup(i.mDays, i.mRewards[1]);

                card.transform.SetParent(pGrid.transform, false);

                mItems.Add(card.GetComponent<CIAccumulatItem>());
            }
        }

        // Repositioned once after all cards are parented so the grid lays them out together.
        pGrid.Reposition();
    }

    public void Refresh()
    {
        foreach (CIAccumulatItem item in mItems)
        {
            item.Refresh();
        }
    }

}
