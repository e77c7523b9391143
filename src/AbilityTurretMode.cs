/*
 * Turns the owner into a stationary turret for a timed window run by mCooldown. Tick watches the
 * cooldown's status and reacts to two of them. On OnActivate it applies stat buffs, the Planted
 * and ReloadUp ailments and a pedestal model. On OnDeactivate it undoes all of them. Local input
 * from OnTrigger and OnCancel is sent out as a short code, and TriggerOnServer turns a received
 * code into cooldown changes. SerializeLine fills the formulas from config lines before Init
 * evaluates them.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityTurretMode : AbilityUltimate
{
	AbilityFullScreenEffectWithHUD mFullScreenEffect;
	GameObject mPedestal;

	Formula mDuration = new Formula();
	Formula mDamageDown = new Formula();
	Formula mReloadBuff = new Formula();
	Formula mShellSpeedBuff = new Formula();
	Formula mTraverseBuff = new Formula();

	AttributeModifier.TemporaryModifier mModifier1;
	AttributeModifier.TemporaryModifier mModifier2;
	AttributeModifier.TemporaryModifier mModifier3;

	/// <summary>
	/// End time returned when ReloadUp is applied; it is passed back on removal so the removal
	/// names that same application.
	/// </summary>
	float mAilmentEndtime;

	/// <summary>
	/// Renderers disabled while the pedestal is shown; ClearEffects turns them back on and empties
	/// the list.
	/// </summary>
	List<Renderer> mHiddenRenderers = new List<Renderer>();

	protected override bool canBeCanceled
	{
		get
		{
			return true;
		}
	}

	protected override void Init()
	{
		base.Init();

		// The configured charge passes through the player's UltimateCharge augment first, so
		// augments change how much must be built up before the ability is ready.
		float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void Clear()
	{
		base.Clear();
	}

	protected override void ClearEffects()
	{
		if (mPedestal != null)
			Object.Destroy(mPedestal);
		mPedestal = null;

		// The Equals(null) test also skips renderers whose objects were destroyed after hiding,
		// which Unity reports as equal to null.
		foreach (Renderer ren in mHiddenRenderers)
		{
			if (ren != null && !ren.Equals(null))
				ren.enabled = true;
		}
		mHiddenRenderers.Clear();

		if (mFullScreenEffect)
			mFullScreenEffect.Remove();
		mFullScreenEffect = null;
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
		ui.SetCancelCallback(OnCancel);
	}

	public override void Tick(float timeslice)
	{
		base.Tick(timeslice);

		// The cooldown advances on RealTime.deltaTime rather than the timeslice argument; only
		// OnActivate and OnDeactivate act here, and every other status falls through.
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
		case CooldownStatus.OnActivate:
			// All three buffs last unleashDuration, and their handles are kept so OnDeactivate can
			// remove them explicitly.
			mModifier1 = player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, mReloadBuff.Evaluate(player, this), mCooldown.unleashDuration);
			mModifier2 = player.modifier.AddTemporaryModifier(AugmentType.ShellSpeed, mShellSpeedBuff.Evaluate(player, this), mCooldown.unleashDuration);
			mModifier3 = player.modifier.AddTemporaryModifier(AugmentType.TurretTraversalSpeed, mTraverseBuff.Evaluate(player, this), mCooldown.unleashDuration);

			player.ApplyAilment(AilmentType.Planted, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

			mAilmentEndtime = player.ApplyAilment(AilmentType.ReloadUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

			// The pedestal loads asynchronously and only for exterior kinds 0 and 4; any other
			// kind gets the buffs and ailments with no pedestal and nothing hidden.
			if (player.currentExteriorKind == 0)
			{
				ABM.Prepare("effects", "ability_turret_mode_pedestal_a", OnTurretModelLoaded);
			}
			else if (player.currentExteriorKind == 4)
			{
				ABM.Prepare("effects", "ability_turret_mode_pedestal_b", OnTurretModelLoaded);
			}

			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				
				mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create("ability_turret_mode", true, mCooldown);
			}
			break;

		case CooldownStatus.OnDeactivate:
			// Visuals are restored first, then each modifier and ailment that OnActivate added is
			// removed.
			ClearEffects();

			player.modifier.RemoveTemporaryModifier(mModifier1);
			player.modifier.RemoveTemporaryModifier(mModifier2);
			player.modifier.RemoveTemporaryModifier(mModifier3);
			player.RemoveAilment(AilmentType.Planted);
			player.RemoveAilment(AilmentType.ReloadUp, mAilmentEndtime);

			if (player.isLocalPlayer)
			{
				AbilityDisplay.HideAbility(kind);
			}
			break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		// 0 is the code OnTrigger sends and marks the cooldown triggered; 1, sent by OnCancel, or
		// any other value ends unleashing.
		short trigger = br.ReadInt16();
		if (trigger == 0)
			mCooldown.SetTriggered();
		else
			mCooldown.EndUnleashing();
	}

	void OnTurretModelLoaded(Object data)
	{
		if (data == null)
			return;

		// The asset can arrive after the window has ended; this check stops a late load from
		// hiding the hull when no deactivation is left to restore it.
		if (mCooldown.status == CooldownStatus.Unleashing || mCooldown.status == CooldownStatus.OnActivate)
		{
			List<MeshRenderer> allRenderers = new List<MeshRenderer>();
			Transform modelRoot = player.model.transform;
			GameUtility.CollectComponents<MeshRenderer>(modelRoot, allRenderers);

			foreach (Renderer ren in allRenderers)
			{
				var tran = ren.transform;
				// Everything under the turret and any object carrying a LineConnecter stays
				// visible; the rest of the model is hidden behind the pedestal.
				if (!GameUtility.AncestorCheck(player.tank.turret, tran)
					&& !tran.GetComponent<LineConnecter>())
				{
					mHiddenRenderers.Add(ren);
				}
			}

			foreach (Renderer ren in mHiddenRenderers)
			{
				ren.enabled = false;
			}

			mPedestal = Object.Instantiate(data) as GameObject;
			// With worldPositionStays false, the pedestal sits at the model's local origin.
			mPedestal.transform.SetParent(player.model.transform, false);
		}
	}

	void OnTrigger()
	{
		// This method only sends the request; mCooldown itself changes in TriggerOnServer.
		if (mCooldown.ready)
		{
			NetPacket req = NetPacket.Create(UserMessage.AbilityTrigger, false);
			req.Push(kind);
			req.Push((short)0);
			Servers.Forward.Send(req, false);
		}
	}

	void OnCancel()
	{
		if (mCooldown.status == CooldownStatus.Unleashing)
		{
			NetPacket req = NetPacket.Create(UserMessage.AbilityTrigger, false);
			req.Push(kind);
			req.Push((short)1);
			Servers.Forward.Send(req, false);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		// Duration is shown with one decimal, so 8 becomes "8.0"; the two buffs are shown as
		// percentages.
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		desc = desc.Replace("[shell_speed_buff]", FormulaToStringPercentage(mShellSpeedBuff, upgrade, false));
		desc = desc.Replace("[traverse_buff]", FormulaToStringPercentage(mTraverseBuff, upgrade, false));
		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		// Each key reads only its first field into the matching formula; other keys are left to
		// the base class.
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

		case "duration":
			mDuration.Read(fields[0]);
			break;

		case "damage_down":
			mDamageDown.Read(fields[0]);
			break;

		case "reload":
			mReloadBuff.Read(fields[0]);
			break;

		case "shell_speed_buff":
			mShellSpeedBuff.Read(fields[0]);
			break;

		case "traverse_buff":
			mTraverseBuff.Read(fields[0]);
			break;
		}
	}
}
