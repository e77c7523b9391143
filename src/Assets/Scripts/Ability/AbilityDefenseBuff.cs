/*
 * Defense buff ability. When TriggerOnServer receives the owner's trigger, it starts the cooldown,
 * and Tick reacts to the activation by raising the owner's armor for the unleash duration and
 * attaching a visual effect to the owner's model. The effect is removed when the cooldown reports
 * deactivation. The button only calls OnTrigger, which sends a packet. The same incoming message
 * can instead name another player, who is then slowed and marked with an effect.
 */
using UnityEngine;
using Delegates;
using DataStructure;

public class AbilityDefenseBuff : AbilityBase
{
    GameObject mEffect;

    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mDefenseBuff = new Formula();
    Formula mRadius = new Formula();
    Formula mSlowing = new Formula();
    Formula mSlowingDuration = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilityDefenseBuff()
    {
    }

    protected override void Init()
    {
        // The configured charge time is passed through the owner's AbilityCooldown modifiers
        // first, so cooldown upgrades change the cycle length. The duration formula sets how long
        // the unleash phase lasts.
        var cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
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
                // The armor modifier is passed the unleash duration as its length and is not
                // removed in OnDeactivate below.
                player.modifier.AddTemporaryModifier(AugmentType.Armor, mDefenseBuff.Evaluate(player, this), mCooldown.unleashDuration);

                if (mUI) mUI.SetTriggered(true);
                if (player.isLocalPlayer) AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
                
                // VFX
                mEffect = InstantiateEffect("ability_zero_movement_1");
                if (mEffect)
                {
                    // Passing false keeps the effect's own local position, rotation and scale
                    // relative to the model, so it moves with the model.
                    mEffect.transform.SetParent(player.model.transform, false);
                }
                break;

            case CooldownStatus.OnDeactivate:
                if (mUI) mUI.SetTriggered(false);
                ClearEffects();
                break;
        }
    }

    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        short type = br.ReadInt16();
        // A type of 0 means the owner's own trigger. Any other value is followed by a 16-bit
        // player ID for the player to slow.
        if (type == 0)
        {
            mCooldown.SetTriggered();
            return;
        }

        short targetId = br.ReadInt16();
        var receiver = Player.Get(targetId);
        if (receiver != null)
        {
            // The slow's length is evaluated once and shared by the speed modifier, the Slowed
            // ailment and the effect's delayed destroy, so all three get the same span.
            float duration = mSlowingDuration.Evaluate(player, this);

            receiver.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), duration);
            receiver.ApplyAilment(AilmentType.Slowed, duration, Player.AilmentApplyMethod.Compare);

            var effect = InstantiateEffect("ability_slowing");
            effect.transform.SetParent(receiver.model.transform, false);
            Object.Destroy(effect, duration);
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

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[buff]", FormulaToStringPercentage(mDefenseBuff, upgrade, false));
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

            case "buff": mDefenseBuff.Read(fields[0]); break;
            
            case "radius": mRadius.Read(fields[0]); break;
            case "slowing": mSlowing.Read(fields[0]); break;
            case "slowing_duration": mSlowingDuration.Read(fields[0]); break;
        }
    }
}
