/*
 * Runs a press-and-hold throw ultimate. Holding the control while the cooldown is ready starts a
 * PressMeter. Releasing turns the meter's percentage into a distance along the horizontal aim
 * direction and sends that target point. TriggerOnServer reads a position and a velocity, then
 * spawns a _Freezer object set up with this ability's duration, radius, slowing and freeze
 * formulas. It attaches ability_heaven_light as the freezer's trail and then starts the cooldown's
 * triggered state.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityZeroMovement : AbilityUltimate
{
    /// <summary>
    /// Set only between a press made while ready and the next release; non-null means a throw is
    /// being charged.
    /// </summary>
    PressMeter mPressMeter;

    Formula mDuration = new Formula();
    Formula mRange = new Formula();
    Formula mRadius = new Formula();
    Formula mSlowing = new Formula();
    Formula mFreezeDelay = new Formula();
    Formula mFreezeDuration = new Formula();
    Formula mDPS = new Formula();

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
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetPressCallback(OnPress);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        // Process unleashing timing logic here...
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {   
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;

            case CooldownStatus.OnDeactivate:
                break;
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        // Reads six floats in order: position x, y, z, then velocity x, y, z.
        var position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        var velocity = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

        // Instantiate freezer instance
        var go = new GameObject("_Freezer");
        var freezer = go.AddComponent<Freezer>();
        freezer.Setup(
            player, 
            position, 
            velocity, 
            mDuration.Evaluate(player, this),
            mRadius.Evaluate(player, this),
            mSlowing.Evaluate(player, this),
            mFreezeDelay.Evaluate(player, this),
            mFreezeDuration.Evaluate(player, this)
        );

        // Setup visuals and add to freezer
        var trail = InstantiateEffect("ability_heaven_light");
        // The trail is parented to the freezer object with its local transform kept, so it moves
        // with the freezer.
        if (trail != null)
        {
            trail.transform.SetParent(go.transform, false);
            freezer.SetTrail(trail);
        }

        // Activate the ability
        mCooldown.SetTriggered();
    }

    /// <summary>
    /// A press starts the meter only when the cooldown is ready. A release sends a throw only if a
    /// meter exists and always drops the meter, so a press made while not ready sends nothing on
    /// release.
    /// </summary>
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
        
        if (state == false)
        {
            if (mPressMeter != null)
            {
                var percent = mPressMeter.End();
                var position = player.cachedTransform.position;
                var direction = AimingController.aimedCenter - position;
                // Flattening before normalizing keeps the throw horizontal. With a range of 40 and
                // a meter result of 0.5, the point lands 20 units from the player. If the aim
                // point is straight above or below, the flattened vector is zero, Unity's
                // Normalize leaves it zero, and the point is the player's own position.
                direction.y = 0.0f;
                direction.Normalize();
                var ultimatePos = position + direction * mRange.Evaluate(player, this) * percent;

                var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
                packet.Push(kind);
                packet.Push(ultimatePos.x);
                packet.Push(ultimatePos.y);
                packet.Push(ultimatePos.z);

                Servers.Forward.Send(packet, false);
            }

            mPressMeter = null;
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[radius]", FormulaToString(mRadius, upgrade, "0.0"));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));

        return desc;
    }

    /// <summary>
    /// Built lazily on the first non-null key and shared by all instances; its capacity matches the
    /// ten entries.
    /// </summary>
    static Dictionary<string, int> sKeyIndices;
    
    /// <summary>
    /// Unknown keys are ignored. "freeze_delay" and "freeze_duration" feed the freezer's setup, and
    /// "duration" also sets the cooldown's unleash time.
    /// </summary>
    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        if (key != null)
        {
            if (sKeyIndices == null)
            {
                sKeyIndices = new Dictionary<string, int>(10)
                {
                    {"cooldown",            0},
                    {"cph",                 1},
                    {"cpk",                 2},
                    {"duration",         3},
                    {"range",             4},
                    {"radius",               5},
                    {"slowing",             6},
                    {"freeze_delay",        7},
                    {"freeze_duration",     8},
                    {"dps",                 9}
                };
            }
            
            int value;

            if (sKeyIndices.TryGetValue(key, out value))
            {
                switch (value)
                {
                    case 0: mCharge.Read(fields[0]); break;
                    case 1: mChargePerHit.Read(fields[0]); break;
                    case 2: mChargePerKill.Read(fields[0]); break;
                    case 3: mDuration.Read(fields[0]); break;
                    case 4: mRange.Read(fields[0]); break;
                    case 5: mRadius.Read(fields[0]); break;
                    case 6: mSlowing.Read(fields[0]); break;
                    case 7: mFreezeDelay.Read(fields[0]); break;
                    case 8: mFreezeDuration.Read(fields[0]); break;
                    case 9: mDPS.Read(fields[0]); break;
                }
            }
        }
    }
}
