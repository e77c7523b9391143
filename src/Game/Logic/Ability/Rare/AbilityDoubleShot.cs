/*
 * Implements a shot ability that dispatches a ranged shot at both the start and the end of its
 * active window, and rewards a hit with a temporary speed buff toward the tagged target. OnHit
 * tags the player struck by this ability's shot and starts a buff timer. While the timer runs,
 * each Tick scales the buff by how directly the player faces the target, and keeps a matching
 * sprint effect and an on-screen tag panel in step. The speed modifier is rewritten every tick, so
 * it drops to 0 when no tag is active.
 */
using System.IO;
using UnityEngine;

public class AbilityDoubleShot : AbilityShoot
{
    Player mTagged;
    /// <summary>
    /// Seconds left on the speed buff, counted down with timeslice rather than with RealTime.
    /// </summary>
    float mBuffTimer;
    AttributeModifier.TemporaryModifier mSpeedMod;
    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mRange = new Formula();
    Formula mMaxSpeedBuff = new Formula();
    Formula mSpeedBuffDuration = new Formula();
    /// <summary>
    /// Tier of the current sprint effect (0, 1 or 2), or -1 when there is none. It is compared each
    /// tick so the effect is rebuilt only when the tier changes.
    /// </summary>
    short mEffectID = -1;
    GameObject mSprintEffect;
    GameObject mTagPanel;

    public AbilityDoubleShot()
    {
    }

    protected override void Init()
    {
        float cd = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cd, mDuration.Evaluate(player, this));
        mCooldown.Reset();
        // Starts at 0 and is overwritten at the end of every Tick.
        mSpeedMod = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0, -1);

        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    protected override void ClearEffects()
    {
        if (mSprintEffect != null)
            Object.DestroyImmediate(mSprintEffect);
        mSprintEffect = null;
        mEffectID = -1;

        if (mTagPanel != null)
            Object.DestroyImmediate(mTagPanel);
        mTagPanel = null;
    }

    public override void Tick(float timeslice)
    {
        var status = mCooldown.Tick(RealTime.deltaTime);
        switch (status)
        {
            case CooldownStatus.OnActivate:
                if (mUI)
                {
                    mUI.SetTriggered(true);
                }
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this);
                    // Both transitions dispatch a shot at the evaluated range, so one activation
                    // fires twice, and only from the local player's instance.
                    Dispatch(true, mRange.Evaluate(player, this));
                }
                player.PlayerAbilityFireEffect(kind);
                break;
            case CooldownStatus.OnDeactivate:
                if (mUI)
                {
                    mUI.SetTriggered(false);
                }
                if (player.isLocalPlayer)
                {
                    Dispatch(true, mRange.Evaluate(player, this));
                }
                break;
        }
        float speedBuff = 0;
        float buff;
        short mTempEffectID;

        // mTagPanel is created only for the local player, so on other instances this branch is
        // never taken and the buff stays 0.
        if (mBuffTimer > 0 && mTagged != null && mTagPanel != null)
        {
            mTagPanel.transform.position = GameUtility.WorldToScreenPosition(mTagged.tank.centerPosition);
            mBuffTimer -= timeslice;
            Vector3 rPlayer = mTagged.cachedTransform.position - player.cachedTransform.position;
            var dirTarget = rPlayer.normalized;
            // Atan2(x, z) measures heading from +Z toward +X, the same convention as
            // eulerAngles.y, which the next line converts to radians.
            float targetAngle = Mathf.Atan2(dirTarget.x, dirTarget.z);
            float angle = player.cachedTransform.eulerAngles.y * Mathf.Deg2Rad;
            MathU.Angle.FitRad(ref targetAngle, ref angle);
            float DeltaAngle = Mathf.Abs(targetAngle - angle);
            // Normalised so that 1 means pi radians apart. Example: a 9 degree difference after
            // FitRad gives about 0.05, which means full buff and effect 2. A 30 degree difference
            // gives about 0.17, which means half buff and effect 1. A 60 degree difference gives
            // about 0.33, which means quarter buff and effect 0.
            DeltaAngle = DeltaAngle / Mathf.PI;
            mTempEffectID = (short)-1;
            if (DeltaAngle < 0.1f)
            {
                buff = 1;
                mTempEffectID = (short)2;
            }
            else if (DeltaAngle < 0.25f)
            {
                buff = 0.5f;
                mTempEffectID = (short)1;
            }
            else if (DeltaAngle < 0.5f)
            {
                buff = 0.25f;
                mTempEffectID = (byte)0;
            }
            else
            {
                mTempEffectID = (short)-1;
                buff = 0;
            }
            // Example: with a max buff of 0.4 in the half tier, the speed-limit modifier becomes
            // 0.2.
            speedBuff = buff * mMaxSpeedBuff.Evaluate(player, this);
            if (mEffectID != mTempEffectID)
            {
                mEffectID = mTempEffectID;
                if (mSprintEffect != null)
                    Object.DestroyImmediate(mSprintEffect);
                mSprintEffect = null;
                if (mEffectID >= 0)
                    mSprintEffect = InstantiateEffect(string.Format("ability_stat_boost_speed_{0}", mEffectID.ToString()));
                if (mSprintEffect)
                    mSprintEffect.transform.SetParent(player.model.transform, false);
            }
        }
        else if (mSprintEffect != null || mTagPanel != null)
        {
            ClearEffects();
        }
        mSpeedMod.mValue = speedBuff;
    }

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // Only hits dealt by this player with this ability's own shot start a tag.
        if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind)
        {
            Player target = Player.Get(damage.mTakerId);
            if (target != null)
            {
                // A new hit replaces any earlier tag, removes its visuals and restarts the timer.
                ClearEffects();
                mTagged = target;
                mBuffTimer = mSpeedBuffDuration.Evaluate(player, this);
                if (player.isLocalPlayer)
                {
                    mTagPanel = Object.Instantiate(Resources.Load<GameObject>("Templates/Game/TaggedTargetPanel"));
                    UIEffect.SetParentRelation(mTagPanel.transform, false);
                    mTagPanel.transform.position = GameUtility.WorldToScreenPosition(mTagged.tank.centerPosition);
                }
            }
        }
    }

    public override void SetShell(Shell shell)
    {
        // The trail is loaded directly here; Init does not prepare it.
        var go = ABM.Load<GameObject>("effects", "ability_burn_down_trail");
        if (go)
        {
            shell.SetTrailTemplate(go);
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

    override protected string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[max_speed_buff]", FormulaToStringPercentage(mMaxSpeedBuff, upgrade));
        desc = desc.Replace("[buff_duration]", FormulaToString(mSpeedBuffDuration, upgrade));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
            case "cooldown":
                mCharge.Read(fields[0]);
                break;
            case "speed":
                mSpeed.Read(fields[0]);
                break;
            case "range":
                mRange.Read(fields[0]);
                break;
            case "damage":
                mDamage.Read(fields[0]);
                break;
            case "duration":
                mDuration.Read(fields[0]);
                break;
            case "max_speed_buff":
                mMaxSpeedBuff.Read(fields[0]);
                break;
            case "buff_duration":
                mSpeedBuffDuration.Read(fields[0]);
                break;
        }
    }

}
