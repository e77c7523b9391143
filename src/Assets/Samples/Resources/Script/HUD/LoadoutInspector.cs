/*
 * Shows a platoon member's nickname and fades the panel in over 0.2 s. Hide fades it out over 0.2
 * s and deactivates it at 0.3 s, after the fade has ended.
 */
using UnityEngine;
using DataStructure;

public class LoadoutInspector : MonoBehaviour
{
    public UIRect root;
    public UILabel nickname;
    public LoadoutVehicleItem[] slots;

    private bool mSetup;

    private void Setup()
    {
        mSetup = true;
    }

    public void Show(PlatoonMember member)
    {
        if (!mSetup)
        {
            Setup();
        }
        nickname.text = GameUtility.Bold(member.mName);

        gameObject.SetActive(true);
        root.alpha = 0;
        TweenAlpha.Begin(root.gameObject, 0.2f, 1);
    }

    public void Hide()
    {
        TweenAlpha.Begin(root.gameObject, 0.2f, 0);
        gameObject.DelayedDeactivate(0.3f);
    }
}
