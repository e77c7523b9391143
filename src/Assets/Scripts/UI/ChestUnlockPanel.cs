/*
 * ChestUnlockDetail is a UISystem with empty transitions. ChestUnlockPanel's SetVisible acts only
 * when the requested visibility differs from activeSelf, and hiding deactivates the object.
 */
using UnityEngine;

public class ChestUnlockDetail : UISystem
{
    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
    }
}

public class ChestUnlockPanel : MonoBehaviour {
    public UILabel emptyHint;

    public void SetVisible(bool visible)
    {
        if (!this.gameObject.activeSelf && visible != false)
        {
            TransitionIn();
        }
        else if (this.gameObject.activeSelf && visible != true)
        {
            TransitionOut();
        }
    }

    void TransitionIn()
    {
    }

    void TransitionOut()
    {
        this.gameObject.SetActive(false);
    }
}
