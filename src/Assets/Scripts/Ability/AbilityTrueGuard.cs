/*
 * Runs an ultimate through the cooldown cycle only. The charge and duration formulas set the
 * charge threshold and unleash length. Triggering sends the kind, and the server handler starts
 * the cooldown when the value it reads is 0. Activation shows the ability display for the local
 * player. This class applies nothing beyond the display, and its deactivation branch is empty.
 */
using System.IO;
using UnityEngine;

public class AbilityTrueGuard : AbilityUltimate {
	private Formula mDuration = new Formula();

	protected override void Init() {
		base.Init();
		// The configured charge passes through the player's UltimateCharge augment, and the
		// duration formula sets how long the cooldown stays unleashed.
		var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void Clear() {
		base.Clear();
	}

	protected override void SetupUI(AbilityControl ui) {
		ui.SetCallback(OnTrigger);
	}

	public override void Tick(float timeslice) {
		base.Tick(timeslice);
		var s = mCooldown.Tick(RealTime.deltaTime);
		switch(s) {
		case CooldownStatus.OnActivate:
			if(player.isLocalPlayer) {
				AbilityDisplay.DisplayAbility(this);
			}
			break;
		case CooldownStatus.OnDeactivate:
			break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br) {
		short from = br.ReadInt16();
		// Only 0 starts the cooldown; other values are read and ignored.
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
		// The description has no placeholders to fill, so it is returned unchanged.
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
		}
	}
}
