/*
 * Runs a cooldown with a configured active duration and mirrors its state on the ability button. A
 * press sends a trigger request only when the cooldown is ready, and TriggerOnServer marks the
 * cooldown triggered. Tick turns the button's triggered state on at activation and off at
 * deactivation. This class itself changes no player stats.
 */
using System.IO;
using UnityEngine;

public class AbilityTriAttack : AbilityBase
{
    Formula mCharge = new Formula();
    Formula mDuration = new Formula();

    CooldownSystem mCooldown = new CooldownSystem();

    protected override void Init()
    {
        // Charge goes through the owner's cooldown augments and duration sets the active phase;
        // both are evaluated once, so the config lines must be read before Init.
        float cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        mCooldown.Setup(cooldown, mDuration.Evaluate(player, this));
        mCooldown.Reset();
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
            if (mUI)
            {
                mUI.SetTriggered(true);
            }
            break;
        case CooldownStatus.OnDeactivate:
            if (mUI)
            {
                mUI.SetTriggered(false);
            }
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

    protected override void SerializeLine(string key, string[] fields)
    {
        // Only fields[0] is read, so a matched key with no fields throws.
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "cooldown":
            mCharge.Read(fields[0]);
            break;
        case "duration":
            mDuration.Read(fields[0]);
            break;
        }
    }
}
