/*
 * Lets the local player aim a delayed bomb within range, and spawns the bomb when the server
 * relays the trigger. Each Tick rechecks whether the aim point is close enough and enables the
 * button to match. OnTrigger checks that same flag before sending the aim point. TriggerOnServer
 * reads two positions, attaches a KamikazeBomb to a new effect and starts the cooldown, whose
 * unleash length comes from the delay formula.
 */
using System;
using UnityEngine;
using System.IO;

public class AbilityKamikaze : AbilityUltimate {

    private Formula mDelay = new Formula();
    private Formula mRange = new Formula();
    private Formula mRadius1 = new Formula();
    private Formula mRadius2 = new Formula();
    private Formula mDamageMax = new Formula();
    private Formula mDamageMin = new Formula();

    /// <summary>
    /// Result of the last range check, updated only for the local player while the ability is
    /// ready. OnTrigger requires it as well as the ready state.
    /// </summary>
    private bool mUnleashable = false;
    
    /////////////////////////////////////////////////////////////
    
    protected override void Init() {
        base.Init();
        
        var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDelay.Evaluate(player, this));
        mCooldown.Reset();
    }
    
    protected override void Clear() {
        base.Clear();
    }

    protected override void SetupUI(AbilityControl ui) {
        ui.SetCallback(OnTrigger);
    }
    
    /////////////////////////////////////////////////////////////

    public override void Tick(float timeslice) {
        base.Tick(timeslice);

        if (player.isLocalPlayer && mCooldown.ready) {
            Vector3 end = AimingController.aimedCenter;

            // On touch control, a locked-on target replaces the aimed centre.
            if (Defines.TouchControl && AimingController.lockon != null)
                end = AimingController.lockon.transform.position;

            // The aim point's height is zeroed before its distance to the player is measured.
            end.y = 0f;
            
            var distSqr = (end - player.cachedTransform.position).sqrMagnitude;
            
            {
                // Range gets a 2-unit margin and is compared squared. For example, range 20 allows
                // distances under 22, that is a squared distance under 484.
                var rangef = mRange.Evaluate(player, this) + 2f;
                mUnleashable = distSqr < rangef * rangef;
                control.SetButtonEnabled(mUnleashable);
            }
        }
        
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
    }

    protected override void TriggerOnServer(BinaryReader br) {
        // Read order matters: target x, y, z first, then the own position's x, y, z.
        var targetPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        var myPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        var effect = InstantiateEffect("ability_kamikaze_1");
        if (effect != null) {
            var bomb = effect.AddComponent<KamikazeBomb>();
            // The bomb receives the caster, both positions and the delay.
            bomb.Setup(player, targetPos, myPos, mDelay.Evaluate(player, this));
        }
        mCooldown.SetTriggered();
    }
    
    private void OnTrigger() {

        if (mCooldown.ready && mUnleashable) {
            var p = NetPacket.Create(UserMessage.AbilityTrigger);
            p.Push(kind);
            var aimedCenter = AimingController.aimedCenter;
            // Coordinates are pushed in x, y, z order after the ability kind.
            p.Push(aimedCenter.x);
            p.Push(aimedCenter.y);
            p.Push(aimedCenter.z);
            Servers.Forward.Send(p);
        }

    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
        desc = desc.Replace("[damage_max]", FormulaToStringDamage(mDamageMax, upgrade));
        return desc;
    }
    
    protected override void SerializeLine(string key, string[] fields) {
        base.SerializeLine(key, fields);
        switch (key) {
            // Only the first field of each line is read, and "cooldown" sets the charge formula.
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph":    mChargePerHit.Read(fields[0]); break;
            case "cpk":    mChargePerKill.Read(fields[0]); break;
            
            case "delay": mDelay.Read(fields[0]); break;
            
            case "range":   mRange.Read(fields[0]); break;
            case "radius1": mRadius1.Read(fields[0]); break;
            case "radius2": mRadius2.Read(fields[0]); break;
            case "damage_max": mDamageMax.Read(fields[0]); break;
            case "damage_min": mDamageMin.Read(fields[0]); break;
        }
    }
}
