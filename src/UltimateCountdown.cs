/*
 * Shows a cooldown's remaining active time as a label and a filling ring. It reads the ability's
 * cooldown when an ability was set up, and otherwise the cooldown system passed in directly.
 */
using UnityEngine;

public class UltimateCountdown : MonoBehaviour
{
    public UILabel remainTime;
    public UISprite ring;

    AbilityUltimate mAbility;
    CooldownSystem mCooldown;

    float mLastUnleashTimer;

    void Update()
    {
        CooldownSystem cd = mCooldown;
        if(mAbility)
        {
            cd = mAbility.cooldown;
        }
        // The label is rewritten only after the timer has moved more than 0.1 s since the last
        // write; for example, duration 5 and timer 1.23 show 3.8. The ring updates every frame to
        // 1 minus the unleash ratio.
        if (Mathf.Abs(cd.unleashTimer - mLastUnleashTimer) > 0.1f)
        {
            mLastUnleashTimer = cd.unleashTimer;
            remainTime.text = (cd.unleashDuration - mLastUnleashTimer).ToString("0.0");
        }
        ring.fillAmount = 1f - cd.unleashRatio;
    }
    public void Setup(AbilityUltimate ability)
    {
        mAbility = ability;
    }
    public void Setup(CooldownSystem cooldownSys)
    {
        mCooldown = cooldownSys;
    }
}
