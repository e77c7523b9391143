/*
 * Timed speed boost on a cooldown that also makes the owner invulnerable while it lasts. Init
 * creates a SpeedLimit modifier at 0 and sizes the cooldown. A ready press sends a trigger
 * request, and TriggerOnServer marks the cooldown triggered. On activation, Tick sets the speed
 * value, invulnerability, the SpeedUp ailment, the effect and the button. On deactivation, it
 * reverts all of these except the ailment, and Clear removes the effect.
 */
using System.IO;
using UnityEngine;

public class AbilitySpeedBoost : AbilityBase
{
    AttributeModifier.TemporaryModifier mMod;
    GameObject mEffect;

    Formula mCharge = new Formula();
    Formula mDuration = new Formula();
    Formula mSpeedBuff = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    public AbilitySpeedBoost()
    {
        
    }

	protected override void Init()
	{
        // Kept and toggled between the evaluated buff and 0 instead of being re-added on each use.
        mMod = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0, -1);

        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // Charge and duration are evaluated once here.
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
        mCooldown.Reset();
    }

	protected override void Clear()
    {
        base.Clear();
        if(mEffect)
        {
            GameObject.DestroyImmediate(mEffect);
        }
        mEffect = null;
    }
    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }
	public override void Tick(float timeslice)
	{
        switch(mCooldown.Tick(RealTime.deltaTime))
        {
        case CooldownStatus.OnActivate:
            mMod.mValue = mSpeedBuff.Evaluate(player, this);
            // Paired with SetInvulnerable(false) in the OnDeactivate branch.
            player.modifier.SetInvulnerable(true);
            player.ApplyAilment(AilmentType.SpeedUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
            // Reuses the shield visual for the boost.
            mEffect = Effects.Instantiate("ability_shield1");
            mEffect.transform.SetParent(player.model.transform, false);
            if (mUI)
            {
                mUI.SetTriggered(true);
            }
            break;
        case CooldownStatus.OnDeactivate:
            mMod.mValue = 0;
            player.modifier.SetInvulnerable(false);
            if (mUI)
            {
                mUI.SetTriggered(false);
            }
            if(mEffect)
            {
                GameObject.DestroyImmediate(mEffect);
            }
            mEffect = null;
            break;
        }
	}

    protected override void TriggerOnServer(BinaryReader br)
    {
        mCooldown.SetTriggered();
    }

	void OnTrigger()
    {
        // A press while the cooldown is not ready sends nothing.
        if(mCooldown.ready)
        {
            NetPacket request = NetPacket.Create(UserMessage.AbilityTrigger, false);
            request.Push(kind);
            Servers.Forward.Send(request, false);
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade = null)
    {
        desc = desc.Replace("[speed]", FormulaToStringPercentage(mSpeedBuff, upgrade, false));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Only fields[0] is read for each matched key.
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "cooldown":
            mCharge.Read(fields[0]);
            break;
        case "speed":
            mSpeedBuff.Read(fields[0]);
            break;
        case "duration":
            mDuration.Read(fields[0]);
            break;
        }
    }
}
