/*
 * Fills the daily check-in grid with two blank cells, thirty day cells numbered 1 to 30 and three
 * blank cells, in that order, then lays out the grid. Only the day cells are kept in mItems, so
 * Refresh and OnDestroy touch those and the blanks stay as plain grid children.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckInDaily : MonoBehaviour 
{
    public GameObject pItem;
    public UIGrid pGrid;

    List<CIDailyItem> mItems = new List<CIDailyItem>();

    private void OnDestroy()
    {
        foreach(var item in mItems)
        {
            Destroy(item.gameObject);
        }

        mItems.Clear();
    }

    public void Setup()
    {
        PushEmptyItem(2);
        for (short day = 0; day < 30; ++day)
        {
            GameObject item = (GameObject)Instantiate(pItem);
            // The loop runs 0 to 29, so cells receive days 1 to 30.
            item.GetComponent<CIDailyItem>().Setup((short)(day + 1));

            item.transform.SetParent(pGrid.transform, false);

            mItems.Add(item.GetComponent<CIDailyItem>());
        }
        PushEmptyItem(3);
        pGrid.Reposition();
    }

    public void Refresh()
    {
        foreach(CIDailyItem item in mItems)
        {
            item.Refresh();
        }
    }

    void PushEmptyItem(short num)
    {
        for (short i = 0; i < num; ++i)
        {
            GameObject item = (GameObject)Instantiate(pItem);
            item.GetComponent<CIDailyItem>().Setup(-1);

            item.transform.SetParent(pGrid.transform, false);
        }
    }
}
