/*
 * Shows and hides a chest panel, playing a UI effect while it is visible, and sends a quest reward
 * redemption when its open button is pressed. SetVisible acts only when the requested state
 * differs from the object's active state, so repeated calls with the same value do nothing.
 */
using UnityEngine;
using Data = DataStructure;

public class ChestLadderPanel : MonoBehaviour
{
    public UILabel point1;
    public UILabel point2;
    public UIButton2 buttonOpen;
    private GameObject mEffect = null;

    private Data.QuestProgress mLog;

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
        gameObject.SetActive(true);
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent2);
        UIHider.Show(UIHider.Layer.SecondaryContent2);
        // The effect object is kept so TransitionOut can destroy it and SetEffectVisible can
        // toggle it.
        mEffect = UIEffect.Play("ladder_chest", false, true);

        Refresh();
    }

    private void TransitionOut()
    {
        if (mEffect)
        {
            DestroyImmediate(mEffect);
        }
        gameObject.SetActive(false);
    }

    private void Refresh()
    {

    }

    public void OnButtonOpen()
    {
        ServerUtils.QuestRewardRedeem(mLog.mKind);
        buttonOpen.isEnabled = false;
    }
    public void SetEffectVisible(bool visible)
    {
        mEffect.gameObject.SetActive(visible);
    }
}
