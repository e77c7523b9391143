/*
 * Gives a timed lightning mode. On activation Tick adds a temporary Damage modifier and the
 * DamageUp ailment for the unleash duration and attaches a lightning chain effect to the tank tip.
 * For the local player it also shows the HUD and swaps the crosshair's grenade AoE radius for the
 * radius formula, saving the old value. While Unleashing, each normal shot of this player takes a
 * clone of the chain effect as its trail. On deactivation the effect and overlay are destroyed and
 * the local player's crosshair radius is restored.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AbilityTransformLightning : AbilityUltimate {
	private Formula mDuration = new Formula();
	private Formula mRadius = new Formula();
	private Formula mDamageBuff = new Formula();

	private GameObject mEffect;
	private GameObject mFireEffect;
	private AbilityFullScreenEffectWithHUD mFullScreenEffect;

	/// <summary>
	/// Written at OnActivate and read back at OnDeactivate, both only for the local player, so the
	/// restored value is the one seen before this activation.
	/// </summary>
	private float mOldAoERadius;

	protected override void Init() {
		base.Init();
		var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();

		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Shell, short>(EventEnum.FireLocal, OnFireLocal);
	}

	protected override void Clear() {
		base.Clear();
	}

	protected override void ClearEffects() {
		if(mEffect) {
			Destroy(mEffect);
		}
		mEffect = null;

		if(mFullScreenEffect) {
			mFullScreenEffect.Remove();
		}
		mFullScreenEffect = null;
	}

	protected override void SetupUI(AbilityControl ui) {
		ui.SetCallback(OnTrigger);
	}

	public override void Tick(float timeslice) {
		base.Tick(timeslice);

		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);
		switch(status) {
		case CooldownStatus.OnActivate:
			player.modifier.AddTemporaryModifier(AugmentType.Damage, mDamageBuff.Evaluate(player, this),
												 mCooldown.unleashDuration);
			player.ApplyAilment(AilmentType.DamageUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

			var prefab = ABM.Load<GameObject>("effects", "ability_lightning_chain");
			if(prefab) {
				mEffect = (GameObject)Instantiate(prefab);
				mEffect.transform.SetParent(player.tank.tip, false);
				// Sits 1.5 units ahead of the tip along its local z axis.
				mEffect.transform.localPosition = new Vector3(0f, 0f, 1.5f);
			}

			if(player.isLocalPlayer) {
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create("ability_transform_lightning", true,
																		  mCooldown);
				// Saved before the overwrite; reversing these two lines would store the ability's
				// radius and make the restore a no-op.
				mOldAoERadius = Crosshair.grenadeAoERadius;
				Crosshair.grenadeAoERadius = mRadius.Evaluate(player, this);
			}
			break;
		case CooldownStatus.OnDeactivate:
			ClearEffects();
			if(player.isLocalPlayer) {
				Crosshair.grenadeAoERadius = mOldAoERadius;
			}
			break;
		}
	}

	private void OnFire(Synchronizer.Firing firing) {
		if(firing.mPlayer == player && !firing.mIsAbility
		&& mCooldown.status == CooldownStatus.Unleashing && firing.mShell && mEffect != null) {
			// Clones the live instance rather than the prefab, and each shot overwrites
			// mFireEffect, so the field only refers to the latest clone.
			mFireEffect = (GameObject)Instantiate(mEffect);
			firing.mShell.SetTrailEffect(mFireEffect);
		}
	}

	private void OnFireLocal(Shell shell, short abilityKind) {
		if(player.isLocalPlayer && abilityKind == 0 && mCooldown.status == CooldownStatus.Unleashing
		&& mEffect != null) {
			mFireEffect = (GameObject)Instantiate(mEffect);
			shell.SetTrailEffect(mFireEffect);
		}
	}

	protected override void TriggerOnServer(BinaryReader br) {
		// Only a value of 0 starts the cooldown; any other value is ignored.
		short from = br.ReadInt16();
		if(from == 0) {
			mCooldown.SetTriggered();
		}
	}

	// User events
	private void OnTrigger() {
		if(!mCooldown.ready) return;

		NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
		np.Push(kind);
		Servers.Forward.Send(np);
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
		desc = desc.Replace("[buff]", FormulaToStringPercentage(mDamageBuff, upgrade, false));
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));
		return desc;
	}

	protected override void SerializeLine(string key, string[] fields) {
		base.SerializeLine(key, fields);
		switch(key) {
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
		case "radius":
			mRadius.Read(fields[0]);
			break;
		case "buff":
			mDamageBuff.Read(fields[0]);
			break;
		}
	}
}
