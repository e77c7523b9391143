/*
 * Draws a laser beam ultimate from the tank's barrel tip for the unleash duration. On activation
 * it builds two LineConnecter lines, a scrolling narrow one and a wider one, plus a base effect
 * with a particle trail parented to the tip. On each Unleashing tick, both line ends move to a
 * point recomputed from the current hull and turret yaw. Deactivation and Clear tear down the same
 * objects with null checks, so either may run first. The interval and damage formulas are used
 * only for the description text.
 */
using System;
using System.IO;
using System.Collections.Generic;
public class AbilityLaser : AbilityUltimate
{
    /// <summary>
    /// Base effect parented to the barrel tip. The particle trail is its child and is destroyed
    /// along with it.
    /// </summary>
    UnityEngine.GameObject mEffect1;
    LineConnecter mLine1;
    LineConnecter mLine2;
    Formula mTickInterval = new Formula();
    Formula mTickDamage = new Formula();
    Formula mDuration = new Formula();
    Formula mRange = new Formula();
    protected override void Init()
    {
        base.Init();
        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
        // Mirrors the OnDeactivate teardown, so an ability cleared mid-beam leaves no lines or
        // effects behind.
        if(mLine1)
        {
            mLine1.Remove();
        }
        if (mLine2)
        {
            mLine2.Remove();
        }
        mLine1 = null;
        mLine2 = null;
        if(mEffect1)
        {
            UnityEngine.Object.DestroyImmediate(mEffect1);
        }
        mEffect1 = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);
        CooldownStatus s = mCooldown.Tick(RealTime.deltaTime);
        switch (s)
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                UnityEngine.Material mat = ABM.Load<UnityEngine.Material>("effects", "laser_mat_7");
                // Line widths 7 and 10 with different materials layer a narrow beam over a wider
                // one, both starting from the tip.
                mLine1 = LineConnecter.Create(player.model.transform, player.tank.tip, 7.0f, mat);
                mLine2 = LineConnecter.Create(player.model.transform, player.tank.tip, 10.0f,
                    ABM.Load<UnityEngine.Material>("effects", "laser_mat_10"));
                // Only the narrow line gets UV scrolling. The component is added if the line's
                // object lacks one.
                UVAnimation uv = NGUITools.AddMissingComponent<UVAnimation>(mLine1.gameObject);
                uv.velocity = new UnityEngine.Vector2(0, -2.0f);

                // Both lines share one end point, computed here and again on every Unleashing
                // tick.
                UnityEngine.Vector3 pt = GetLaserEndPoint();
                mLine1.SetEndPoint(pt, true);
                mLine2.SetEndPoint(pt, true);

                mEffect1 = UnityEngine.Object.Instantiate(ABM.Load<UnityEngine.GameObject>("effects", "ability_laser_base"));
                mEffect1.transform.SetParent(player.tank.tip, false);
                UnityEngine.GameObject e = UnityEngine.Object.Instantiate(ABM.Load<UnityEngine.GameObject>("effects", "ability_laser_particle_trail"));
                e.transform.SetParent(mEffect1.transform, false);
                break;
            case CooldownStatus.Unleashing:
                UnityEngine.Vector3 pt1 = GetLaserEndPoint();
                // The null checks let these ticks pass harmlessly if Clear has already removed the
                // lines.
                if(mLine1)
                {
                    mLine1.SetEndPoint(pt1, true);
                }
                if (mLine2)
                {
                    mLine2.SetEndPoint(pt1, true);
                }
                break;
            case CooldownStatus.OnDeactivate:
                if (mLine1)
                {
                    mLine1.Remove();
                }
                if (mLine2)
                {
                    mLine2.Remove();
                }
                mLine1 = null;
                mLine2 = null;
                if (mEffect1)
                {
                    UnityEngine.Object.DestroyImmediate(mEffect1);
                }
                mEffect1 = null;
                break;
            default:
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

    void OnTrigger()
    {
        if (mCooldown.ready)
        {
            NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
            np.Push((Int32)kind);
            Servers.Forward.Send(np);
        }
    }

    /// <summary>
    /// The range formula gives the beam length. The direction is Vector3.forward turned about world
    /// up by the hull's y rotation plus the turret yaw, so the beam stays level. Example: hull 90,
    /// turret 0 and range 10 give dir (1,0,0), putting the end 10 units along +x from the tip.
    /// </summary>
    UnityEngine.Vector3 GetLaserEndPoint()
    {
        float len = mRange.Evaluate(player, this);
        UnityEngine.Quaternion q = UnityEngine.Quaternion.AngleAxis(player.transform.localEulerAngles.y + player.tank.GetYaw(), new UnityEngine.Vector3(0, 1, 0));
        UnityEngine.Vector3 dir = q * UnityEngine.Vector3.forward;
        return player.tank.tip.position + dir * len;
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // The interval and damage values appear only in the description; nothing in this class
        // applies them.
        desc = desc.Replace("[interval]", FormulaToString(mTickInterval, upgrade));
        desc = desc.Replace("[damage]", FormulaToStringDamage(mTickDamage, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch(key)
        {
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph": mChargePerHit.Read(fields[0]); break;
            case "cpk": mChargePerKill.Read(fields[0]); break;
            case "interval": mTickInterval.Read(fields[0]); break;
            case "damage": mTickDamage.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
            case "range": mRange.Read(fields[0]); break;
            default: break;
        }
    }
}
