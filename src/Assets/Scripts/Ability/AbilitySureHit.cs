/*
 * Builds a targeted shot. OnTrigger sends the locked-on target's player ID, or -1, to the server,
 * and TriggerOnServer stores the target and starts the cooldown. While the cooldown activates and
 * unleashes, Tick draws and updates a line from the tank tip to that target, or straight ahead.
 * When unleashing ends, the line and overlay are removed and the local player calls Dispatch with
 * the speed formula, while SetShell gives shells a trail prefab. Init evaluates formulas that
 * SerializeLine fills, so the config lines must be read first for their values to count.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AbilitySureHit : AbilityUltimate {
	private Formula mDelay = new Formula();
	private Formula mSpeed = new Formula();
	private Formula mDamage = new Formula();

	private LineConnecter mLine;
	private AbilityFullScreenEffectWithHUD mFullScreenEffect;

	/// <summary>
	/// Set by TriggerOnServer from the received ID; while it is null the aim line points straight
	/// ahead instead of at a target.
	/// </summary>
	private Player mLockedOn = null;

	protected override void Init() {
		base.Init();
		// The configured charge passes through the player's UltimateCharge augment before it
		// becomes the cooldown threshold, and the delay formula becomes the unleash duration.
		var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDelay.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void Clear() {
		base.Clear();
	}

	protected override void ClearEffects() {
		if(mLine != null) {
			mLine.Remove();
		}
		mLine = null;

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

		// The cooldown advances on RealTime.deltaTime, not on timeslice.
		var s = mCooldown.Tick(RealTime.deltaTime);
		switch(s) {
		case CooldownStatus.OnActivate:
			if(player.isLocalPlayer) {
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create(null, true, mCooldown);
			}
			// Created for every player, not only the local one, so each client sees the line; the
			// HUD overlay above is local only.
			mLine = LineConnecter.Create(player.model.transform, player.tank.tip, 4.2f,
										 ABM.Load<Material>("effects", "ability_sure_hit_line_mat"));
			if(mLockedOn) {
				mLine.SetEndPoint(mLockedOn.tank.centerPosition);
			} else {
				// Without a target the endpoint is 50 units from the tip along the cannon
				// direction.
				mLine.SetEndPoint(player.tank.tip.position + player.tank.cannonDirection * 50f);
			}
			break;
		case CooldownStatus.Unleashing:
			if(mLine) {
				if(mLockedOn) {
					mLine.SetEndPoint(mLockedOn.tank.centerPosition);
				} else {
					mLine.SetEndPoint(player.tank.tip.position + player.tank.cannonDirection * 50f);
				}
			}
			break;
		case CooldownStatus.OnDeactivate:
			ClearEffects();
			if(player.isLocalPlayer) {
				// Only the owning client dispatches, so each activation produces one shot rather
				// than one per client.
				Dispatch(mSpeed.Evaluate(player, this));
			}
			break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br) {
		// Reads the 16-bit ID that OnTrigger pushed after the kind, which is -1 when nothing was
		// locked on.
		short playerID = br.ReadInt16();
		mLockedOn = Player.Get(playerID);
		mCooldown.SetTriggered();
	}

	public override void SetShell(Shell shell) {
		GameObject prefab = ABM.Load<GameObject>("effects", "ability_sure_hit");
		if(prefab) {
			shell.SetTrailTemplate(prefab);
		}
	}

	// User events
	private void OnTrigger() {
		if(!mCooldown.ready) return;

		NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
		np.Push(kind);
		// A target counts only once the lock-on has completed; a partial lock sends -1.
		if(AimingController.lockon != null && AimingController.lockonComplete) {
			np.Push(AimingController.lockon.playerID);
		} else {
			np.Push((short)-1);
		}
		Servers.Forward.Send(np);
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
		desc = desc.Replace("[delay]", FormulaToString(mDelay, upgrade));
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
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
		case "delay":
			mDelay.Read(fields[0]);
			break;
		case "speed":
			mSpeed.Read(fields[0]);
			break;
		case "damage":
			mDamage.Read(fields[0]);
			break;
		}
	}
}
