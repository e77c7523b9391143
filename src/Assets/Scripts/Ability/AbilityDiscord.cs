/*
 * Discord ability. The local player locks onto a target, and pressing the button sends that
 * target's ID. When TriggerOnServer receives it, the ID is stored and the cooldown starts, and on
 * activation the target gets the Eroded ailment for the unleash duration. On the owning client,
 * each Tick also draws a screen-space frame over the current lock-on target while the ability is
 * ready, enables the button only when a lock-on exists, and keeps a second marker over the tagged
 * target while unleashing. mTaggedPlayerID carries the target from TriggerOnServer to the
 * OnActivate step of Tick.
 */
using UnityEngine;
using Delegates;
using DataStructure;

public class AbilityDiscord : AbilityBase
{
    GameObject mEffect;
    GameObject mDiscordEffect;
    Player mDiscordTarget;
    /// <summary>
    /// Written by TriggerOnServer and read when the cooldown activates; it stays 0 until the first
    /// trigger arrives.
    /// </summary>
    short mTaggedPlayerID = 0;
    
    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mDamageBuff = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityDiscord()
    {
    }

    protected override void Init()
    {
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
        if (mEffect) GameObject.DestroyImmediate(mEffect);
        mEffect = null;

        if (mDiscordEffect) GameObject.DestroyImmediate(mDiscordEffect);
        mDiscordEffect = null;
    }

    public override void Tick(float timeslice)
    {
        var status = mCooldown.Tick(RealTime.deltaTime);

        if (player.isLocalPlayer)
        {
            // The frame shows only while the ability is ready. During charge or unleash, lockon is
            // treated as absent and the else branch hides the frame.
            var lockon = mCooldown.ready ? AimingController.lockon : null;

            // No lock-on frame in the controls tutorial.
            if (Matchup.mode == GameMode.TutorialControls) lockon = null;

            if (lockon != null)
            {
                if (mEffect == null)
                {
                    // The frame is created once and then shown or hidden rather than rebuilt each
                    // tick. ClearEffects on deactivation destroys it, and it is created again on a
                    // later tick that has a lock-on.
                    var template = ABM.Load<GameObject>("effects", "ability_discord_frame");
                    if (template)
                    {
                        mEffect = GameObject.Instantiate(template);
                        UIEffect.SetParentRelation(mEffect.transform);
                    }
                }

                // The target's world center is converted to screen coordinates every tick so the
                // frame follows the moving tank.
                var target_pos = GameUtility.WorldToScreenPosition(lockon.tank.centerPosition, 0, 0);
                mEffect.transform.localPosition = target_pos;
                if (!mEffect.activeSelf) mEffect.SetActive(true);
            }
            else if (mEffect != null)
            {
                mEffect.SetActive(false);
            }

            // HUD Alpha
            if (mCooldown.ready)
            {
                // While ready, the button is usable only with a lock-on, which matches the check
                // in OnTrigger.
                control.SetButtonEnabled(AimingController.lockon != null);
            }
        }

        switch (status)
        {
            case CooldownStatus.OnActivate:
                // The target is looked up here by the ID stored earlier by TriggerOnServer. If no
                // player has that ID, nothing is eroded, but the UI still switches to triggered.
                mDiscordTarget = Player.Get(mTaggedPlayerID);
                if (mDiscordTarget != null)
                {
                    mDiscordTarget.ApplyAilment(AilmentType.Eroded, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

                    if (player.isLocalPlayer)
                    {
                        var template = InstantiateEffect("ability_discord_locked");
                        mDiscordEffect = template;
                        UIEffect.SetParentRelation(mDiscordEffect.transform);
                    }
                }

                // Disable dicord effect when using ability.
                if (player.isLocalPlayer && mEffect != null)
                {
                    mEffect.SetActive(false);
                }

                if (mUI) mUI.SetTriggered(true);
                if (player.isLocalPlayer) AbilityDisplay.DisplayAbility(this);
                break;

            case CooldownStatus.OnDeactivate:
                if (mUI) mUI.SetTriggered(false);
                ClearEffects();
                break;
                
            case CooldownStatus.Unleashing:
                // The locked marker is created only for the local player, so on other clients this
                // repositioning is skipped.
                if (mDiscordTarget != null && mDiscordEffect != null)
                {
                    var target_pos = GameUtility.WorldToScreenPosition(mDiscordTarget.tank.centerPosition, 0, 0);
                    mDiscordEffect.transform.localPosition = target_pos;
                }
                break;
        }
    }

    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        mTaggedPlayerID = br.ReadInt16();
        mCooldown.SetTriggered();
    }

    void OnTrigger()
    {
        if (mCooldown.ready && AimingController.lockon != null)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);
            // TriggerOnServer reads this value back as a 16-bit ID into mTaggedPlayerID.
            packet.Push(AimingController.lockon.playerID);
            Servers.Forward.Send(packet, false);
        }
    }
    
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "cooldown": mCharge.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;

            case "damage_buff": mDamageBuff.Read(fields[0]); break;
        }
    }
}
