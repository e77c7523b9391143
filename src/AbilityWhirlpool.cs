/*
 * Places an area effect at an aimed point. Each tick, while the ability is ready on the owning
 * client, it checks whether the aimed point is within range plus 2 of the player. It stores the
 * result in mUnleashable and enables or disables the button to match. OnTrigger sends the kind and
 * the aimed point only when the ability is both ready and unleashable. TriggerOnServer reads a
 * position and a target, attaches a Whirlpool component to a new effect object, and starts the
 * cooldown.
 */
using System.IO;
using UnityEngine;

public class AbilityWhirlpool : AbilityBase
{
    private GameObject mEffect = null;
    /// <summary>
    /// Only updated in Tick while ready on the local player; OnTrigger requires it to be true.
    /// </summary>
    private bool mUnleashable = false;

    private Formula mCharge = new Formula ();
    private Formula mDuration = new Formula ();
    private Formula mRange = new Formula ();
    private Formula mRadius = new Formula ();
    private Formula mDPS = new Formula ();
    private Formula mSlowing = new Formula ();

    private CooldownSystem mCooldown = new CooldownSystem ();
    
    protected override void Init ()
    {
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup (cooldown, mDuration.Evaluate (player, this));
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
        if (mEffect) {
            Object.DestroyImmediate(mEffect);
        }
        mEffect = null;
    }

    public override void Tick(float timeslice)
    {
        if (player.isLocalPlayer && mCooldown.ready) {
            Vector3 target = AimingController.aimedCenter;
            // On touch controls with a lock-on, the lock-on player's position is used instead of
            // the aim center.
            if (Defines.TouchControl && AimingController.lockon != null) {
                target = AimingController.lockon.transform.position;
            }
            // Only the target is flattened to y = 0; the player's position keeps its own height in
            // the distance.
            target.y = 0f;
            // Squared distances avoid a square root. Example: a range formula of 10 gives a range
            // of 12, so the threshold is 144; a target 11 units away gives 121, which is enabled.
            float sqrDist = (target - player.cachedTransform.position).sqrMagnitude;
            
            float range = mRange.Evaluate (player, this) + 2f;
            mUnleashable = sqrDist < (range * range);
            
            control.SetButtonEnabled (mUnleashable);
        }

        switch (mCooldown.Tick(RealTime.deltaTime)) {
        case CooldownStatus.OnActivate:
            if (mUI) {
                mUI.SetTriggered (true);
            }
            if (player.isLocalPlayer) {
                AbilityDisplay.DisplayAbility (this, mCooldown.unleashDuration);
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
        // Six floats are read in order: the position's x, y, z, then the target's x, y, z.
        Vector3 position = new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
        Vector3 target = new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
        
        GameObject go = InstantiateEffect ("ability_whirlpool");
        // If the effect cannot be created no Whirlpool is set up, but the cooldown still starts.
        if (go != null) {
            Whirlpool whirlpool = go.AddComponent<Whirlpool> ();
            // Duration, radius and slowing are evaluated now, so the Whirlpool keeps the values
            // from this moment.
            whirlpool.Setup (player, position, target,
                mDuration.Evaluate (player, this),
                mRadius.Evaluate (player, this),
                mSlowing.Evaluate (player, this));
        }

        mCooldown.SetTriggered ();
    }
    
    private void OnTrigger ()
    {
        if (mCooldown.ready && mUnleashable) {
            NetPacket packet = NetPacket.Create (UserMessage.AbilityTrigger, false);
            packet.Push ((int)kind);
            
            Vector3 target = AimingController.aimedCenter;
            packet.Push (target.x);
            packet.Push (target.y);
            packet.Push (target.z);
            Servers.Forward.Send (packet, false);
        }
    }

    protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace ("[dps]", FormulaToString (mDPS, upgrade, "0.0"));
        desc = desc.Replace ("[duration]", FormulaToString (mDuration, upgrade, "0.0"));
        return desc;
    }
    
    protected override void SerializeLine (string key, string[] fields)
    {
        base.SerializeLine (key, fields);

        switch (key) {
        case "cooldown":
            mCharge.Read (fields [0]);
            break;
        case "duration":
            mDuration.Read (fields [0]);
            break;
        case "range":
            mRange.Read (fields [0]);
            break;
        case "radius":
            mRadius.Read (fields [0]);
            break;
        case "dps":
            mDPS.Read (fields [0]);
            break;
        case "slowing":
            mSlowing.Read (fields [0]);
            break;
        }
    }
}
