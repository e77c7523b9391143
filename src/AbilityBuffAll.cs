/*
 * Runs a team-wide ultimate. When the cooldown reports activation, the caster gets an optional
 * self buff, and the local player also gets the ability display and a full-screen effect. On each
 * Unleashing tick, every living teammate not yet covered gets a temporary team buff and an
 * attached visual. mCoveredPlayer records who already holds the buff, so repeated Unleashing ticks
 * do not stack it. Clear strips those recorded modifiers and empties the map. The button sends a
 * trigger packet only while the cooldown is ready, and TriggerOnServer marks the cooldown
 * triggered.
 */
using System;
using System.IO;
using System.Collections.Generic;
public class AbilityBuffAll : AbilityUltimate
{
    AbilityFullScreenEffectWithHUD mFullScreenEffect;
    Formula mDuration = new Formula();
    /// <summary>
    /// Stays -1 until the team_buff_type key is parsed. It is cast straight to AugmentType and also
    /// forms part of the effect asset names.
    /// </summary>
    int mTeamBuffType = -1;
    Formula mTeamBuff = new Formula();
    /// <summary>
    /// Stays -1 unless self_buff_type is configured. Tick grants the self buff only for a value
    /// from 0 to NumOfAugmentType-1, so -1 turns the self buff off.
    /// </summary>
    int mSelfBuffType = -1;
    Formula mSelfBuff = new Formula();

    /// <summary>
    /// Maps each buffed teammate to the handle AddTemporaryModifier returned, so that same handle
    /// can be passed back to RemoveTemporaryModifier.
    /// </summary>
    Dictionary<Player, AttributeModifier.TemporaryModifier> mCoveredPlayer = new Dictionary<Player, AttributeModifier.TemporaryModifier>();
    
    protected override void Init()
    {
        base.Init();
        // The configured charge first passes through the caster's UltimateCharge augment. The
        // duration formula sets how long the unleash phase lasts.
        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

    protected override void Clear()
    {
        base.Clear();
        // Removes every modifier still recorded before clearing the map, so teammates lose a buff
        // that would otherwise run until its own timer ends.
        foreach (var i in mCoveredPlayer)
        {
            i.Key.modifier.RemoveTemporaryModifier(i.Value);
        }
        mCoveredPlayer.Clear();
    }

    protected override void ClearEffects()
    {
        if (mFullScreenEffect)
        {
            mFullScreenEffect.Remove();
        }
        mFullScreenEffect = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);
        // The cooldown advances by RealTime.deltaTime, not by the timeslice argument.
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                if (mSelfBuffType >= 0 && mSelfBuffType < (int)AugmentType.NumOfAugmentType)
                {
                    player.modifier.AddTemporaryModifier((AugmentType)mSelfBuffType, mSelfBuff.Evaluate(player, this), mCooldown.unleashDuration);
                }
                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                    // The asset name embeds the team buff type number; for example, type 3 gives
                    // ability_buff_all_3_fs.
                    mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create(string.Format("ability_buff_all_{0}_fs", mTeamBuffType.ToString()), true, mCooldown);
                }
                break;
            case CooldownStatus.Unleashing:
                foreach (var i in Player.map.Values)
                {
                    if (i.generalInfo.mTeam != player.generalInfo.mTeam)
                    {
                        continue;
                    }
                    // Dropping a dead teammate from the map lets it be buffed again on a later
                    // tick if it is alive before the unleash ends.
                    if (!i.alive)
                    {
                        if (mCoveredPlayer.ContainsKey(i))
                        {
                            mCoveredPlayer.Remove(i);
                        }
                        continue;
                    }
                    if (!mCoveredPlayer.ContainsKey(i))
                    {
                        // Uses remainingUnleashDuration rather than the full duration, so a
                        // teammate covered late has its buff end with the ability. The buff value
                        // is evaluated against the caster, not the teammate.
                        var modifier = i.modifier.AddTemporaryModifier((AugmentType)mTeamBuffType, mTeamBuff.Evaluate(player, this), mCooldown.remainingUnleashDuration);
                        mCoveredPlayer.Add(i, modifier);
                        // The effect prefab is optional; if the load returns nothing, only the
                        // stat buff applies. The instance is parented to the teammate's model and
                        // destroyed after the same remaining time.
                        UnityEngine.GameObject pfb = ABM.Load<UnityEngine.GameObject>("effects", string.Format("ability_buff_all_{0}", mTeamBuffType.ToString()));
                        if (pfb)
                        {
                            UnityEngine.GameObject go = UnityEngine.Object.Instantiate(pfb);
                            go.transform.SetParent(i.model.transform, false);
                            UnityEngine.Object.Destroy(go, mCooldown.remainingUnleashDuration);
                        }
                    }
                }
                break;
            case CooldownStatus.OnDeactivate:
                // Only forgets the entries, since each modifier was given a duration ending with
                // the unleash phase. The full-screen effect is removed next.
                mCoveredPlayer.Clear();
                ClearEffects();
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
            // The packet carries just the ability kind, and TriggerOnServer here reads nothing
            // from its reader.
            NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
            np.Push((Int32)kind);
            Servers.Forward.Send(np);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // Each placeholder is replaced with its formula value for the given upgrade. A placeholder
        // absent from the text leaves it unchanged.
        desc = desc.Replace("[team_buff]", FormulaToStringPercentage(mTeamBuff, upgrade, false));
        desc = desc.Replace("[self_buff]", FormulaToStringPercentage(mSelfBuff, upgrade, false));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch(key)
        {
            // The base class sees every key first. Only the first field of a line is used, and
            // Int32.Parse throws on a type value that is not an integer.
            case "cooldown": mCharge.Read(fields[0]); break;
            case "cph": mChargePerHit.Read(fields[0]); break;
            case "cpk": mChargePerKill.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
            case "team_buff_type": mTeamBuffType = Int32.Parse(fields[0]); break;
            case "team_buff": mTeamBuff.Read(fields[0]); break;
            case "self_buff_type": mSelfBuffType = Int32.Parse(fields[0]); break;
            case "self_buff": mSelfBuff.Read(fields[0]); break;
            default: break;
        }
    }
}
