/*
 * An ultimate that, once charged and triggered, stops one target from attacking for the unleash
 * duration and draws two animated lines from the caster's tank tip to that target. The local
 * button calls OnTrigger, which sends a shoot message only when the cooldown is ready. The server
 * then answers through TriggerOnServer: message 0 starts the cooldown, 1 binds a target and spawns
 * the lines, and 2 lifts the ailment and ends unleashing. Tick drives the cooldown states, keeps
 * both line end points on the target while unleashing, and clears the lines on deactivation.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class AbilityBind : AbilityUltimate
{
	// user-defined values
    private Formula mSpeed = new Formula();
    /// <summary>
    /// mDamage, mRange and mDPS feed only the description placeholders here, while mDuration also
    /// sets the unleash length in Init.
    /// </summary>
    private Formula mDamage = new Formula();
    private Formula mRange = new Formula();
    private Formula mDuration = new Formula();
    private Formula mDPS = new Formula();

	// runtime values
	private LineConnecter mLine1;
    /// <summary>
    /// Both lines are created together by message 1 and removed together by ClearEffects, so Tick
    /// checks only mLine1 before moving both.
    /// </summary>
    private LineConnecter mLine2;
    /// <summary>
    /// Player id of the bound target, stored so Tick can follow it and message 2 can remove its
    /// ailment.
    /// </summary>
    private Int16 mTargetID;

    protected override void Init()
    {
        base.Init();
        // Charge time is the 'cooldown' formula passed through the player's UltimateCharge
        // modifier, and the unleash length is the 'duration' formula.
        float aSelfCd = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, this.mCharge.Evaluate(player, this));
        this.mCooldown.Setup(aSelfCd, this.mDuration.Evaluate(player, this));
        // Reset runs after Setup so it acts on the newly configured times.
        this.mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
    }

    protected override void ClearEffects()
    {
        // The null checks let ClearEffects run before any target was bound or twice in a row, and
        // nulling the fields stops Tick from moving removed lines.
        if (mLine1 != null)
        {
            mLine1.Remove();
        }
        mLine1 = null;
        if (mLine2 != null)
        {
            mLine2.Remove();
        }
        mLine2 = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    // Only the owning client shows the ability display, for the length of the
                    // unleash.
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;
            case CooldownStatus.Unleashing:
                // Lines exist only after message 1 bound a target, and if that player can no
                // longer be found the lines stay where they were last set.
                if (mLine1)
                {
                    Player aTarget = Player.Get(mTargetID);
                    if (aTarget)
                    {
                        mLine1.SetEndPoint(aTarget.tank.centerPosition, false);
                        mLine2.SetEndPoint(aTarget.tank.centerPosition, false);
                    }
                }
                break;
            case CooldownStatus.OnDeactivate:
                ClearEffects();
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        // The first Int16 selects the step; only message 1 carries a second Int16, the target id.
        Int16 aMessageType = br.ReadInt16();
        switch (aMessageType)
        {
            case 0: // start
                mCooldown.SetTriggered();
                break;
            case 1:
                // effects
                mTargetID = br.ReadInt16();
                Player aTarget = Player.Get(mTargetID);
                if (aTarget)
                {
                    // The target cannot attack for the unleash duration, applied with the Compare
                    // method.
                    aTarget.ApplyAilment(AilmentType.CantAttack, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
                    Material[] aMat1 = new Material[] { ABM.Load<Material>("effects", "m_ability_bind_1") };
                    mLine1 = LineConnecter.Create(player.model.transform, player.tank.tip, 2.0f, aMat1);
                    mLine1.SetRotateTexcoords(true);
                    mLine1.SetEndPoint(aTarget.tank.centerPosition, false);
                    // The two lines scroll their textures in opposite directions, (1,0) here and
                    // (-1,0) on the second line.
                    mLine1.AddUvAnimation(new Vector2(1, 0));

                    Material[] aMat2 = new Material[] { ABM.Load<Material>("effects", "m_ability_bind_2") };
                    mLine2 = LineConnecter.Create(player.model.transform, player.tank.tip, 2.0f, aMat2);
                    mLine2.SetRotateTexcoords(true);
                    mLine2.SetEndPoint(aTarget.tank.centerPosition, false);
                    mLine2.AddUvAnimation(new Vector2(-1, 0));
                }
                break;
            case 2:
                // remove
                Player aTargetNull = Player.Get(mTargetID);
                if (aTargetNull)
                {
                    aTargetNull.RemoveAilment(AilmentType.CantAttack);
                }
                ClearEffects();
                // Effects are cleared before unleashing is ended early.
                mCooldown.EndUnleashing();
                break;
        }
    }

    public override void SetShell(Shell shell)
    {
        // A shell handed in gets the sure-hit trail only when the asset loads, and otherwise keeps
        // its current trail.
        GameObject aEffectTemplate = ABM.Load<GameObject>("effects", "ability_sure_hit");
        if (aEffectTemplate)
        {
            shell.SetTrailTemplate(aEffectTemplate);
        }
    }

    private void OnTrigger()
    {
        // A press before the charge is full sends nothing to the server.
        if (mCooldown.ready == false)
        {
            return;
        }

        SendShootMessage(false);
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Each placeholder becomes its formula as shown for the given upgrade, with duration and
        // range at one decimal place, so 3 becomes "3.0".
        desc = desc.Replace("[dps]", FormulaToStringDamage(mDPS, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[range]", FormulaToString(mRange, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Base keys are handled first, only the first field of each line is read, and unknown keys
        // are ignored.
        base.SerializeLine(key, fields);
        switch (key)
        {
            case "cooldown": this.mCharge.Read(fields[0]); break;
            case "cph": this.mChargePerHit.Read(fields[0]); break;
            case "cpk": this.mChargePerKill.Read(fields[0]); break;
			case "speed": mSpeed.Read(fields[0]); break;
			case "damage": mDamage.Read(fields[0]); break;
			case "range": mRange.Read(fields[0]); break;
			case "duration": mDuration.Read(fields[0]); break;
			case "dps": mDPS.Read(fields[0]); break;
        }
    }
}
