/*
 * Drives a two-phase cooldown: a charge timer fills while in Charging, and once triggered the
 * object spends time unleashing before it returns to charging. Tick must be called each frame with
 * the elapsed time. It advances the timer of the current phase and returns the status. OnActivate
 * and OnDeactivate last only for the Tick that enters the new phase. SetTriggered and
 * EndUnleashing only raise flags that the next Tick consumes, while Boost, AccelerateByRatio and
 * Reset edit the charge timer directly.
 */
using UnityEngine;

public class CooldownSystem
{
    private CooldownStatus mStatus;
    private float mChargeTimer;
    private float mChargeDuration;
    private float mUnleashTimer;
    private float mUnleashDuration;
    private float mLegacy;
    private bool mReady;
    private bool mTriggered;
    private bool mEndUnleashing;
    private bool mPaused;

    public CooldownStatus status { get { return mStatus; } }

    public float ratio
    {
        get
        {
            if (mChargeDuration > 0f) return Mathf.Clamp01(mChargeTimer / mChargeDuration);
            return 0f;
        }
    }

    public float unleashRatio
    {
        get
        {
            if (mUnleashDuration > 0f) return Mathf.Clamp01(mUnleashTimer / mUnleashDuration);
            return 0f;
        }
    }

    public float chargeTimer
    {
        get { return mChargeTimer; }
        set { mChargeTimer = value; }
    }

    public float chargeDuration { get { return mChargeDuration; } }

    public float unleashTimer { get { return mUnleashTimer; } }
    public float unleashDuration { get { return mUnleashDuration; } }
    public float remainingUnleashDuration { get { return mUnleashDuration - mUnleashTimer; } }

    public bool ready { get { return mReady; } }

    /// <summary>
    /// Pausing stops the timers from growing but does not stop phase changes, so a pending trigger
    /// or end request is still applied on this Tick.
    /// </summary>
    public CooldownStatus Tick(float timeslice)
    {
        switch (mStatus)
        {
            case CooldownStatus.Charging:
            case CooldownStatus.OnDeactivate:
                if (!mPaused)
                {
                    mChargeTimer += timeslice;
                }

                // The test is strictly greater, so a timer sitting exactly at the duration, as
                // AccelerateByRatio can leave it, is not ready until a later unpaused Tick adds
                // time. The timer is then clamped back to the duration.
                if (mChargeTimer > mChargeDuration)
                {
                    mReady = true;
                    mChargeTimer = mChargeDuration;
                }

                mStatus = CooldownStatus.Charging;

                // The trigger is applied whether or not the charge finished, and charging restarts
                // from zero for the next cycle.
                if(mTriggered)
                {
                    mReady = false;
                    mTriggered = false;
                    mStatus = CooldownStatus.OnActivate;
                    mChargeTimer = 0f;
                }
                break;
            case CooldownStatus.Unleashing:
            case CooldownStatus.OnActivate:                
                if (!mPaused)
                {
                    mUnleashTimer += timeslice;
                }

                // With an unleash duration of 0, the first unpaused Tick after activation already
                // exceeds it. The statuses then run OnActivate, OnDeactivate on the next Tick,
                // then Charging.
                if ((mUnleashTimer > mUnleashDuration) || mEndUnleashing)
                {
                    mUnleashTimer = 0f;
                    mEndUnleashing = false;

                    mStatus = CooldownStatus.OnDeactivate;
                }
                else
                {
                    mStatus = CooldownStatus.Unleashing;
                }
                break;
        }

        return mStatus;
    }


    public void Setup(float chargeDuration, float unleashDuration = 0f)
    {
        mChargeDuration = chargeDuration;
        mUnleashDuration = unleashDuration;
    }

    public void SetTriggered()
    {
        if(mStatus == CooldownStatus.Charging)
        {
            mTriggered = true;
        }
    }

    public void EndUnleashing()
    {
        if(mStatus == CooldownStatus.Unleashing)
        {
            mEndUnleashing = true;
        }
    }

    public void SetLegacy(float ratio)
    {
        mLegacy = ratio;
    }

    /// <summary>
    /// Leaves the status untouched. A ratio from SetLegacy carries over once and is then cleared;
    /// for example, legacy 0.4 with a 10 s charge restarts the timer at 4 s.
    /// </summary>
    public void Reset()
    {
        mChargeTimer = mLegacy * mChargeDuration;
        mUnleashTimer = 0f;

        mLegacy = 0f;
        mReady = false;
        mEndUnleashing = false;
        mTriggered = false;
    }

    /// <summary>
    /// The timer is not clamped here; an overshoot is clamped, and turns into ready, on the next
    /// Tick.
    /// </summary>
    public void Boost(float amount)
    {
        if(mStatus == CooldownStatus.Charging)
        {
            mChargeTimer += amount;
        }
    }

    public void AccelerateByRatio(float ratio)
    {
        if (mStatus == CooldownStatus.Charging)
        {
            mChargeTimer = Mathf.Min(mChargeDuration, mChargeTimer + mChargeDuration * ratio);
        }
    }

    public void Pause()
    {
        mPaused = true;
    }

    public void Resume()
    {
        mPaused = false;
    }
}
