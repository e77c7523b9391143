/*
 * Holds inspector references for a check-in row; it has no behaviour.
 */
using UnityEngine;
using DataStructure;

public class CheckInItem2 : MonoBehaviour
{
    public GameObject rewardIconTemplate;
    public UILabel title;
    public UIGrid rewardGrid;
    public UISprite[] emptySlot = new UISprite[4];
}
