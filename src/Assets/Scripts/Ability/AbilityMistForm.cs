/*
 * Runs a timed active ability that makes the player invisible, faster and stronger for a while.
 * SerializeLine fills four formulas from keyed config lines, and Init evaluates the cooldown and
 * duration formulas into the CooldownSystem. OnTrigger only sends a trigger packet when the
 * cooldown is ready, and TriggerOnServer starts the cooldown. Each Tick reads the cooldown's state
 * and applies or removes the buffs and effects at each transition.
 */
using UnityEngine;
using Delegates;
using DataStructure;
using System.IO;

// [180925] SMOKE ASSAULT(MIST FORM)
public class AbilityMistForm : AbilityBase
{
    /// <summary>
    /// Speed-limit modifier added once in Init with value 0; Tick reuses it by switching its value
    /// between the speed buff and 0.
    /// </summary>
    AttributeModifier.TemporaryModifier mMod;

    /// <summary>
    /// Lingering effect for the current activation; null means none has been spawned yet.
    /// </summary>
    GameObject mEffect;

    /// <summary>
    /// Filled from the "cooldown" config key.
    /// </summary>
    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mSpeedBuff = new Formula();
    Formula mDamageBuff = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityMistForm()
	{
	}

    protected override void Init()
    {
        mMod = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0, -1);

        // The raw cooldown is passed through the player's AbilityCooldown attribute before use.
        var cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    protected override void ClearEffects()
    {
        // Undoes the invisibility and removes the lingering effect.
        player.forceInvisibleAll = false;
		
        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }
        // Clearing the reference lets the next activation spawn the effect again.
        mEffect = null;
    }

    public override void Tick(float timeslice)
    {
        // Advances by RealTime.deltaTime rather than the timeslice argument.
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                mMod.mValue = mSpeedBuff.Evaluate(player, this);
                // The damage modifier gets its own duration, so only the speed modifier has to be
                // reset on deactivation.
                player.modifier.AddTemporaryModifier(AugmentType.Damage, mDamageBuff.Evaluate(player, this), mCooldown.unleashDuration);
                player.ApplyAilment(AilmentType.CantAttack, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

                if (mUI) mUI.SetTriggered(true);
                if (player.isLocalPlayer) AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				
                // invisible
                player.forceInvisibleAll = true;

                // VFX

                var t01 = InstantiateEffect("ability_mist_form");
                if (t01)
                {
                    t01.transform.SetParent(player.cachedTransform, false);
                    Object.Destroy(t01.gameObject, 1.0f);
                }
                break;

            case CooldownStatus.Unleashing:
                // VFX
                if (mEffect == null && mCooldown.unleashTimer > 0.5f)
                {
                    // Spawned once the unleash timer passes 0.5s; the null check keeps it to one
                    // per activation.
                    mEffect = InstantiateEffect("ability_mist_form_1");
                    if (mEffect)
                    {
                        mEffect.transform.SetParent(player.cachedTransform, false);
                    }
                }
                break;

            case CooldownStatus.OnDeactivate:
                // Turns the speed buff off while keeping the modifier for the next activation.
                mMod.mValue = 0;
                if (mUI) mUI.SetTriggered(false);

                // VFX
                var t02 = InstantiateEffect("ability_mist_form");
                if (t02)
                {
                    t02.transform.SetParent(player.cachedTransform, false);
                    Object.Destroy(t02.gameObject, 1.0f);
                }

                // Only the lingering effect is destroyed here; the closing burst removes itself
                // after one second.
                ClearEffects();
                break;
        }
    }
	
    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

    void OnTrigger()
    {
        // The client only requests activation; the cooldown starts once TriggerOnServer runs.
        if (mCooldown.ready)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);
            Servers.Forward.Send(packet, false);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Fills the description placeholders from the formulas and the given upgrade.
        desc = desc.Replace("[speed_buff]", FormulaToStringPercentage(mSpeedBuff, upgrade, false));
        desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade, false));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            // Only the first field of each line is read.
            case "cooldown": mCharge.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
            case "speed_buff": mSpeedBuff.Read(fields[0]); break;
            case "damage_buff": mDamageBuff.Read(fields[0]); break;
        }
    }
}
