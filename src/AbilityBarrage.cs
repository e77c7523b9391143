/*
 * Runs a charged ultimate whose unleash time comes from the delay formula, driven each tick by the
 * cooldown's state changes. Pressing the control while the cooldown is ready sends the ability
 * kind in a trigger packet. When TriggerOnServer reads step 0 it starts the triggered state. When
 * it reads step 1 it takes a list of player IDs and plays a falling hit effect on each. Activation
 * puts a charge effect and a range effect on the player model, plus a HUD for the local player,
 * and deactivation or Clear hides and destroys all three.
 */
using System.IO;
using UnityEngine;

public class AbilityBarrage : AbilityUltimate
{
    /// <summary>
    /// Height in world units above the hit player where the hit effect starts before it is tweened
    /// down onto them.
    /// </summary>
    const float hitEffectElevation = 100.0f;

    /// <summary>
    /// Created only for the local player, so on other clients it stays null; every use checks it
    /// first.
    /// </summary>
    AbilityBarrageHUD mHUD;

    GameObject mEffect;
    GameObject mEffect2;

    /// <summary>
    /// Passed to the cooldown in Init as the unleash duration, read from the "delay" key.
    /// </summary>
    Formula mDelay = new Formula();
    Formula mRadius = new Formula();
    Formula mDamage = new Formula();

    /// <summary>
    /// The charge formula's value goes through the player's UltimateCharge attribute modifier
    /// before reaching the cooldown, so augments can change how much charge this ultimate needs.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
        mCooldown.Setup(charge, mDelay.Evaluate(player, this));
        mCooldown.Reset();
    }

    /// <summary>
    /// Undoes everything the OnActivate branch created, the same way OnDeactivate does, so removing
    /// the ability mid-unleash leaves no HUD or effects behind.
    /// </summary>
    protected override void Clear()
    {
        base.Clear();

        if (mHUD)
        {
            mHUD.Hide();
        }

        mHUD = null;

        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }

        mEffect = null;

        if (mEffect2)
        {
            GameObject.DestroyImmediate(mEffect2);
        }

        mEffect2 = null;
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
    }

    /// <summary>
    /// The cooldown advances on RealTime.deltaTime, not the timeslice argument. Only the OnActivate
    /// and OnDeactivate transitions are handled; other statuses fall through the switch.
    /// </summary>
    public override void Tick(float timeslice)
    {
        base.Tick(timeslice);

        var s = mCooldown.Tick(RealTime.deltaTime);
        switch (s)
        {
            case CooldownStatus.OnActivate:
                if (player.isLocalPlayer)
                {
                    // The HUD prefab comes from Resources and is bound to this ability, while the
                    // effects below are loaded through ABM.Load.
                    var barrage = GameObject.Instantiate(Resources.Load("Templates/Game/Abilities/BarrageHUD")) as GameObject;
                    mHUD = barrage.GetComponent<AbilityBarrageHUD>();
                    mHUD.Setup(this);
                }

                // An effect is created only if its asset loads; a missing asset leaves the field
                // null, which Clear and OnDeactivate tolerate. Parenting with worldPositionStays
                // false keeps the prefab's local offsets relative to the model.
                var effect = ABM.Load<GameObject>("effects", "ability_barrage_charge");
                if (effect)
                {
                    mEffect = GameObject.Instantiate(effect) as GameObject;
                    mEffect.transform.SetParent(player.model.transform, false);
                }

                var effect2 = ABM.Load<GameObject>("effects", "ability_range");
                if(effect2)
                {
                    mEffect2 = GameObject.Instantiate(effect2) as GameObject;
                    mEffect2.transform.SetParent(player.model.transform, false);
                }

                if (player.isLocalPlayer)
                {
                    AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                }
                break;

            case CooldownStatus.OnDeactivate:
                if (mHUD != null)
                {
                    mHUD.Hide();
                }
                mHUD = null;

                if (mEffect)
                {
                    GameObject.DestroyImmediate(mEffect);
                }
                mEffect = null;

                if (mEffect2)
                {
                    GameObject.DestroyImmediate(mEffect2);
                }
                mEffect2 = null;
                break;
        }
    }
    
    /// <summary>
    /// Step 0 starts the cooldown's triggered state. Step 1 is a short count followed by that many
    /// short player IDs, each of which gets a hit effect. Any other step value does nothing.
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
            var count = br.ReadInt16();
            for (var i = 0; i < count; ++i)
            {
                var playerID = br.ReadInt16();
                // This local "player" shadows the ability's own player field; IDs that Player.Get
                // cannot resolve are skipped.
                var player = Player.Get(playerID);
                if (player != null)
                {
                    PlayIndividualEffect(player);
                }
            }
        }
    }

    /// <summary>
    /// Sends only while the cooldown is ready. The packet carries just the ability kind, and the
    /// cooldown itself changes only when TriggerOnServer handles step 0.
    /// </summary>
    void OnTrigger()
    {
        if (mCooldown.ready)
        {
            var packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
            packet.Push(kind);
            
            Servers.Forward.Send(packet, false);
        }
    }

    /// <summary>
    /// Builds a temporary root 100 units above the hit player's localPosition carrying
    /// grenade_hit_1, then tweens it down onto that point over 0.15 s. For a player at y = 5 the
    /// root starts at y = 105 and falls to 5. grenade_hit_2 is spawned at the point itself. The
    /// root, with its child, and the second effect are each destroyed after one second.
    /// </summary>
    void PlayIndividualEffect(Player hitPlayer)
    {
        var trailRoot = new GameObject("_TrailRoot");
        var killed = hitPlayer.transform.localPosition;
        var pos = killed;
        pos.y += hitEffectElevation;
        trailRoot.transform.localPosition = pos;
        var effect = ABM.Load<GameObject>("effects", "grenade_hit_1");
        GameObject e;

        if (effect)
        {
            e = GameObject.Instantiate(effect) as GameObject;
            e.transform.SetParent(trailRoot.transform, false);
        }

        TweenPosition.Begin(trailRoot, 0.15f, killed);
        var effect2 = ABM.Load<GameObject>("effects", "grenade_hit_2");

        if (effect2)
        {
            var e2 = GameObject.Instantiate(effect2) as GameObject;
            e2.transform.localPosition = killed;
            GameObject.Destroy(e2, 1.0f);
        }

        GameObject.Destroy(trailRoot, 1.0f);
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[radius]", FormulaToString(mRadius, upgrade, "0.0"));
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));

        return desc;
    }

    /// <summary>
    /// The base class handles the line first. Each known key then parses its first field into one
    /// formula, and unknown keys are ignored. "cooldown" sets the charge formula and "delay" the
    /// unleash duration.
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

                case "radius":
                    mRadius.Read(fields[0]);
                    break;

                case "delay":
                    mDelay.Read(fields[0]);
                    break;

                case "damage":
                    mDamage.Read(fields[0]);
                    break;
            }
        }
    }
}
