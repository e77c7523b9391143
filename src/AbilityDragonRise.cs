/*
 * An aimed area ability: holding the button charges a press meter, and releasing it picks a ground
 * point up to the range formula away in the aim direction. The ability then sends that point to
 * the server. TriggerOnServer handles two sub-messages: one stores the point and starts the
 * cooldown, the other slows a given player. Tick spawns the effect at the stored point when the
 * cooldown activates and clears it when it deactivates.
 */
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AbilityDragonRise : AbilityBase
{
	Formula mCharge = new Formula();
	Formula mDuration = new Formula();
	Formula mRange = new Formula();
	Formula mRadius = new Formula();
	Formula mDPS = new Formula();
	Formula mDamageOneoff = new Formula();
	Formula mSlowingOneoff = new Formula();
	Formula mSlowingDuration = new Formula();
	CooldownSystem mCooldown = new CooldownSystem();
    PressMeter mPressMeter;

    GameObject mEffect;
	Vector3 mPosition = Vector3.zero;

	protected override void Init()
	{
		float cdtime = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		mCooldown.Setup(cdtime, mDuration.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void SetupUI(AbilityControl ui)
	{
	    ui.SetCooldownSystem(mCooldown);
		ui.SetPressCallback(OnPress);
        ui.SetPassive(false);
	}

	/// <summary>
	/// Unlike DestroyImmediate, Destroy removes the effect only at the end of the frame.
	/// </summary>
	protected override void ClearEffects()
	{
		if (mEffect != null)
		{
			Destroy(mEffect);
		}
		mEffect = null;
	}

	public override void Tick(float timeslice)
	{
		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);
		switch (status)
		{
		case CooldownStatus.OnActivate:
			if (mUI)
			{
				mUI.SetTriggered(true);
			}
			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, 0f);
			}
			mEffect = InstantiateEffect("ability_dragon_rise");
			if (mEffect)
			{
				// mPosition is set by the sub-code 0 message in TriggerOnServer before that
				// message marks the cooldown triggered.
				mEffect.transform.position = mPosition;
			}
			break;
		case CooldownStatus.OnDeactivate:
			if (mUI)
			{
				mUI.SetTriggered(false);
			}
			ClearEffects();
			break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		// Sub-code 0 carries the cast position as three floats and starts the ability. Sub-code 1
		// carries a player id and slows that player, with both slow formulas evaluated against the
		// slowed player rather than the owner. Any other sub-code is ignored.
		short sub = br.ReadInt16();
		if (sub == 0)
		{
			mPosition = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
			mCooldown.SetTriggered();
		}
		else if (sub == 1)
		{
			short pid = br.ReadInt16();
			Player p = Player.Get(pid);
			if (p)
			{
				float d = mSlowingDuration.Evaluate(p, this);
				p.ApplyAilment(AilmentType.Slowed, d);
				p.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowingOneoff.Evaluate(p, this), d);
			}
		}
	}

	void OnPress(bool state)
	{
		// A meter starts only on a press while the cooldown is ready. A press during cooldown
		// leaves mPressMeter null, so its release sends nothing.
		if (mCooldown.ready)
        {
            if (state)
		    {
			    mPressMeter = PressMeter.Create();
                mPressMeter.Start();
		    }
		}

        if (!state)
        {
            if(mPressMeter != null)
            {
                float ratio = mPressMeter.End();
                Vector3 position = player.cachedTransform.position;
                // The aim direction is flattened onto the ground plane, and the target lies
                // maxRange * ratio ahead; range 40 with ratio 0.5 puts it 20 units in front. With
                // the aim point straight above or below, Normalize yields a zero vector and the
                // target is the tank's own position.
                Vector3 forward = AimingController.aimedCenter - position;
                forward.y = 0f;
                forward.Normalize();
                float maxRange = mRange.Evaluate(player, this);
                Vector3 position2 = position + forward * (maxRange * ratio);
                ClearEffects();
                NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
                packet.Push(kind);
                packet.Push(position2.x);
                packet.Push(position2.y);
                packet.Push(position2.z);
                Servers.Forward.Send(packet, false);
            }
            // The meter is cleared on every release, so a later release cannot reuse it.
            mPressMeter = null;
        }
    }


	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
        desc = desc.Replace("[dps]", FormulaToStringDamage(mDPS, upgrade));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        desc = desc.Replace("[damage_oneoff]", FormulaToStringDamage(mDamageOneoff, upgrade));
		return desc;
	}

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
			case "range":
				mRange.Read(fields[0]);
				break;
			case "radius":
				mRadius.Read(fields[0]);
				break;
			case "dps":
				mDPS.Read(fields[0]);
				break;
			case "damage_oneoff":
				mDamageOneoff.Read(fields[0]);
				break;
			case "slowing_oneoff":
				mSlowingOneoff.Read(fields[0]);
				break;
			case "slowing_duration":
				mSlowingDuration.Read(fields[0]);
				break;
			}
		}
    }
}
