/*
 * Drives a zone ultimate that fires through the shared shoot message, with the zone appearing when
 * the server reports a position. TriggerOnServer branches on a leading 16-bit code: 0 starts the
 * cooldown, and 1 is followed by a position. At that position it creates the lasting zone effect,
 * a one-second burst and a sound that runs for the duration. Tick flags the UI as triggered on
 * activation and removes the zone on deactivation. mEffect is therefore shared between the network
 * handler and the cooldown phases.
 */
using UnityEngine;
using System.IO;

public class AbilitySlaughterZone : AbilityUltimate {

    private Formula mDuration = new Formula();
    private Formula mRange = new Formula();
    private Formula mSpeed = new Formula();
    private Formula mRadius = new Formula();
    private Formula mDamage = new Formula();
    private Formula mDPS = new Formula();

    /// <summary>
    /// Zone effect created by a code-1 message and destroyed by ClearEffects.
    /// </summary>
    private GameObject mEffect;

    /////////////////////////////////////////////////////////////
    
    protected override void Init() {
        base.Init();
        
        var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        // The duration formula sets the unleash length that ends with OnDeactivate.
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
        if (mEffect)
            GameObject.DestroyImmediate(mEffect);
        mEffect = null;
    }

    public override void Tick(float timeslice) {
        base.Tick(timeslice);

        var status = mCooldown.Tick(RealTime.deltaTime);
        switch (status) {
            case CooldownStatus.OnActivate:

                // mUI may be absent, so it is checked before being flagged as triggered.
                if (mUI)
                    mUI.SetTriggered(true);
                
                if (player.isLocalPlayer) {
                    AbilityDisplay.DisplayAbility(this);
                }
                
                break;
            
            case CooldownStatus.OnDeactivate:
                ClearEffects();
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br) {
        var v = br.ReadInt16();
        // Code 0 only starts the cooldown, and no further data is read.
        if (v == 0)
            mCooldown.SetTriggered();

        if (v == 1) {
            // A position follows only for code 1, and the zone is placed there.
            var pos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            mEffect = InstantiateEffect("ability_slaughter_zone");
            mEffect.transform.position = pos;
            var e1 = InstantiateEffect("ability_slaughter_zone_1");
            e1.transform.position = pos;
            // The burst is removed after 1 s, while the main zone stays until deactivation.
            GameObject.Destroy(e1, 1f);
            SoundCue.Play("ability_slaughter_zone", pos, true, mDuration.Evaluate(player, this));
        }
    }
    
    private void OnTrigger() {

        if (mCooldown.ready) {
            SendShootMessage();
        }

    }
    
    public override void SetShell(Shell shell) {
        // Shells fired by this ability get the erosion trail if that asset loads; otherwise no
        // trail is set here.
        var trail = ABM.Load<GameObject>("effects", "shell_erosion");
        if (trail)
            shell.SetTrailTemplate(trail);
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[dps]", FormulaToStringDamage(mDPS, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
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
            case "range": mRange.Read(fields[0]); break;
            case "radius": mRadius.Read(fields[0]); break;
            case "damage": mDamage.Read(fields[0]); break;
            case "dps": mDPS.Read(fields[0]); break;
        }
    }
}
