/*
 * Implements an instant ability that fires a fan of shells from the owner's cannon and slows the
 * players they hit. Init sets a zero unleash duration and subscribes OnHit to the global Hit
 * event. When Tick sees the deactivate transition on the local player, it dispatches mNumber
 * shells spread evenly across the fan angle around the aim direction; SetShell gives each shell
 * its range and trail. OnHit filters hits down to this ability's shells and applies a speed limit,
 * the Slowed ailment and a timed effect to the taker.
 */
using System;
using System.IO;
using UnityEngine;

public class AbilitySlowingLaser : AbilityBase
{
	int mNumber = 0;

	Formula mCharge = new Formula();

	Formula mFanAngle = new Formula();

	Formula mSpeed = new Formula();

	Formula mRange = new Formula();

	Formula mDamage = new Formula();

	Formula mSlowing = new Formula();

	Formula mSlowingDuration = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		var charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		// Zero unleash duration; the shells are fired from the deactivate branch of Tick.
		var duration = 0.0f;

		mCooldown.Setup(charge, duration);
		mCooldown.Reset();

		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	protected override void ClearEffects()
	{
	}

	public override void Tick(float timeslice)
	{
		var deltaTime = RealTime.deltaTime;
		var status = mCooldown.Tick(deltaTime);

		switch (status)
		{
			case CooldownStatus.OnActivate:
				if (mUI)
				{
					mUI.SetTriggered(true);
				}

				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				}
				break;

			case CooldownStatus.OnDeactivate:
				if (mUI)
				{
					mUI.SetTriggered(false);
				}
				ClearEffects();

				// spawn shells
				if (player.isLocalPlayer)
				{
					// The aim vector runs from the cannon to the aimed point; its length does not
					// matter because each rotated direction is normalized.
					Vector3 forward = AimingController.aimedCenter - player.tank.cannonPosition;
					// Converts the "angle" formula from degrees to radians; this value is the full
					// width of the fan.
					var halfAngle = mFanAngle.Evaluate(player, this) * (float)Math.PI / 180.0f;

					// Starting at minus half the width centres the fan on the aim direction.
					var angle = -halfAngle * 0.5f;

					var number = mNumber;
					// For angle 30 and number 4: width 0.5236 rad, start -0.2618, step 0.1745, so
					// the shells fly at -15, -5, 5 and 15 degrees.
					var deltaAngle = halfAngle / (number - 1);

					// Speed and range pass through the owner's ShellSpeed and Range augments.
					var speed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed, mSpeed.Evaluate(player, this));
					var range = player.modifier.ModifyAttribute(AugmentType.Range, mRange.Evaluate(player, this));

					for (var i = 0; i < mNumber; i++)
					{
						var cos = Mathf.Cos(angle);
						var sin = Mathf.Sin(angle);

						// Rotates forward by angle within the XZ plane, keeping its y component,
						// so the fan spreads horizontally.
						var dir = new Vector3(forward.x * cos - forward.z * sin, forward.y, forward.x * sin + forward.z * cos);
						dir.Normalize();

						// Shells are dispatched only from the local player's client; a null return
						// skips the range and trail setup.
						var shell = Synchronizer.DispatchShell(-1, player, -1, this, player.tank.cannonPosition, dir, speed, WeaponType.MainGun);
						if (shell != null)
						{
							shell.SetRange(range);
							SetShell(shell);
						}

						angle += deltaAngle;
					}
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
		if (mCooldown.ready)
		{
			var p = NetPacket.Create(UserMessage.AbilityTrigger, false);
			p.Push(kind);
			Servers.Forward.Send(p, false);
		}
	}

	public override void SetShell(Shell shell)
	{
		var template = ABM.Load<GameObject>("effects", "ability_slowing_laser");
		// The template is passed on whether or not it loaded.
		shell.SetTrailTemplate(template);
	}
	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		// Hits count only when this owner dealt them with an ability whose source data equals this
		// ability's kind.
		if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind)
		{
			var taker = Player.Get(damage.mTakerId);
			if (taker)
			{
				// One lifetime governs the speed limit, the Slowed ailment and the attached
				// effect.
				var lifetime = mSlowingDuration.Evaluate(player, this);
				taker.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), lifetime);

				taker.ApplyAilment(AilmentType.Slowed, lifetime, Player.AilmentApplyMethod.Compare);
				var effect = InstantiateEffect("ability_slowing");
				effect.transform.SetParent(taker.model.transform, false);
				UnityEngine.Object.Destroy(effect, lifetime);
			}
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		// The shell count is inserted as a plain integer, while the other values are formatted
		// from formulas for the upgrade.
		desc = desc.Replace("[number]", mNumber.ToString());
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade, true));
		desc = desc.Replace("[slowing_duration]", FormulaToString(mSlowingDuration, upgrade, "0.0"));

		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		// Base keys first; each case takes only fields[0], and "number", the shells per volley, is
		// parsed as an integer.
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown":
				mCharge.Read(fields[0]);
				break;

			case "number":
				mNumber = int.Parse(fields[0]);
				break;

			case "angle":
				mFanAngle.Read(fields[0]);
				break;

			case "speed":
				mSpeed.Read(fields[0]);
				break;

			case "range":
				mRange.Read(fields[0]);
				break;
                
			case "damage":
				mDamage.Read(fields[0]);
				break;

			case "slowing":
				mSlowing.Read(fields[0]);
				break;

			case "slowing_duration":
				mSlowingDuration.Read(fields[0]);
				break;
		}
	}
}
