/*
 * Lets the ability both trigger and cancel. OnTrigger sends 0 after the kind, and OnCancel sends
 * 1, but only while Unleashing. The server handler starts the cooldown on 0 and ends unleashing on
 * any other value. Activation shows the display and overlay for the local player. While
 * Unleashing, each normal shot of this player spawns a shotgun burst at the tank tip. On
 * deactivation the local player's display is hidden and the overlay removed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AbilityTransformShotgun : AbilityUltimate {
	private Formula mDuration = new Formula();
	private Formula mDamageDown = new Formula();
	private Formula mSpread = new Formula();
	private Formula mNumber = new Formula();

	private AbilityFullScreenEffectWithHUD mFullScreenEffect;

	/// <summary>
	/// Set to true to match the cancel callback that SetupUI registers.
	/// </summary>
	protected override bool canBeCanceled {
		get {
			return true;
		}
	}

	protected override void Init() {
		base.Init();
		var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();

		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
	}

	protected override void Clear() {
		base.Clear();
	}

	protected override void ClearEffects() {
		if(mFullScreenEffect) {
			mFullScreenEffect.Remove();
		}
		mFullScreenEffect = null;
	}

	protected override void SetupUI(AbilityControl ui) {
		ui.SetCallback(OnTrigger);
		ui.SetCancelCallback(OnCancel);
	}

	public override void Tick(float timeslice) {
		base.Tick(timeslice);

		var s = mCooldown.Tick(RealTime.deltaTime);
		switch(s) {
		case CooldownStatus.OnActivate:
			if(player.isLocalPlayer) {
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create("ability_transform_shotgun_buff", true,
																		  mCooldown);
			}
			break;
		case CooldownStatus.OnDeactivate:
			if(player.isLocalPlayer) {
				AbilityDisplay.HideAbility(kind);
			}
			ClearEffects();
			break;
		}
	}

	private void OnFire(Synchronizer.Firing firing) {
		if(firing.mPlayer == player && !firing.mIsAbility && mCooldown.status == CooldownStatus.Unleashing) {
			// The burst is parented with worldPositionStays false, so it keeps its local offset at
			// the tip; if InstantiateEffect returns nothing, the shot just has no burst.
			var burst = InstantiateEffect("shotgun_burst");
			if(burst) {
				burst.transform.SetParent(player.tank.tip, false);
			}
		}
	}

	protected override void TriggerOnServer(BinaryReader br) {
		short from = br.ReadInt16();
		if(from == 0) {
			mCooldown.SetTriggered();
		} else {
			// Any non-zero value ends unleashing early, which is how a cancel arrives.
			mCooldown.EndUnleashing();
		}
	}

	// User events
	private void OnTrigger() {
		if(!mCooldown.ready) return;

		NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
		np.Push(kind);
		np.Push((short)0);
		Servers.Forward.Send(np);
	}

	private void OnCancel() {
		// Cancel requests are sent only during Unleashing; at other times the press does nothing.
		if(mCooldown.status == CooldownStatus.Unleashing) {
			NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
			np.Push(kind);
			np.Push((short)1);
			Servers.Forward.Send(np);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
		// N0 shows the count as a whole number, so 5.0 is displayed as 5.
		desc = desc.Replace("[number]", FormulaToString(mNumber, upgrade, "N0"));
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
		case "debuff":
			mDamageDown.Read(fields[0]);
			break;
		case "spread":
			mSpread.Read(fields[0]);
			break;
		case "number":
			mNumber.Read(fields[0]);
			break;
		}
	}
}
