/*
 * Haste circle ability. Holding the button runs a press meter. On release, a circle is placed
 * along the flattened aim direction at a distance scaled by the meter, its position is sent out,
 * and a homing shell plays toward the circle's marker. When the position comes back through
 * TriggerOnServer, it is stored and the cooldown starts. Tick then runs a separate timer for the
 * circle's lifetime and gives the owner the speed buff on each tick spent inside the radius. The
 * bonus lives in one long-lived modifier whose value Tick rewrites on every call.
 */
using System;
using System.IO;
using UnityEngine;
using Delegates;
using DataStructure;

// [180925] HASTE CIRCLE
public class AbilityHasteCircle : AbilityBase
{
    /// <summary>
    /// Created once in Init and reused. Tick writes either the speed buff or 0 into its value on
    /// each call.
    /// </summary>
    AttributeModifier.TemporaryModifier mModifier;

    GameObject mMesh;
    GameObject mEffect;
    
    PressMeter mPressMeter;
    float mTimer;
    float mEffectTimer;
    bool mEffectExpanded;

    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mMaxRange = new Formula();
    Formula mRadius = new Formula();
    Formula mSpeedBuff = new Formula();
    
    CooldownSystem mCooldown = new CooldownSystem();

    Vector3 mCurrentPosition = Vector3.zero;

    public AbilityHasteCircle()
    {
    }

    protected override void Init()
    {
        var cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, 0);
        mCooldown.Reset();

        mModifier = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, -1, 0);
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetPressCallback(OnPress);
        ui.SetPassive(false);
    }

    protected override void ClearEffects()
    {
        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }
        mEffect = null;

        if (mMesh)
        {
            GameObject.DestroyImmediate(mMesh);
        }
        mMesh = null;
    }

    public override void Tick(float timeslice)
    {
        var status = mCooldown.Tick(RealTime.deltaTime);

        switch (status)
        {
            case CooldownStatus.OnActivate:
                if (mUI) mUI.SetTriggered(true);
                if (player.isLocalPlayer) AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                // The circle's lifetime is tracked by mTimer, separate from the cooldown, which
                // was set up with an unleash length of 0. The cooldown advances with
                // RealTime.deltaTime, while this timer uses the timeslice argument.
                mTimer = mDuration.Evaluate(player, this);
                mEffectTimer = 0f;
                break;

            case CooldownStatus.OnDeactivate:
                if (mUI) mUI.SetTriggered(false);
                break;

        }

        // multiply stays 0 unless the circle is alive and the owner is inside it, so leaving the
        // circle or its expiry drops the bonus on that tick.
        float multiply = 0;
        if(mTimer>0)
        {
            mEffectTimer += timeslice;
            mTimer -= timeslice;
            var pos = player.cachedTransform.position;
            var dist = (pos - mCurrentPosition).sqrMagnitude;
            var radius = mRadius.Evaluate(player, this);

            // Squared distances are compared to avoid a square root. With a radius of 5, a player
            // 4 units away gives 16 < 25 and gets the buff; at 6 units, 36 is not less than 25, so
            // no buff.
            if (dist < radius * radius)
                multiply = mSpeedBuff.Evaluate(player, this);


            // mEffect is created only by OnPress, so on other clients this step is skipped. The
            // marker starts at scale zero, and once 0.7 s have passed it is tweened out to the
            // radius and the ground mesh is spawned, one time per circle.
            if (mEffect != null && mEffectTimer > 0.7f && !mEffectExpanded)
            {
                mMesh = InstantiateEffect("mesh_haste_circle");
                mMesh.transform.position = mEffect.transform.position;
                mEffectExpanded = true;
                TweenScale.Begin(mEffect, 0.1f, new Vector3(radius, 1, radius));
            }

            // deactivate ability
            if (mTimer <= 0)
                ClearEffects();
        }
        
        mModifier.mValue = multiply;
    }

    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        // Update data
        mCurrentPosition = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        mCooldown.SetTriggered();
    }

    void OnPress(bool state)
    {
        if (mCooldown.ready)
        {
            if (state)
            {
                mPressMeter = PressMeter.Create();
                mPressMeter.Start();
            }
        }

        if(!state)
        {
            if(mPressMeter != null)
            {
                // The target is the owner's position plus the flattened aim direction times the
                // max range times the meter reading. For example, a reading of 0.5 with a range of
                // 20 places the circle 10 units away.
                var r = mPressMeter.End();
                var pos = player.cachedTransform.position;
                var dir = AimingController.aimedCenter - pos;
                // Zeroing y before normalizing keeps the target at the owner's height, so aiming
                // up or down changes only the horizontal direction.
                dir.y = 0; dir.Normalize();
                var final = pos + dir * mMaxRange.Evaluate(player, this)*r;

                ClearEffects();
                mEffect = InstantiateEffect("ability_haste_circle");
                if(mEffect)
                {
                    mEffectExpanded = false;
                    mEffect.transform.position = final;
                    mEffect.transform.localScale = Vector3.zero;
                    var shell = HomingShell.Create(player, player.tank.tip.position, mEffect.transform, 150.0f, kind);
                    shell.Setup(0f, 0.1f, 1f, 500);
                    shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "shell_homing"));
                }

                var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
                packet.Push(kind);
                // TriggerOnServer reads the three coordinates back in the same x, y, z order.
                packet.Push(final.x);
                packet.Push(final.y);
                packet.Push(final.z);
                Servers.Forward.Send(packet, false);
            }
            // A meter exists only if the press happened while ready. Clearing it here means a
            // release without such a press sends nothing.
            mPressMeter = null;
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[speed_buff]", FormulaToStringPercentage(mSpeedBuff, upgrade, false));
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
            case "range": mMaxRange.Read(fields[0]); break;
            case "radius": mRadius.Read(fields[0]); break;
            case "speed_buff": mSpeedBuff.Read(fields[0]); break;
        }
    }
}
