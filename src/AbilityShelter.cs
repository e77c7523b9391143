/*
 * Runs a team shelter ultimate. While unleashing, each tick checks every teammate's distance from
 * this player's tank. Teammates inside the radius get a ReductionUp ailment and a temporary
 * damage-reduction modifier, both lasting the remaining unleash time. A teammate who leaves the
 * radius loses both, and re-entering applies them again with the time then remaining. mSheltered
 * records what was applied so it can be removed, a scaled effect on the player model shows the
 * area, and Clear strips every applied bonus.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityShelter : AbilityUltimate
{
    /// <summary>
    /// Turns the radius formula into the effect's scale: a radius of 200 gives a uniform scale of
    /// 10.
    /// </summary>
    const float unitScale = 0.05f;

    GameObject mEffect = null;

    Formula mDuration = new Formula();
    Formula mRadius = new Formula();
    Formula mReduction = new Formula();

    /// <summary>
    /// Teammates holding the shelter bonus, keyed by player ID; an entry means its ailment and
    /// modifier were applied and this class has not yet removed them.
    /// </summary>
    Dictionary<short, ShelteredPlayer> mSheltered = new Dictionary<short, ShelteredPlayer>();

    /// <summary>
    /// Keeps the ailment end time and the modifier handle needed to undo exactly what was applied.
    /// </summary>
    class ShelteredPlayer
    {
        public Player mPlayer;
        public float mEndTime;
        public AttributeModifier.TemporaryModifier mModifier;
    }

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

        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }

        mEffect = null;

        // Removes each sheltered player's modifier and ailment before clearing the map, so tearing
        // the ability down mid-unleash takes the bonus away at once.
        foreach (var sp in mSheltered.Values)
        {
            sp.mPlayer.modifier.RemoveTemporaryModifier(sp.mModifier);
            sp.mPlayer.RemoveAilment(AilmentType.ReductionUp, sp.mEndTime);
        }

        mSheltered.Clear();
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        // Process unleashing timing logic here...
        var s = mCooldown.Tick(RealTime.deltaTime);
        switch (s)
        {
            case CooldownStatus.OnActivate:
                var effect = ABM.Load<GameObject>("effects", "ability_shelter");
                if (effect)
                {
                    mEffect = GameObject.Instantiate(effect) as GameObject;
                    mEffect.transform.SetParent(player.model.transform, false);
                    mEffect.transform.localScale = Vector3.one * mRadius.Evaluate(player, this) * unitScale;
                }

                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;

            // Only the map is cleared here. The ailments and modifiers are not removed; they were
            // given the remaining unleash duration when applied.
            case CooldownStatus.OnDeactivate:
                if (mEffect)
                {
                    GameObject.DestroyImmediate(mEffect);
                }

                mEffect = null;
                mSheltered.Clear();
                break;

            // Compares squared distances to skip a square root. With a radius of 30 the threshold
            // is 900, so a teammate 25 units away (625) is sheltered and one exactly 30 away is
            // not.
            case CooldownStatus.Unleashing:
                var playerPos = player.tank.transform.position;
                var sqrRadius = mRadius.Evaluate(player, this);
                sqrRadius *= sqrRadius;

                foreach (var p in Player.map.Values)
                {
                    if (p.generalInfo.mTeam != player.generalInfo.mTeam)
                    {
                        continue;
                    }

                    // Dead teammates are dropped from the map without removing anything, so if
                    // they are alive and in range later they get a fresh application.
                    if (p.alive == false)
                    {
                        mSheltered.Remove(p.playerID);
                        continue;
                    }

                    var pPos = p.tank.transform.position;
                    var sqrMag = (pPos - playerPos).sqrMagnitude;
                    if (sqrMag < sqrRadius)
                    {
                        ShelteredPlayer sp;
                        if (mSheltered.TryGetValue(p.playerID, out sp) == false)
                        {
                            sp = new ShelteredPlayer();
                            sp.mPlayer = p;
                            // The returned end time is stored so the matching RemoveAilment call
                            // can name this application.
                            sp.mEndTime = p.ApplyAilment(AilmentType.ReductionUp, mCooldown.remainingUnleashDuration, Player.AilmentApplyMethod.Compare);
                            sp.mModifier = p.modifier.AddTemporaryModifier(AugmentType.DamageReduction, mReduction.Evaluate(player, this), mCooldown.remainingUnleashDuration);
                            mSheltered.Add(p.playerID, sp);
                        }
                    }
                    else
                    {
                        ShelteredPlayer sp;
                        if (mSheltered.TryGetValue(p.playerID, out sp))
                        {
                            p.RemoveAilment(AilmentType.ReductionUp, sp.mEndTime);
                            p.modifier.RemoveTemporaryModifier(sp.mModifier);
                            mSheltered.Remove(p.playerID);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Reads nothing from the stream; it only starts the triggered state.
    /// </summary>
    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }


    void OnTrigger()
    {
        if (mCooldown.ready)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);

            Servers.Forward.Send(packet, false);
        }
    }
    
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[reduction]", FormulaToStringPercentage(mReduction, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));

        return desc;
    }

    /// <summary>
    /// "duration" sets both the cooldown's unleash time and the [duration] text, while "radius" and
    /// "reduction" feed the per-tick check.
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

                case "duration":
                    mDuration.Read(fields[0]);
                    break;

                case "cph":
                    mChargePerHit.Read(fields[0]);
                    break;

                case "cpk":
                    mChargePerKill.Read(fields[0]);
                    break;

                case "radius":
                    mRadius.Read(fields[0]);
                    break;

                case "reduction":
                    mReduction.Read(fields[0]);
                    break;
            }
        }
    }
}
