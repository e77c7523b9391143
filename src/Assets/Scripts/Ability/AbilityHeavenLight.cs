/*
 * Ring-shot ability. TriggerOnServer starts the cooldown, whose unleash length is 0. When the
 * cooldown deactivates, the owning client fires mNumber shells spread evenly in a full circle on
 * the horizontal plane around the aim direction, each with the ability's trail. The incoming
 * message either starts the cooldown or names a player to mark with a short-lived effect.
 */
using System;
using System.IO;
using UnityEngine;
using Delegates;
using DataStructure;

// [180927] SACRED SHOT
public class AbilityHeavenLight : AbilityBase
{
    // Ability related
    int mNumber;

    GameObject mEffect;

    // Cooldown related
    Formula mCharge = new Formula();

    // Ability related
    Formula mSpeed = new Formula();
    Formula mRange = new Formula();
    Formula mHealing = new Formula();
    Formula mDamage = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityHeavenLight()
    {
    }

    protected override void Init()
    {
        var cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, 0);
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
        // VFX
        if (mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }
        mEffect = null;
    }
    
    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                {
                    // UI
                    if (mUI) mUI.SetTriggered(true);
                    if (player.isLocalPlayer) AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                    break;
                }
            case CooldownStatus.OnDeactivate:
                {
                    if(player.isLocalPlayer)
                    {
                        // The aim vector from the cannon is the reference direction. Each shell
                        // rotates it about the vertical axis, keeping its y component.
                        Vector3 dir = AimingController.aimedCenter - player.tank.cannonPosition;
                        // Angles start at -π and step by 2π/mNumber, so the shells cover the full
                        // circle evenly. With mNumber 4 the angles are -π, -π/2, 0 and π/2, which
                        // includes one shot straight along the aim. With mNumber 3 they are -π,
                        // -π/3 and π/3, and none points exactly along it. With mNumber 0 the loop
                        // below runs zero times and nothing is fired.
                        float angle = -Mathf.PI;
                        float add = Mathf.PI*2.0f/ (float)mNumber;

                        // Speed and range go through the owner's ShellSpeed and Range modifiers
                        // once, so every shell in the ring uses the same values.
                        float finalSpeed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed, mSpeed.Evaluate(player, this));
                        float finalRange = player.modifier.ModifyAttribute(AugmentType.Range, mRange.Evaluate(player, this));
                        for (int i = 0; i < mNumber; ++i)
                        {
                            float cos = Mathf.Cos(angle);
                            float sin = Mathf.Sin(angle);
                            Vector3 newDir = new Vector3(dir.x * cos - dir.z * sin, dir.y, dir.x * sin + dir.z * cos);
                            newDir.Normalize();

                            // A null shell is skipped, but the angle still advances, so the
                            // remaining shells keep their places in the ring.
                            var shell = Synchronizer.DispatchShell(-1, player, -1, this, player.tank.cannonPosition, newDir, finalSpeed);

                            if (shell != null)
                            {
                                shell.SetRange(finalRange);
                                SetShell(shell);
                            }

                            angle += add;
                        }
                    }

                    // UI
                    if (mUI) mUI.SetTriggered(false);

                    // VFX
                    ClearEffects();
                    break;
                }
        }
    }

    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        short having = br.ReadInt16();
        // A value of 0 means the owner's trigger. Any other value is followed by a 16-bit player
        // ID, and that player gets an effect on their model that is destroyed after 1 second.
        if (having == 0)
        {
            mCooldown.SetTriggered();
        }
        else
        {
            short recieverID = br.ReadInt16();
            var receiver = Player.Get(recieverID);

            if (receiver)
            {
                var template = InstantiateEffect("ability_obtainable_2");
                if (template)
                {
                    template.transform.SetParent(receiver.model.transform, false);
                    GameObject.Destroy(template, 1f);
                }
            }
        }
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
    public override void SetShell(Shell shell)
    {
        var template = ABM.Load<GameObject>("effects", "ability_heaven_light_3");
        shell.SetTrailTemplate(template);
    }
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[healing]", FormulaToStringHitpoint(mHealing, upgrade));
		return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "cooldown": mCharge.Read(fields[0]); break;
            case "number":
                {
                    // int.Parse throws on a value that is not a plain integer.
                    mNumber = int.Parse(fields[0]);
                    break;
                }
            case "speed": {mSpeed.Read(fields[0]);break;}
            case "range": {mRange.Read(fields[0]);break;}
            case "healing":{mHealing.Read(fields[0]);break;}
            case "damage":{mDamage.Read(fields[0]);break;}
        }
    }
}
