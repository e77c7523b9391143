/*
 * Draws an aiming line and fires a lock-on shot after a delay. OnTrigger sends the ability kind
 * and the current lock-on player's id, or 0 if there is none. TriggerOnServer reads that id back
 * as a 16-bit value, resolves it with Player.Get and triggers the cooldown. During the unleash
 * window, whose length comes from the delay formula, a line runs from the cannon tip either to the
 * locked player's center or to a point straight ahead. The line is removed on deactivation;
 * SetShell gives the shot its trail.
 */
using System.IO;
using UnityEngine;

public class AbilitySureHitMinor : AbilityBase
{
    private LineConnecter mLine;
    
    /// <summary>
    /// Set from the id received by TriggerOnServer; Tick treats a missing player as "aim straight
    /// ahead".
    /// </summary>
    private Player mLockedOn;

    private Formula mCharge = new Formula ();
    private Formula mDelay = new Formula ();
    private Formula mSpeed = new Formula ();
    private Formula mDamage = new Formula ();

    private CooldownSystem mCooldown = new CooldownSystem ();

    protected override void Init ()
    {
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // The delay formula sets the unleash window, which also sets how long the line is shown.
        mCooldown.Setup (cooldown, mDelay.Evaluate (player, this));
        mCooldown.Reset ();
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }

    protected override void ClearEffects()
    {
        // Clearing twice is harmless, because the reference is nulled after removal.
        if (mLine != null) {
            mLine.Remove();
        }
        mLine = null;
    }

    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick (RealTime.deltaTime)) {
        case CooldownStatus.OnActivate:
            if (mUI) {
                mUI.SetTriggered (true);
            }
            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, mCooldown.unleashDuration);
            }

            mLine = LineConnecter.Create (
                player.model.transform,
                player.tank.tip,
                4.2f,
                new Material[]{ABM.Load<Material> ("effects", "ability_sure_hit_line_mat")});

            // Example: with no lock, a tip at (0,1,0) and a unit cannon direction of (0,0,1), the
            // end point is (0,1,50).
            if (mLockedOn) {
                mLine.SetEndPoint (mLockedOn.tank.centerPosition);
            } else {
                mLine.SetEndPoint (player.tank.tip.position + player.tank.cannonDirection * 50f);
            }
            break;

        // The end point is refreshed every tick, so the line follows the moving target and the
        // turning cannon.
        case CooldownStatus.Unleashing:
            // Guards against the line having already been removed.
            if (mLine) {
                if (mLockedOn) {
                    mLine.SetEndPoint (mLockedOn.tank.centerPosition);
                } else {
                    mLine.SetEndPoint (player.tank.tip.position + player.tank.cannonDirection * 50f);
                }
            }
            break;

        case CooldownStatus.OnDeactivate:
            if (mUI) {
                mUI.SetTriggered (false);
            }
            ClearEffects ();
            break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        short id = br.ReadInt16 ();
        
        mLockedOn = Player.Get (id);
        
        mCooldown.SetTriggered ();
    }

    public override void SetShell(Shell shell)
    {
        GameObject trailPrefab = ABM.Load <GameObject>("effects", "ability_sure_hit_minor");
        if (trailPrefab) {
            shell.SetTrailTemplate (trailPrefab);
        }
    }

    private void OnTrigger ()
    {
        if (mCooldown.ready) {
            NetPacket packet = NetPacket.Create (UserMessage.AbilityTrigger, false);
            packet.Push ((int)kind);
            // When nothing is locked, a short 0 is pushed, matching the Int16 read in
            // TriggerOnServer.
            if (AimingController.lockon) {
                packet.Push (AimingController.lockon.playerID);
            } else {
                packet.Push ((short)0);
            }
            Servers.Forward.Send (packet, false);
        }
    }

    protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace ("[delay]", FormulaToString (mDelay, upgrade, "0.0"));
        desc = desc.Replace ("[damage]", FormulaToStringDamage (mDamage, upgrade));
        return desc;
    }

    protected override void SerializeLine (string key, string[] fields)
    {
        base.SerializeLine (key, fields);

        switch (key) {
        case "cooldown":
            mCharge.Read (fields [0]);
            break;
        case "delay":
            mDelay.Read (fields [0]);
            break;
        case "speed":
            mSpeed.Read (fields [0]);
            break;
        case "damage":
            mDamage.Read (fields [0]);
            break;
        }
    }
}
