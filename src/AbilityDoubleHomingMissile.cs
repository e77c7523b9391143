/*
 * A shot ability that fires two homing missiles 0.1 s apart and slows the players they hit.
 * OnTrigger sends either a target id or an aim point, and TriggerOnServer reads back a list of
 * angle offsets. ApplySpecialShellMovement hands those offsets to the homing shells one by one.
 * Tick fires the missiles on the local player's side through Dispatch. OnHit listens to every Hit
 * event but reacts only to this ability's own hits; a second hit on the same player adds a
 * stronger debuff.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;

public class AbilityDoubleHomingMissile : AbilityShoot
{
	const int numMissiles = 2;
	const float interval = 0.1f;
	const float pull = 1500f;
	const float spreadCoeff = 0.007853981f;
	const float maxSpread = 0.34906584f;
	const float speed = 90f;

	Formula mCharge = new Formula();
	Formula mSlowing = new Formula();
	Formula mSlowingBonus = new Formula();
	Formula mDamageBuff = new Formula();
	Formula mDebuffDuration = new Formula();

	int mRemainingMissiles;
	float mTimer;
	List<float> mAngles = new List<float>();

	short mFirstMissileHitPlayerID;

	protected override void Init()
	{
		// Init forces mSpeed to 90, fixes the cooldown's active phase at 0.2 s, and subscribes the
		// hit listener.
		mSpeed.Overwrite(speed);
		float cdtime = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		mCooldown.Setup(cdtime, 0.2f);
		mCooldown.Reset();
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
	    ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
	}

	public override void Tick(float timeslice)
	{
		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);
		switch (status)
		{
		case CooldownStatus.OnActivate:
			// Resetting the recorded target here makes each cast start a fresh first-hit and
			// second-hit pairing in OnHit.
			mFirstMissileHitPlayerID = 0;
			if (mUI)
			{
				mUI.SetTriggered(true);
			}
			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, 0f);
				// Only the local player fires. The first missile goes out once mTimer drops below
				// zero, about 0.1 s after activation, and the second about 0.1 s after that.
				mTimer = interval;
				mRemainingMissiles = numMissiles;
			}
			break;
		case CooldownStatus.OnDeactivate:
			if (mUI)
			{
				mUI.SetTriggered(false);
			}
			break;
		}
		if (player.isLocalPlayer)
		{
			if (mRemainingMissiles > 0)
			{
				mTimer -= timeslice;
				if (mTimer < 0f)
				{
					mTimer = interval;
					mRemainingMissiles--;
					Dispatch();
				}
			}
		}
	}

    void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        // Only hits dealt by this ability's owner, with this ability as the damage source, count.
        if(dealer != player)
        {
            return;
        }
        if(damage.mSource != DamageSource.Ability || damage.mSourceData != kind)
        {
            return;
        }
        // A hit on the player recorded by the previous hit adds the bonus slow and a
        // DamageReduction modifier, and applies Eroded as well as Slowed. A hit on any other
        // player records that player instead and applies only the base slow.
        if(mFirstMissileHitPlayerID == damage.mTakerId)
        {
            Player target = Player.Get(damage.mTakerId);
            if(target)
            {
                float duration = mDebuffDuration.Evaluate(player, this);
                float slowingBonus = mSlowingBonus.Evaluate(player, this);
                float damageBuff = mDamageBuff.Evaluate(player, this);
                target.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, slowingBonus, duration);
                target.modifier.AddTemporaryModifier(AugmentType.DamageReduction, damageBuff, duration);
                target.ApplyAilment(AilmentType.Slowed, duration);
                target.ApplyAilment(AilmentType.Eroded, duration);
            }
        }
        else
        {
            this.mFirstMissileHitPlayerID = damage.mTakerId;
            Player target = Player.Get(damage.mTakerId);
            if (target)
            {
                float duration = mDebuffDuration.Evaluate(player, this);
                float slowing = mSlowing.Evaluate(player, this);
                target.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, slowing, duration);
                target.ApplyAilment(AilmentType.Slowed, duration);
            }
        }
    }

	protected override void OnTrigger()
	{
		if (!mCooldown.ready)
		{
			return;
		}
		// After kind, the packet holds the auto-pitch target's playerID, or else a short 0
		// followed by the aimed center's x, y and z.
		NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
		packet.Push(kind);
		if (AimingController.autoPitchTarget != null)
		{
			packet.Push(AimingController.autoPitchTarget.playerID);
		}
		else
		{
			packet.Push((short)0);
			Vector3 center = AimingController.aimedCenter;
			packet.Push(center.x);
			packet.Push(center.y);
			packet.Push(center.z);
		}
		Servers.Forward.Send(packet, false);
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		mCooldown.SetTriggered();
		mAngles.Clear();
		// This reads a short count and then that many float angle offsets; the missile count is
		// reset to two as well.
		short numTargets = br.ReadInt16();
		for (int i = 0; i < numTargets; i++)
		{
			mAngles.Add(br.ReadSingle());
		}
		mRemainingMissiles = numMissiles;
	}

	public override Shell ApplySpecialShellMovement()
	{
		GameObject go = new GameObject("_HomingShell", typeof(HomingShell));
		HomingShell component = go.GetComponent<HomingShell>();
		// Angles are taken from the end of the list, so they are used in the reverse of the order
		// they were read; with an empty list the offset is 0.
		int last = mAngles.Count - 1;
		float angleOffset = 0f;
		if (last >= 0)
		{
			angleOffset = mAngles[last];
			mAngles.RemoveAt(last);
		}
		component.Setup(angleOffset, spreadCoeff, maxSpread, pull);
		return component;
	}

	public override void SetShell(Shell shell)
	{
		// If the trail prefab fails to load, the shell is left without this trail template.
		GameObject prefab = ABM.Load<GameObject>("effects", "ability_double_homing_missile");
		if (prefab)
		{
			shell.SetTrailTemplate(prefab);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[damage_buff]", FormulaToStringPercentage(mDamageBuff, upgrade, false));
        desc = desc.Replace("[debuff_duration]", FormulaToString(mDebuffDuration, upgrade, "0.0"));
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
			case "speed":
				mSpeed.Read(fields[0]);
				break;
			case "damage":
				mDamage.Read(fields[0]);
				break;
			case "slowing":
				mSlowing.Read(fields[0]);
				break;
			case "slowing_bonus":
				mSlowingBonus.Read(fields[0]);
				break;
			case "damage_buff":
				mDamageBuff.Read(fields[0]);
				break;
			case "debuff_duration":
				mDebuffDuration.Read(fields[0]);
				break;
			}
		}
	}
}
