/*
 * Base for charged ultimates: a CooldownSystem fills over time and is boosted by damaging hits and
 * kills, and subclasses unleash it when ready. Tick plays the activation sound, mirrors the charge
 * into the UI percentage and fill, and switches the charging, ready and unleashing indicators.
 * When the charge becomes full it also plays the ready effects and sound. Other code can read or
 * set the charge, scale the per-hit gain, or speed up the charge through the public methods.
 */
using UnityEngine;
using System;

public class AbilityUltimate : AbilityBase
{
    /// <summary>
    /// Hits and kills add no charge until the charge timer passes 0.5, so events right at the start
    /// of charging are ignored.
    /// </summary>
    private const float chargeStartCushion = 0.5f;

    private bool mReady;
    private GameObject mContinuousEffect;

    protected CooldownSystem mCooldown = new CooldownSystem();
    protected Formula mCharge = new Formula();
    protected Formula mChargePerHit = new Formula();
    protected Formula mChargePerKill = new Formula();

    /// <summary>
    /// -1 is never a real percentage, so the first Tick with a UI always writes the text and the
    /// fill.
    /// </summary>
    private int mPercentage = -1;
    /// <summary>
    /// Scales every per-hit boost, and 1 leaves it unchanged.
    /// </summary>
    private float mPerHitCoeff = 1.0f;

    /// <summary>
    /// Subclasses that return true show the unleashing indicator during activation and unleash
    /// instead of the charging or ready indicators.
    /// </summary>
    protected virtual bool canBeCanceled
    {
        get
        {
            return false;
        }
    }

    public CooldownSystem cooldown
    {
        get
        {
            return mCooldown;
        }
    }

    protected override void Init()
    {
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
        Events.Subscribe<Player, Player>(EventEnum.Kill, OnKill);

        if (mUI != null)
        {
            mUI.reload.fillAmount = 0;
            mUI.ultReady.SetActive(false);
            mUI.ultCharging.SetActive(true);
        }
    }

    protected override void Clear()
    {
        base.Clear();
        if (mContinuousEffect)
        {
            GameObject.DestroyImmediate(mContinuousEffect);
        }
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        if (mCooldown.status == CooldownStatus.OnActivate)
        {
            // Any sound on the player's channel is stopped first, so the ability sound replaces
            // it.
            SoundEffect.Stop((int)player.playerID);

            // The owner hears variant 0, while other players hear 0 for allies and 1 for enemies.
            if (player.isLocalPlayer)
                SoundEffect.Play(SfxLibrary.Get(string.Format("ability_{0}_0", kind)), (int)player.playerID);
            else
                SoundEffect.Play(SfxLibrary.Get(string.Format("ability_{0}_{1}", kind, !player.isEnemy?0:1)), (int)player.playerID);
        }

        if (mUI != null)
        {
            // The ratio is truncated to a whole percentage, so 0.457 gives 45, and the UI is
            // rewritten only when that number changes.
            int aPercent = (int)(mCooldown.ratio * 100);
            if (aPercent != mPercentage)
            {
                mPercentage = aPercent;
                mUI.reloadTime.text = GameUtility.Bold(mPercentage.ToString());
                mUI.reload.fillAmount = mCooldown.ratio;
            }

            if (canBeCanceled && (mCooldown.status == CooldownStatus.Unleashing || mCooldown.status == CooldownStatus.OnActivate))
            {
                if (mUI.ultUnleashing.activeSelf == false)
                {
                    mUI.ultCharging.SetActive(false);
                    mUI.ultReady.SetActive(false);
                    mUI.ultUnleashing.SetActive(true);
                }
            }
            else
            {
                if (mUI.ultUnleashing.activeSelf)
                {
                    mUI.ultUnleashing.SetActive(false);
                }
                // Only a change of the ready flag acts, so the ready effects and sound play once
                // per full charge.
                if (mCooldown.ready != mReady)
                {
                    mReady = mCooldown.ready;
                    if (mReady)
                    {
                        mUI.ultCharging.SetActive(false);
                        mUI.ultReady.SetActive(true);
                        Vector3 pos = mUI.transform.localPosition;
                        GameObject aUltObj = UIEffect.Play("ultimate_ready", false, true);
                        aUltObj.transform.localPosition = pos;
                        GameObject.Destroy(aUltObj, 1.0f);
                        // The looping full-charge effect is kept so it can be destroyed when the
                        // charge drops or in Clear.
                        mContinuousEffect = UIEffect.Play("ultimate_full", false, true);
                        mContinuousEffect.transform.localPosition = pos;
                        SoundEffect.Play(SfxLibrary.Get("ultimate_ready"), (int)player.playerID);
                    }
                    else
                    {
                        mUI.ultCharging.SetActive(true);
                        mUI.ultReady.SetActive(false);
                        if (mContinuousEffect != null)
                        {
                            GameObject.DestroyImmediate(mContinuousEffect);
                        }
                    }
                }
            }
        }
    }

    private void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // Only receptor damage above zero counts.
        if (dealer == player && this.mCooldown.chargeTimer > chargeStartCushion && damage.mDamage > 0 && damage.mSource == DataStructure.ShellDamage.EKind.Receptor)
        {
            BoostAsPerHit();
        }
    }

    private void OnKill(Player killer, Player victim)
    {
        if (killer == player && this.mCooldown.chargeTimer > chargeStartCushion)
        {
            // Kills add the per-kill formula directly, without the per-hit coefficient.
            this.mCooldown.Boost(mChargePerKill.Evaluate(player, this));
        }
    }

    public void BoostAsPerHit()
    {
        // With a per-hit value of 4 and a coefficient of 0.5, this adds 2 to the charge.
        mCooldown.Boost(this.mChargePerHit.Evaluate(this.player, this) * mPerHitCoeff);
    }

    public float GetCooldownLegacy()
    {
        return mCooldown.ratio;
    }

    public void SetCooldownDerived(float ratio)
    {
        mCooldown.SetLegacy(ratio);
    }

    public void SetPerHitCoeff(float coeff)
    {
        mPerHitCoeff = coeff;
    }

    public void AccelerateCooldownByRatio(float ratio)
    {
        mCooldown.AccelerateByRatio(ratio);
    }
}
