/*
 * Holds inspector references for the check-in tab's list and has no behaviour.
 */
using UnityEngine;
using DataStructure;

public class BenefitsCheckIn : MonoBehaviour
{
    public GameObject itemTemplate;
    public UIScrollView scrollview;
    public UIGrid grid;
    public UILabel longTerm;
    private const int numListedItems = 6;
}
