/*
 * Fills a horizontal scroll list with one LvUpItem per row of UserUpgradeTable and scrolls it to
 * the player's level. It listens for LvRewardMarkAdd and passes the marked level to every item,
 * and each item decides whether the level is its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class LvUpContainer : MonoBehaviour 
{

    public GameObject pItem;
    public UIScrollView pScrollView;
    public UIGrid pGird;
    // Use this for initialization
    void Start()
    {
        Events.Subscribe<short>(EventEnum.LvRewardMarkAdd, new Events.HandlerImpl1<short>.Method(OnLvRewardMarkAdd));
        Setup();
    }

    void Setup()
    {
        int maxLv = UserUpgradeTable.GetAll().Count;
        // Row i is shown as level i + 1, so each card presents the reward for reaching the next
        // level. The final row is flagged isLast, which hides its link.
        for (short i = 1; i <= maxLv; ++i)
        {
            GameObject temp = Instantiate(pItem) as GameObject;
            LvUpItem lvUpItem = temp.GetComponent<LvUpItem>();
            bool isLast = (i == maxLv);
            UserUpgradeTable.Data data = UserUpgradeTable.Get(i);
            lvUpItem.Setup((short)(i + 1), data, isLast);
            temp.transform.SetParent(pGird.transform, false);
        }

        pGird.Reposition();

        Vector3 panelPos = pScrollView.transform.localPosition;
        // The card for level L sits at grid index L - 2. With a cellWidth of 200 and level 5,
        // moveX is 600, so the level 5 card lands at the left edge.
        float moveX = pGird.cellWidth * (LocalAccount.Data.mLevel - 2);

        float clipOffsetY = pScrollView.GetComponent<UIPanel>().clipOffset.y;

        // The clip offset and the transform are moved by opposite amounts, which scrolls the
        // content. RestrictWithinBounds then pulls the view back if the shift passes the end of
        // the list.
        pScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(moveX , clipOffsetY);
        pScrollView.transform.localPosition = new Vector3(panelPos.x - moveX, panelPos.y, panelPos.z);
        pScrollView.RestrictWithinBounds(true, true, false);

    }

    /// <summary>
    /// Every item receives the level, and each LvUpItem ignores levels that are not its own.
    /// </summary>
    void OnLvRewardMarkAdd(short lv)
    {
        List<Transform> children = pGird.GetChildList();
        foreach (Transform child in children)
        {
            LvUpItem lvupItem = child.GetComponent<LvUpItem>();
            lvupItem.Refresh(lv);
        }
    }
}
