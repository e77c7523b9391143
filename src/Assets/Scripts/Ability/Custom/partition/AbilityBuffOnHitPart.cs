/*
 * Applies a configured buff when the ability triggers on the server, and may open a leech window
 * in which the owner's shells get a leeching trail. TriggerOnServer applies the BuffModule. If the
 * leech chance is above 0.01, it sets mLeechEndTime from the leech duration; otherwise, for damage
 * buffs, it spawns a timed effect on the player model. Two fire paths lead to
 * AttachTrailIfNeccessary: the networked Fire event for the owner's regular shots, and the
 * FireLocal event on the local player's client. That method compares mLeechEndTime with the game
 * server time. SerializeLine passes every key to the BuffModule as well as parsing its own part
 * and leech keys.
 */
using UnityEngine;
using System.Xml.Serialization;
using DataStructure;
using System.IO;

public class AbilityBuffOnHitPart : AbilityBase
{
    const int numParts = 3;
    /// <summary>
    /// Filled from the three fields of the "part" line; a line with fewer than three fields throws
    /// when indexed.
    /// </summary>
    int[] mValidParts = new int[numParts];

    /// <summary>
    /// Built with an empty string; it receives every config line through SerializeLine.
    /// </summary>
    BuffModule mBuff = new BuffModule(string.Empty);

    Formula mLeech = new Formula();
    Formula mLeechChance = new Formula();
    Formula mLeechDuration = new Formula();
    /// <summary>
    /// Compared with Timer.gameServerTime on each shot; it starts at 0.
    /// </summary>
    double mLeechEndTime;

    GameObject mEffect;
    
    public AbilityBuffOnHitPart()
    {

    }

    protected override void Init()
    {
        Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire,
            OnFire);

        Events.Subscribe<Shell, short>(EventEnum.FireLocal,
            OnFireLocal);
    }

    protected override void Clear()
    {
        base.Clear();
    }

    protected override void ClearEffects()
    {
        if (mEffect)
        {
            UnityEngine.Object.Destroy(mEffect);
        }

        mEffect = null;
    }

    void OnFireLocal(Shell shell, short abilityKind)
    {
        // Runs only on the local player's client, and skips shells that test false.
        if (player.isLocalPlayer && (bool)shell)
        {
            AttachTrailIfNeccessary(shell);
        }
    }

    void OnFire(Synchronizer.Firing firing)
    {
        if (firing.mPlayer == player
            && !firing.mIsAbility
            && firing.mShell)
        {
            AttachTrailIfNeccessary(firing.mShell);
        }
    }

    void AttachTrailIfNeccessary(Shell shell)
    {
        // Checked per shot, so shells fired after the window closes get no leeching trail from
        // here.
        if (mLeechEndTime > Timer.gameServerTime)
        {
            shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "shell_leeching"));
        }
    }
    
    protected override void TriggerOnServer(BinaryReader br)
    {
        Debug.Log("Buff on hit part, " + mBuff.GetBuffType() + ", " + mBuff.GetDuration());

        mBuff.Apply(player, this);

        // The chance is compared with 0.01, not rolled: any higher value opens the window on each
        // trigger; with a 4 s duration the end time becomes now plus 4.
        if (mLeechChance.Evaluate(player, this) > 0.01f)
        {
            mLeechEndTime = Timer.gameServerTime + mLeechDuration.Evaluate(player, this);
        }
        else
        {
            if (mBuff.GetBuffType() == BuffModule.BuffType.Damage)
            {
                mEffect = InstantiateEffect("ability_vengeance");
                if (mEffect)
                {
                    mEffect.transform.SetParent(player.model.transform, false);
                    // Destroyed after the buff's duration; ClearEffects destroys it sooner if
                    // called first.
                    Object.Destroy(mEffect, mBuff.GetDuration());
                }
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        // Every key also goes to the BuffModule, so its keys and this class's keys share one
        // config key space.
        mBuff.SerializeLine(key, fields);

        switch (key)
        {
            case "part":
                {
                    for (int i = 0; i < numParts; ++i)
                    {
                        mValidParts[i] = int.Parse(fields[i]);
                    }
                    break;
                }

            case "leech":
                {
                    mLeech.Read(fields[0]);
                    break;
                }

            case "leech_chance":
                {
                    mLeechChance.Read(fields[0]);
                    break;
                }

            case "leech_duration":
                {
                    mLeechDuration.Read(fields[0]);
                    break;
                }

        }
    }
};
