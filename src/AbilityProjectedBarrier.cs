/*
 * Implements a targeted ability that puts a shield effect on a locked-on ally. For the local
 * player, Tick keeps an on-screen frame over the ally chosen by AimingController while the ability
 * is ready. It also enables the button only when such an ally exists. The button sends that ally's
 * player id. TriggerOnServer with mode 1 starts the cooldown and attaches the effect to the
 * receiver, while mode 0 only removes the effect. Activation sets the shield amount, and
 * deactivation clears the receiver, the shield and the effect.
 */
using System.IO;
using UnityEngine;

public class AbilityProjectedBarrier : AbilityBase
{
	GameObject mEffect = null;

	/// <summary>
	/// Shield points for the current activation; set from the shield formula on activation and
	/// reset to zero on deactivation.
	/// </summary>
	int mRemainingShield = 0;

	Player mReceiver = null;

	GameObject mFrameEffect = null;

	Formula mCharge = new Formula();

	Formula mDuration = new Formula();

	Formula mShield = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		var charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		var duration = mDuration.Evaluate(player, this);

		mCooldown.Setup(charge, duration);
		mCooldown.Reset();
	}

	protected override void Clear()
	{
		if (mFrameEffect != null)
		{
			// Destroy is deferred to the end of the frame, unlike the DestroyImmediate used in
			// ClearEffects.
			UnityEngine.Object.Destroy(mFrameEffect);
		}
		mFrameEffect = null;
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
			UnityEngine.Object.DestroyImmediate(mEffect);
		}
		mEffect = null;
	}

	public override void Tick(float timeslice)
	{
		var deltaTime = RealTime.deltaTime;
		var status = mCooldown.Tick(deltaTime);

		// update frame effect
		if (player.isLocalPlayer)
		{
			// The frame tracks an ally only while the ability is ready; otherwise ally stays null
			// and the frame is hidden.
			Player ally = null;
			if (mCooldown.ready == true)
			{
				ally = AimingController.lockonAlly;
			}

			if (ally != null)
			{
				if (mFrameEffect == null)
				{
					var template = ABM.Load<GameObject>("effects", "ability_projected_barrier_frame");
					if (template)
					{
						mFrameEffect = UnityEngine.Object.Instantiate<GameObject>(template);
						// The frame is created once and then reused, shown or hidden on later
						// ticks.
						UIEffect.SetParentRelation(mFrameEffect.transform, false);
					}
				}

				// team color is meaningless here, since user can't target enemy

				// show frame effect
				var position = GameUtility.WorldToScreenPosition(ally.tank.centerPosition, 0f, 0f);
				// The ally tank's world centre is converted to screen space, so the frame sits
				// over it every frame.
				mFrameEffect.transform.position = position;
				if (mFrameEffect.activeSelf == false)
				{
					mFrameEffect.SetActive(true);
				}
			}
			else if (mFrameEffect != null)
			{
				// hide frame effect
				mFrameEffect.SetActive(false);
			}
		}

		switch (status)
		{
			case CooldownStatus.Charging:
				if (player.isLocalPlayer)
				{
					// While charging, the button is enabled only if an ally is locked on.
					control.SetButtonEnabled(AimingController.lockonAlly != null);
				}
				break;

			case CooldownStatus.OnActivate:
				// The cast truncates toward zero, so a formula value of 249.7 gives 249 shield
				// points.
				mRemainingShield = (int)mShield.Evaluate(player, this);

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
				mReceiver = null;
				mRemainingShield = 0;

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
		var mode = br.ReadInt16();
		// Mode 1 is followed by the receiver's id; mode 0 carries nothing more.
		if (mode == 1)
		{
			// The cooldown starts before the receiver lookup, so an unknown id still spends the
			// charge.
			mCooldown.SetTriggered();

			var target_id = br.ReadInt16();
			mReceiver = Player.Get(target_id);
			if (mReceiver != null)
			{
				mEffect = InstantiateEffect("ability_forge_armor_1");
				if (mEffect)
				{
					// Parenting to the receiver's model makes the effect follow that player until
					// ClearEffects destroys it.
					mEffect.transform.SetParent(mReceiver.model.transform, false);
				}
			}
		}
		else if (mode == 0)
		{
			ClearEffects();
		}
	}

	void OnTrigger()
	{
		// Both checks are needed because the packet carries the locked-on ally's id.
		if (mCooldown.ready && AimingController.lockonAlly != null)
		{
			var p = NetPacket.Create(UserMessage.AbilityTrigger, false);
			p.Push(kind);
			p.Push(AimingController.lockonAlly.playerID);
			Servers.Forward.Send(p, false);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[shield]", FormulaToStringHitpoint(mShield, upgrade));
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));

		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		// Base keys first; each case takes only fields[0].
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown":
				mCharge.Read(fields[0]);
				break;

			case "duration":
				mDuration.Read(fields[0]);
				break;

			case "shield":
				mShield.Read(fields[0]);
				break;
		}
	}
}
