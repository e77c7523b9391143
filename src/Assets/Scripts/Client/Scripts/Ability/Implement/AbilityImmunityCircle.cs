/*
 * Attaches a circle effect to the player during an ultimate's unleash and tracks which living
 * teammates are inside its radius. Each Unleashing tick first clears the mark on every tracked
 * player and then re-marks those still in range. Newcomers are added with a contact sound and a
 * buff effect, and any tracked player left unmarked is dropped. The involved-players dictionary
 * carries this state between ticks, so a teammate who leaves and re-enters the circle is treated
 * as new again. Activation starts when the server's trigger arrives, and deactivation destroys the
 * circle and forgets everyone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class AbilityImmunityCircle : AbilityUltimate {

    private Formula mDuration = new Formula();
    private Formula mRadius = new Formula();
    private Formula mDamageBuff = new Formula();
    private Formula mBuffDuration = new Formula();

    /// <summary>
    /// Per-teammate record keyed by player ID. mMark is cleared and set again every Unleashing tick
    /// to detect who is still in range.
    /// </summary>
    class InvolvedPlayer {
        public short mPlayerID;
        public Player mPlayer;
        public bool mMark;
        public GameObject mEffect;
    }
    
    /// <summary>
    /// Teammates currently inside the circle, keyed by player ID.
    /// </summary>
    private Dictionary<Int16, InvolvedPlayer> mInvolvedPlayers = new Dictionary<short, InvolvedPlayer>();
    private GameObject mEffect;
    
    /////////////////////////////////////////////////////////////
    
    protected override void Init() {
        base.Init();
        
        var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }
    
    protected override void Clear() {
        base.Clear();
    }

    protected override void SetupUI(AbilityControl ui) {
        ui.SetCallback(OnTrigger);
    }
    
    /////////////////////////////////////////////////////////////

    protected override void ClearEffects() {
        // DestroyImmediate removes the circle at once. Per-player buff effects are not touched
        // here; they expire through their own timed Destroy.
        if (mEffect)
            GameObject.DestroyImmediate(mEffect);
        mEffect = null;
        mInvolvedPlayers.Clear();
    }

    public override void Tick(float timeslice) {
        base.Tick(timeslice);

        var status = mCooldown.Tick(RealTime.deltaTime);
        switch (status) {
            case CooldownStatus.OnActivate: {
                
                SoundCue.Play("ability_immunity_circle", player.tank.centerPosition, false, 8f);
                
                if (player.isLocalPlayer) {
                    AbilityDisplay.DisplayAbility(this);
                }
                
                mEffect = InstantiateEffect("ability_immunity_circle");
                // Parented to the player model with local placement, so the circle moves with the
                // tank.
                mEffect.transform.SetParent(player.model.transform, false);
            }
                break;
            case CooldownStatus.Unleashing: {

                // This value ends up holding the radius squared. For example, radius 8 gives 64,
                // so a teammate 7 units away (49) is inside and one 9 units away (81) is not.
                float inverseRadiusSqr = mRadius.Evaluate(player, this);
                inverseRadiusSqr *= inverseRadiusSqr;
                
                // Marks are cleared first so that only players confirmed in range this tick remain
                // marked.
                foreach (var v in mInvolvedPlayers.Values)
                    v.mMark = false;
                
                /////////////////////////////////////////////////////////////
                
                foreach (var p in Player.map.Values) {
                    // Only living members of the caster's team are considered.
                    if (p.generalInfo.mTeam != player.generalInfo.mTeam)
                        continue;
                    
                    if (!p.alive)
                        continue;

                    var vec = p.cachedTransform.position - player.cachedTransform.position;
                    var distSqr = vec.sqrMagnitude;
                    
                    // sqr cmp is cheaper
                    if (distSqr < inverseRadiusSqr) {
                        if (!mInvolvedPlayers.ContainsKey(p.playerID)) {
                            var involved = new InvolvedPlayer();
                            involved.mPlayerID = p.playerID;
                            involved.mPlayer = p;
                            involved.mMark = true;
                            // The contact sound and buff effect play only on first entry, not on
                            // every tick a player stays in range.
                            SoundCue.Play("ability_immunity_circle_contact", p.tank.centerPosition, false, 3f);
                            var e = ABM.Load<GameObject>("effects", "ability_buff_all_3");
                            if (e) {
                                involved.mEffect = (GameObject) GameObject.Instantiate(e, involved.mPlayer.model.transform, false);
                                // The buff visual is destroyed after the buff-duration formula,
                                // whether or not the player stays in the circle.
                                GameObject.Destroy(involved.mEffect, mBuffDuration.Evaluate(player, this));
                            }

                            mInvolvedPlayers.Add(involved.mPlayerID, involved);
                        }
                        else {
                            var involved = mInvolvedPlayers[p.playerID];
                            involved.mMark = true;
                        }
                    }
                }
                
                // IDs are collected first because the dictionary cannot be changed while its
                // values are being enumerated.
                var toremove = new List<short>();
                foreach (var v in mInvolvedPlayers.Values) {
                    if (!v.mMark)
                        toremove.Add(v.mPlayerID);
                }
                
                foreach (var v in toremove)
                    mInvolvedPlayers.Remove(v);
                
            }
                break;
            case CooldownStatus.OnDeactivate:
                ClearEffects();
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br) {
        mCooldown.SetTriggered();
    }
    
    private void OnTrigger() {

        if (mCooldown.ready) {
            var p = NetPacket.Create(UserMessage.AbilityTrigger);
            p.Push(kind);
            Servers.Forward.Send(p);
        }

    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
        // Placeholders that are absent from the text are left unchanged by Replace.
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
        desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade));
        desc = desc.Replace("[buff_duration]", FormulaToString(mBuffDuration, upgrade));
        return desc;
    }
    
    protected override void SerializeLine(string key, string[] fields) {
        base.SerializeLine(key, fields);
        switch (key) {
            // Only the first field of each line is read, and "cooldown" sets the charge formula.
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph":    mChargePerHit.Read(fields[0]); break;
            case "cpk":    mChargePerKill.Read(fields[0]); break;
            
            case "duration": mDuration.Read(fields[0]); break;
            case "radius": mRadius.Read(fields[0]); break;
            case "damage_buff": mDamageBuff.Read(fields[0]); break;
            case "buff_duration": mBuffDuration.Read(fields[0]); break;
        }
    }
}
