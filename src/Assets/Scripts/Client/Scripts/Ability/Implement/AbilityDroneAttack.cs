/*
 * Spawns a ring of twelve drone effects around the player and orbits them while an ultimate
 * ability is unleashing. Init sizes the cooldown from the augment-modified charge formula and the
 * duration formula. Each Tick then reads the cooldown status: it creates the drones on activation,
 * moves them around the player during the unleash, and hands off to ClearEffects on deactivation.
 * The drone list is the state shared by these phases; it is filled once per activation and emptied
 * when effects are cleared. The UI button sends a trigger message, and the server's reply starts
 * the cooldown through TriggerOnServer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class AbilityDroneAttack : AbilityUltimate {
    /// <summary>
    /// Fixed drone count; the spawn loop spaces the drones 2π/12 radians, which is 30 degrees,
    /// apart.
    /// </summary>
    private const int numDrones = 12;

    private Formula mDuration = new Formula();
    private Formula mDistance = new Formula();
    private Formula mElevation = new Formula();
    private Formula mInterval = new Formula();
    private Formula mSpinningSpeed = new Formula();
    private Formula mDetectRadius = new Formula();
    private Formula mDamage = new Formula();

    /// <summary>
    /// Drones of the current activation, filled in the OnActivate branch and emptied by
    /// ClearEffects.
    /// </summary>
    private List<Drone> mDrones = new List<Drone>();

    /////////////////////////////////////////////////////////////
    
    protected override void Init() {
        base.Init();
        
        // The base charge is passed through the player's UltimateCharge augment before sizing the
        // cooldown, and the duration formula sets how long the unleash phase lasts.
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
        var playerPosition = player.cachedTransform.position;
        foreach (var d in mDrones) {
            // Each drone springs back toward the player and shrinks to zero over 0.1 s. It is
            // destroyed at 0.2 s, so the shrink finishes before removal.
            SpringPosition.Begin(d.mPose.gameObject, playerPosition, 10f);
            TweenScale.Begin(d.mPose.gameObject, 0.1f, Vector3.zero);
            GameObject.Destroy(d.mPose.gameObject, 0.2f);
        }

        // Emptying the list keeps the next Unleashing pass from touching transforms that are
        // already scheduled for destruction.
        mDrones.Clear();
    }

    public override void Tick(float timeslice) {
        base.Tick(timeslice);

        // The cooldown advances on RealTime.deltaTime, not on the timeslice argument, and the
        // status it returns picks which branch runs this frame.
        var status = mCooldown.Tick(RealTime.deltaTime);
        switch (status) {
            case CooldownStatus.OnActivate: {
                
                // The sound is placed at the tank centre and given the cooldown's unleash
                // duration.
                SoundCue.Play("ability_drone_attack", player.tank.centerPosition, true, mCooldown.unleashDuration);
                
                if (player.isLocalPlayer) {
                    AbilityDisplay.DisplayAbility(this);
                }

                float angle = 0f;
                float angleStep = Mathf.PI * 2f / numDrones;
                float distance = mDistance.Evaluate(player, this);
                float elevation = mElevation.Evaluate(player, this);
                Vector3 playerPos = player.cachedTransform.position;

                for (int i = 0; i < numDrones; ++i) {
                    var e = InstantiateEffect("ability_drone_attack");
                    var d = new Drone();
                    d.mPose = e.transform;
                    d.mAngle = angle; 
                    // Target offset on a horizontal circle of radius distance at height elevation.
                    // For example, the fourth drone (angle π/2) sits at (0, elevation, distance)
                    // relative to the player.
                    d.mPosition = new Vector3(Mathf.Cos(angle) * distance, elevation, Mathf.Sin(angle) * distance);
                    // Drones start on the player at zero scale. The 0.2 s tween grows them while
                    // the Unleashing branch lerps them out to their ring slot.
                    d.mPose.localPosition = playerPos;
                    d.mOffsetTimer = 0f;
                    d.mElevationOffset = 0f;
                    d.mPose.localScale = Vector3.zero;
                    TweenScale.Begin(e, 0.2f, Vector3.one);
                    angle += angleStep;
                    mDrones.Add(d);
                }
               
            }
                break;
            case CooldownStatus.Unleashing: {
                // Spinning speed is scaled by timeslice and converted from degrees, giving this
                // tick's angle step in radians. For example, 90 with a 0.02 s timeslice adds 1.8
                // degrees, about 0.031 rad.
                float rotationPerSecond = mSpinningSpeed.Evaluate(player, this) * timeslice * Mathf.Deg2Rad;
                float distance = mDistance.Evaluate(player, this);
                float elevation = mElevation.Evaluate(player, this);
                Vector3 playerPos = player.cachedTransform.position;
                Quaternion rotation = player.cachedTransform.localRotation;
                
                foreach (var drone in mDrones) {

                    // Every 0.2 to 0.5 s each drone picks a new random bob target between -0.9 and
                    // 0.9 around the base elevation.
                    drone.mOffsetTimer -= timeslice;
                    if (drone.mOffsetTimer < 0f) {
                        drone.mOffsetTimer = Random.Range(0.2f, 0.5f);
                        drone.mElevationOffsetTarget = Random.Range(-0.9f, 0.9f);
                    }

                    // A factor of timeslice*8 closes part of the remaining gap each tick (16
                    // percent at 0.02 s), which smooths the jumps between random targets.
                    drone.mElevationOffset = Mathf.Lerp(drone.mElevationOffset, drone.mElevationOffsetTarget, timeslice * 8f);
                    
                    drone.mAngle += rotationPerSecond;                    
                    drone.mPosition = new Vector3(Mathf.Cos(drone.mAngle) * distance, elevation + drone.mElevationOffset, Mathf.Sin(drone.mAngle) * distance);
                    // Position eases toward its orbiting slot with factor timeslice*10, so drones
                    // trail a moving player instead of snapping to it.
                    drone.mPose.localPosition = Vector3.Lerp(drone.mPose.localPosition, playerPos + drone.mPosition, timeslice * 10f);
                    // All drones copy the player's local rotation rather than facing along their
                    // orbit.
                    drone.mPose.localRotation = rotation;
                }
            }
                break;
            case CooldownStatus.OnDeactivate:
                ClearEffects();
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br) {
        // The server's message starts the unleash; pressing the button only sends a request.
        mCooldown.SetTriggered();
    }

    private void OnTrigger() {

        // Requests go out only while ready, and the packet carries nothing but the ability kind.
        if (mCooldown.ready) {
            var p = NetPacket.Create(UserMessage.AbilityTrigger);
            p.Push(kind);
            Servers.Forward.Send(p);
        }

    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade)); 
        return desc;
    }
    
    protected override void SerializeLine(string key, string[] fields) {
        base.SerializeLine(key, fields);
        switch (key) {
            // Each key reads only its first field. "cooldown" feeds the charge formula, and keys
            // not listed here are left to the base class.
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph":    mChargePerHit.Read(fields[0]); break;
            case "cpk":    mChargePerKill.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
            case "distance": mDistance.Read(fields[0]); break;
            case "elevation": mElevation.Read(fields[0]); break;
            case "interval": mInterval.Read(fields[0]); break;
            case "spinning_speed": mSpinningSpeed.Read(fields[0]); break;
            case "detect_radius": mDetectRadius.Read(fields[0]); break;
            case "damage": mDamage.Read(fields[0]); break;
        }
    }

    private class Drone {
        public Vector3 mPosition;
        public float mAngle;
        public Transform mPose;
        public float mElevationOffset;
        public float mElevationOffsetTarget;
        public float mOffsetTimer;
    }
}
