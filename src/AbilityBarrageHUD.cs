/*
 * A HUD for the barrage ability that fades its mask in from zero to its original alpha over 0.2 s.
 * Setup also turns off auto lock-on, after saving its previous value, and hides the reticle; Hide
 * restores both and destroys the HUD.
 */
using UnityEngine;

public class AbilityBarrageHUD : MonoBehaviour
{
    public UIWidget mask;
    public UltimateCountdown countdown;

    AbilityBarrage mAbility;
    bool mOrigLockOn = true;

    void Start()
    {
        float origAlpha = mask.alpha;
        mask.alpha = 0f;
        TweenAlpha.Begin(mask.gameObject, 0.2f, origAlpha);
    }
    public void Setup(AbilityBarrage ability)
    {
        mAbility = ability;
        countdown.Setup(mAbility);
        mOrigLockOn = AimingController.autoLockOn;
        AimingController.autoLockOn = false;
        Reticle.instance.root.SetActive(false);
    }

    public void Hide()
    {
        Destroy(gameObject);
        AimingController.autoLockOn = mOrigLockOn;
        Reticle.instance.root.SetActive(true);
    }
}
