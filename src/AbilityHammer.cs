/*
 * Makes the player's next shot stronger. On activation the cooldown is paused, a permanent Damage
 * modifier is set to the configured value, and an effect is attached at the cannon tip. The next
 * Hit or MissShot event from this player calls EndEffect. EndEffect zeroes the modifier, removes
 * the effect and resumes the cooldown, so recharging waits until that shot has resolved.
 */
using System.IO;
using UnityEngine;

public class AbilityHammer : AbilityBase
{
    private AttributeModifier.TemporaryModifier mModDamage = null;
    private GameObject mEffect = null;

    private Formula mCharge = new Formula ();
    private Formula mDamage = new Formula ();

    private CooldownSystem mCooldown = new CooldownSystem ();

    protected override void Init ()
    {
        // Created once with value 0; activation and EndEffect only change its value.
        mModDamage = player.modifier.AddTemporaryModifier (AugmentType.Damage, 0f, -1f);

        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // No unleash window; the effect lasts until the next shot rather than for a set time.
        mCooldown.Setup (cooldown, 0f);
        mCooldown.Reset ();
        
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
        Events.Subscribe<Player>(EventEnum.MissShot, OnMissShot);
        ABM.Prepare ("effects", "ability_hammer");
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem (mCooldown);
        ui.SetCallback (OnTrigger);
        ui.SetPassive(false);
    }

    protected override void Clear()
    {
        EndEffect ();
    }

    public override void Tick(float timeslice)
    {
        CooldownStatus state = mCooldown.Tick (RealTime.deltaTime);
        switch (state) {
        case CooldownStatus.OnActivate:
            // Paused here and resumed only in EndEffect, so a shot must land or miss before the
            // cooldown runs again.
            mCooldown.Pause ();
            mModDamage.mValue = mDamage.Evaluate (player, this);
            GameObject prefab = ABM.Load <GameObject>("effects", "ability_hammer");
            if (prefab) {
                mEffect = Object.Instantiate (prefab);
                mEffect.transform.SetParent (player.tank.tip, false);
            }
            if (mUI) {
                mUI.SetTriggered(true);
            }
            if (player.isLocalPlayer) {
                // The display time is a fixed 10 seconds, independent of how long the effect
                // actually lasts.
                AbilityDisplay.DisplayAbility (this, 10f);
            }
            break;

        case CooldownStatus.OnDeactivate:
            if (mUI) {
                mUI.SetTriggered(false);
            }
            if (player.isLocalPlayer) {
                AbilityDisplay.HideAbility(kind);
            }
            break;
        }
    }
    
    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered ();
    }

    private void OnTrigger ()
    {
        if (mCooldown.ready) {
            NetPacket packet = NetPacket.Create (UserMessage.AbilityTrigger, false);
            packet.Push ((int)kind);
            Servers.Forward.Send (packet, false);
        }
    }

    private void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // This runs for every hit by this player, whether or not the ability is active. EndEffect
        // only destroys an effect that exists.
        if (dealer == player) {
            EndEffect ();
        }
    }

    private void OnMissShot(Player dealer)
    {
        if (dealer == player) {
            EndEffect ();
        }
    }

    private void EndEffect()
    {
        // Clear also calls this, so removing the ability drops the damage bonus and the effect.
        mModDamage.mValue = 0f;
        if (mEffect) {
            Object.DestroyImmediate (mEffect);
        }
        mEffect = null;

        mCooldown.Resume ();
    }
    
    protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace ("[damage]", FormulaToStringPercentage(mDamage, upgrade, false));
        return desc;
    }
    
    protected override void SerializeLine (string key, string[] fields)
    {
        base.SerializeLine (key, fields);

        switch (key) {
        case "cooldown":
            mCharge.Read (fields [0]);
            break;
        case "damage":
            mDamage.Read (fields [0]);
            break;
        }
    }
}
