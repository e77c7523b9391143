/*
 * Tracks a bomb that this ability's shell plants on the player it hits, and plays the countdown
 * and blast visuals. Init subscribes OnHit to hit events. A hit dealt by this player with this
 * ability's kind sets the bomb host, starts a timer from the delay formula, and attaches a skull
 * marker and a range ring to the host. Each Tick counts that timer down; when it passes zero, Tick
 * plays the blast effect at the host and removes the markers. If the host has died first, the
 * markers are removed without a blast. The cooldown gets 0 where a duration would go, so mTimer
 * rather than the cooldown times the bomb.
 */
using System;
using UnityEngine;
using System.IO;

public class AbilityTimedBomb : AbilityUltimate {

    private GameObject mSkullEffect;
    private GameObject mRangeEffect;
    /// <summary>
    /// Player carrying the bomb, or null when no bomb is active.
    /// </summary>
    private Player mBombHost;
    /// <summary>
    /// Seconds left before the blast, counted down with the tick's timeslice.
    /// </summary>
    private float mTimer;
    
    private Formula mSpeed = new Formula();
    private Formula mDelay = new Formula();
    private Formula mDamage = new Formula();
    private Formula mAoERadius = new Formula();
    private Formula mAoEDamage = new Formula();

    /////////////////////////////////////////////////////////////
    
    protected override void Init() {
        base.Init();
        
        var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        // 0 stands in the unleash-duration slot, so the cooldown passes through its unleash phase
        // at once.
        mCooldown.Setup(charge, 0f);
        mCooldown.Reset();
        
        // This subscription is the only path by which OnHit runs.
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
    }
    
    protected override void Clear() {
        base.Clear();
    }

    protected override void SetupUI(AbilityControl ui) {
        ui.SetCallback(OnTrigger);
    }
    
    /////////////////////////////////////////////////////////////

    protected override void ClearEffects() {
        if (mSkullEffect != null)
            GameObject.DestroyImmediate(mSkullEffect);
        if (mRangeEffect != null)
            GameObject.DestroyImmediate(mRangeEffect);
        mSkullEffect = null;
        mRangeEffect = null;
    }

    public override void Tick(float timeslice) {
        base.Tick(timeslice);

        var status = mCooldown.Tick(RealTime.deltaTime);
        switch (status) {
            case CooldownStatus.OnActivate:
                
                if (player.isLocalPlayer) {
                    AbilityDisplay.DisplayAbility(this);
                }
                
                break;
            
            case CooldownStatus.OnDeactivate:
                break;
        }
        
        if (mBombHost != null) {
            
            // A dead host loses its markers, and no blast effect is played.
            if (!mBombHost.alive) {
                mBombHost = null;
                GameObject.DestroyImmediate(mSkullEffect);
                GameObject.DestroyImmediate(mRangeEffect);
                mSkullEffect = null;
                mRangeEffect = null;
            } else {
                mTimer -= timeslice;
                // For example, a delay of 3 with a 0.02 s timeslice runs for about 150 ticks
                // before this fires.
                if (mTimer < 0) {
                    SoundCue.Play("ability_timed_bomb_off", mBombHost.tank.centerPosition, false, 2.5f);
                    GameObject effect = InstantiateEffect("ability_timed_bomb_2");
                    // The blast is placed at the host's world position without parenting, so it
                    // stays where the detonation happened.
                    effect.transform.position = mBombHost.cachedTransform.position;
                    GameObject.DestroyImmediate(mSkullEffect);
                    GameObject.DestroyImmediate(mRangeEffect);
                    mSkullEffect = null;
                    mRangeEffect = null;
                    mBombHost = null;
                }
            }
        }

    }

    protected override void TriggerOnServer(BinaryReader br) {
        mCooldown.SetTriggered();
    }
    
    private void OnTrigger() {

        if (mCooldown.ready) {
            SendShootMessage();
        }
    }
    
    public override void SetShell(Shell shell) {
        var trail = ABM.Load<GameObject>("effects", "ability_timed_bomb_3");
        if (trail)
            shell.SetTrailTemplate(trail);
    }

    /////////////////////////////////////////////////////////////
    
    private void OnHit(Player dealer, DataStructure.ShellDamage damage) {

        // Only hits dealt by this player through an ability whose source data equals this
        // ability's kind plant the bomb.
        if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind) {
            mBombHost = Player.Get(damage.mTakerId);
            // The host must be found and alive before any sound or marker is created.
            if (mBombHost && mBombHost.alive) {
                SoundCue.Play("ability_timed_bomb", mBombHost.tank.centerPosition, false, 5f);
                mTimer = mDelay.Evaluate(player, this);
                mSkullEffect = InstantiateEffect("ability_timed_bomb");
                mRangeEffect = InstantiateEffect("ability_timed_bomb_1");
                mSkullEffect.transform.SetParent(mBombHost.model.transform, false);
                // The skull floats 7 units above the host model.
                mSkullEffect.transform.localPosition = new Vector3(0f, 7f, 0f);
                mRangeEffect.transform.SetParent(mBombHost.model.transform, false);
                // The range ring starts at zero scale and grows to full size over 0.1 s.
                mRangeEffect.transform.localScale = Vector3.zero;
                TweenScale.Begin(mRangeEffect, 0.1f, Vector3.one);
            }

        }
    }
    
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[aoe_damage]", FormulaToStringDamage(mAoEDamage, upgrade));
        return desc;
    }
    
    protected override void SerializeLine(string key, string[] fields) {
        base.SerializeLine(key, fields);
        switch (key) {
            // Only the first field of each line is read, and "cooldown" sets the charge formula.
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph":    mChargePerHit.Read(fields[0]); break;
            case "cpk":    mChargePerKill.Read(fields[0]); break;
            
            case "speed": mSpeed.Read(fields[0]); break;
            case "delay": mDelay.Read(fields[0]); break;
            case "damage": mDamage.Read(fields[0]); break;
            case "aoe_radius": mAoERadius.Read(fields[0]); break;
            case "aoe_damage": mAoEDamage.Read(fields[0]); break;
        }
    }
}
