/*
 * Holds references for a chest raffle panel. SetVisible calls TransitionIn only when an inactive
 * object is asked to show, and TransitionOut only when an active object is asked to hide; both
 * transition bodies are empty.
 */
using UnityEngine;

public class ChestRafflePanel : MonoBehaviour
{
    public UILabel[] limitTips = new UILabel[2];

    public Transform freeHint;
    public UILabel freeTips;

    public UIButton2[] buttonRaffles = new UIButton2[3];
    public Transform lockImage;
    public GameObject agencyTips;

    private GameObject mEffect1 = null;
    private GameObject mEffect2 = null;
    private GameObject mEffect3 = null;

    public void SetVisible(bool visible)
    {
        if (!this.gameObject.activeSelf && visible == true)
        {
            TransitionIn();
        }
        else if (this.gameObject.activeSelf && visible == false)
        {
            TransitionOut();
        }
    }

    private void TransitionIn()
    {

    }

    private void TransitionOut()
    {

    }

}
