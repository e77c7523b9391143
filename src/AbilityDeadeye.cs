/*
 * Runs a lock-on ultimate. While it is unleashing, the local player's client times how long each
 * living, visible enemy has stayed in view. When unleashing ends, it sends the IDs of enemies seen
 * for longer than the lock duration. In TriggerOnServer, step 0 starts the triggered state. Step 1
 * ends unleashing, launches a homing trail from the tank tip at each listed player, and undoes the
 * local HUD and vision-tickrate changes. The two target dictionaries form a double buffer that is
 * swapped every tick, and mFired keeps the list from being sent twice.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityDeadeye : AbilityUltimate
{
    /// <summary>
    /// Vision tick interval applied at local activation; RevertChangesOnLocal restores the default.
    /// </summary>
    const float visionTickRate = 0.15f;
    const float trailSpeed = 250.0f;

    /// <summary>
    /// Lock duration evaluated at activation; a target needs strictly more accumulated visible time
    /// than this to be fired at.
    /// </summary>
    float mCurrentMaxCharge = 0.0f;
    /// <summary>
    /// Set by Fire and cleared at local activation, so OnDeactivate sends the target list at most
    /// once per activation.
    /// </summary>
    bool mFired = false;

    AbilityDeadeyeHUD mHUD;

    GameObject mEffect;

    Formula mDuration = new Formula();
    Formula mLockDuration = new Formula();
    Formula mDamage = new Formula();

    /// <summary>
    /// Accumulated visible time per enemy. It is swapped with mTemporaryTargets every unleashing
    /// tick, so the instance behind this field keeps changing.
    /// </summary>
    Dictionary<Player, float> mTargets = new Dictionary<Player, float>();
    Dictionary<Player, float> mTemporaryTargets = new Dictionary<Player, float>();

    public float currentMaxCharge { get { return mCurrentMaxCharge; } }
    /// <summary>
    /// Returns whichever buffer is current at the time of the call. Because the buffers swap every
    /// unleashing tick, callers should read it again each frame rather than keep the reference.
    /// </summary>
    public Dictionary<Player, float> targets { get { return mTargets; } }

    protected override void Init()
    {
        base.Init();

        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    /// <summary>
    /// Non-local copies never create the HUD or change the tickrate, so only the local player needs
    /// the revert.
    /// </summary>
    protected override void Clear()
    {
        base.Clear();

        if (player.isLocalPlayer)
        {
            RevertChangesOnLocal();
        }

        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }

        mEffect = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        var s = mCooldown.Tick(RealTime.deltaTime);
        switch (s)
        {
            case CooldownStatus.OnActivate:
                // Evaluated on every client, though only the local player's Fire compares against
                // it.
                mCurrentMaxCharge = mLockDuration.Evaluate(player, null);

                if (player.isLocalPlayer)
                {
                    mFired = false;

                    var hud = GameObject.Instantiate(Resources.Load("Templates/Game/Abilities/DeadeyeHUD")) as GameObject;
                    mHUD = hud.GetComponent<AbilityDeadeyeHUD>();
                    mHUD.Setup(this);


                    // Change vision tickrate
                    AimingController.OverrideVisionTickrate(visionTickRate);
                }

                var effect = ABM.Load<GameObject>("effects", "ability_barrage_charge");
                if (effect)
                {
                    mEffect = GameObject.Instantiate(effect) as GameObject;
                    mEffect.transform.SetParent(player.model.transform, false);
                }

                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;

            case CooldownStatus.OnDeactivate:
                // When unleashing runs out, the local client fires automatically with whatever
                // targets it has locked; mFired prevents a second send.
                if (player.isLocalPlayer && mFired == false)
                {
                    Fire();
                }

                if (mEffect)
                {
                    GameObject.DestroyImmediate(mEffect);
                }
                mEffect = null;
                break;

            // Target tracking runs only on the local client and accumulates the timeslice
            // argument, not RealTime.deltaTime.
            case CooldownStatus.Unleashing:
                if (player.isLocalPlayer)
                {
                    TickLocalPlayerActivated(timeslice);
                }
                break;
        }
    }

    /// <summary>
    /// Step 0 starts the triggered state. Step 1 ends unleashing and reads a short count followed
    /// by that many short player IDs. It launches a homing trail from this player's tank tip toward
    /// each ID it can resolve and skips the rest. The local owner then drops its HUD and target
    /// data.
    /// </summary>
    protected override void TriggerOnServer(BinaryReader br)
    {
        var step = br.ReadInt16();
        if (step == 0)
        {
            mCooldown.SetTriggered();
        }
        if (step == 1)
        {
            mCooldown.EndUnleashing();

            var n = br.ReadInt16();
            for (var i = 0; i < n; ++i)
            {
                var playerId = br.ReadInt16();
                var p = Player.Get(playerId);
                if (p != null)
                {
                    var trail = HomingShell.Create(player, player.tank.tip.position, p.transform, trailSpeed, 2002);
                    trail.Setup(0, 0, 0, 500);
                    trail.SetTrailTemplate(ABM.Load<GameObject>("effects", "ability_deadeye_trail"));
                }
            }

            if (player.isLocalPlayer)
            {
                RevertChangesOnLocal();
            }
        }
    }

    /// <summary>
    /// Packet layout is kind, step 1, a short count, then that many short player IDs, which is what
    /// TriggerOnServer's step 1 reads. Only targets strictly above mCurrentMaxCharge are included.
    /// With a lock of 1.5 and ticks of 0.5, a target seen for four ticks reaches 2.0 and qualifies,
    /// while one at exactly 1.5 does not.
    /// </summary>
    void Fire()
    {
        mFired = true;

        var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
        packet.Push(kind);
        packet.Push((short)1);

        var playerIdList = new List<short>();
        foreach (var kvp in mTargets)
        {
            if (kvp.Value > mCurrentMaxCharge)
            {
                playerIdList.Add(kvp.Key.playerID);
            }
        }
        packet.Push((short)playerIdList.Count);
        for (var i = 0; i < playerIdList.Count; ++i)
        {
            packet.Push(playerIdList[i]);
        }

        Servers.Forward.Send(packet, false);
    }

    /// <summary>
    /// Step 0 requests activation and is sent only while the cooldown is ready.
    /// </summary>
    void OnTrigger()
    {
        if (mCooldown.ready)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);
            packet.Push((short)0);

            Servers.Forward.Send(packet, false);
        }
    }

    /// <summary>
    /// Ends with the HUD null and both buffers empty, so repeated calls, from step 1 and from
    /// Clear, do no further work.
    /// </summary>
    void RevertChangesOnLocal()
    {
        mUI.reload.fillAmount = 0.0f;

        // Revert vision tickrate to default
        AimingController.FallbackVisionTickrate();

        if (mHUD)
        {
            mHUD.Hide();
        }

        mHUD = null;

        mTargets.Clear();
        mTemporaryTargets.Clear();
    }

    /// <summary>
    /// Swaps the buffers so mTemporaryTargets holds last tick's times and mTargets starts empty.
    /// Each enemy that is alive, on another team and visible is then re-added with its previous
    /// time plus this timeslice. An enemy that fails any check for one tick is missing from the
    /// previous buffer on the next tick, so its time restarts.
    /// </summary>
    void TickLocalPlayerActivated(float timeslice)
    {
        var temp = mTemporaryTargets;
        mTemporaryTargets = mTargets;
        mTargets = temp;
        mTargets.Clear();

        foreach (var p in Player.map.Values)
        {
            if (p.alive == false)
            {
                continue;
            }

            if (p.generalInfo.mTeam == player.generalInfo.mTeam)
            {
                continue;
            }

            if (p.visibleByLocalPlayer == false)
            {
                continue;
            }

            var duration = 0.0f;

            // A missing key leaves duration at 0, so a newly seen enemy starts from just this
            // timeslice.
            mTemporaryTargets.TryGetValue(p, out duration);
            duration += timeslice;
            mTargets.Add(p, duration);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));

        return desc;
    }

    /// <summary>
    /// "duration" sets the unleash time given to the cooldown and "lockon" the lock duration;
    /// unknown keys are ignored.
    /// </summary>
    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        if (key != null)
        {
            switch (key)
            {
                case "cooldown":
                    mCharge.Read(fields[0]);
                    break;

                case "cph":
                    mChargePerHit.Read(fields[0]);
                    break;

                case "cpk":
                    mChargePerKill.Read(fields[0]);
                    break;

                case "duration":
                    mDuration.Read(fields[0]);
                    break;

                case "lockon":
                    mLockDuration.Read(fields[0]);
                    break;

                case "damage":
                    mDamage.Read(fields[0]);
                    break;
            }
        }
    }
}
