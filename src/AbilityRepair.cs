/*
 * Active ability that plants the player for the cooldown's unleash duration. On activation it
 * applies Planted, CantAttack and HealOverTime ailments and attaches an effect. For exterior kinds
 * 0 and 4 it also loads a pedestal model in the background and hides the tank's mesh renderers
 * outside the turret while it lasts. The UI button sends a trigger packet when the cooldown is
 * ready, TriggerOnServer starts the cooldown, and Tick reacts to the OnActivate and OnDeactivate
 * transitions. ClearEffects destroys the spawned objects and turns the hidden renderers back on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AbilityRepair : AbilityBase
{
	private GameObject mPedestal;
	private GameObject mEffect;
	private Formula mCharge = new Formula();
	private Formula mDuration = new Formula();
	private Formula mHPS = new Formula();
	private CooldownSystem mCooldown = new CooldownSystem();

	/// <summary>
	/// Holds the renderers hidden by OnTurretModelLoaded, so ClearEffects can turn exactly those
	/// back on.
	/// </summary>
	private List<Renderer> mHiddenRenderers = new List<Renderer>();

	protected override void Init ()
	{
		// The cooldown passes through the AbilityCooldown modifier, and the "duration" formula
		// becomes the unleash time.
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	protected override void ClearEffects ()
	{
		if(mPedestal != null)
		{
			GameObject.Destroy(mPedestal);
		}
		mPedestal = null;

		if(mEffect != null)
		{
			GameObject.Destroy(mEffect);
		}
		mEffect = null;

		foreach(Renderer i in mHiddenRenderers)
		{
			// Skips renderers that are null or have been destroyed since they were hidden.
			if(i != null && !i.Equals(null))
			{
				i.enabled = true;
			}
		}

		mHiddenRenderers.Clear();
	}

	public override void Tick (float timeslice)
	{
		// Uses RealTime.deltaTime, not timeslice.
		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);
		switch(status)
		{
			case CooldownStatus.OnActivate:
			{
				if(mUI)
				{
					mUI.SetTriggered(true);
				}

				if(player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this, 0f);
				}

				// Any other exterior kind gets no pedestal and keeps its renderers visible.
				if(player.currentExteriorKind == 0)
				{
					ABM.Prepare("effects", "ability_turret_mode_pedestal_a", OnTurretModelLoaded);
				}
				else if(player.currentExteriorKind == 4)
				{
					ABM.Prepare("effects", "ability_turret_mode_pedestal_b", OnTurretModelLoaded);
				}

				player.ApplyAilment(AilmentType.Planted, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
				player.ApplyAilment(AilmentType.CantAttack, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);
				player.ApplyAilment(AilmentType.HealOverTime, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

				mEffect = InstantiateEffect("ability_obtainable_2");
				if(mEffect)
				{
					mEffect.transform.SetParent(player.model.transform, false);
					// The effect removes itself after the unleash time, but deactivation can
					// destroy it sooner through ClearEffects.
					GameObject.Destroy(mEffect, mCooldown.unleashDuration);
				}
				break;
			}
			case CooldownStatus.OnDeactivate:
			{
				ClearEffects();
				if(mUI)
				{
					mUI.SetTriggered(false);
				}
				break;
			}
		}
	}

	private void OnTurretModelLoaded(Object data)
	{
		if(data != null)
		{
			// The load can finish after the ability has ended; this check stops renderers from
			// being hidden then.
			if(mCooldown.status == CooldownStatus.Unleashing || mCooldown.status == CooldownStatus.OnActivate)
			{
				List<MeshRenderer> renderers = new List<MeshRenderer>();
				Transform root = player.model.transform;
				GameUtility.CollectComponents<MeshRenderer>(root, renderers);
				foreach(Renderer renderer in renderers)
				{
					Transform tform = renderer.transform;
					// Turret parts and LineConnecter objects stay visible.
					if(!GameUtility.AncestorCheck(player.tank.turret, tform) && !tform.GetComponent<LineConnecter>())
					{
						mHiddenRenderers.Add(renderer);
					}
				}

				foreach(Renderer renderer in mHiddenRenderers)
				{
					renderer.enabled = false;
				}

				mPedestal = GameObject.Instantiate(data) as GameObject;
				mPedestal.transform.SetParent(player.model.transform, false);
			}
		}
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		mCooldown.SetTriggered();
	}

	private void OnTrigger()
	{
		// Readiness is only checked here, and the cooldown starts only when TriggerOnServer runs.
		if(mCooldown.ready)
		{
			NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
			packet.Push(kind);
			Servers.Forward.Send(packet, false);
		}
	}

	//Text
	protected override string DescStringReplaceVariable (string desc, AbilityUpgrade upgrade)
	{
		// Shows the heal-per-second and duration formulas in the description.
		desc = desc.Replace("[hps]", FormulaToStringHitpoint(mHPS, upgrade));
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));

		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch(key)
		{
			case "cooldown":	mCharge.Read(fields[0]); break;
			case "duration":	mDuration.Read(fields[0]); break;
			case "hps":			mHPS.Read(fields[0]); break;
		}
	}
}
