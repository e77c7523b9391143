/*
 * Gives a timed ice mode. Triggering sends only the ability kind, and the server handler starts
 * the cooldown. On activation Tick adds a temporary ReloadTime modifier for the unleash duration,
 * and the local player also gets the display and a full-screen overlay. While the cooldown is
 * Unleashing, the event handlers subscribed in Init swap the trails of the owner's normal shells.
 * When those shells hit, the handlers slow and freeze the target and attach a slowing effect.
 * Deactivation removes only the overlay; the modifiers were given durations when added.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AbilityTransformIce : AbilityUltimate {
	private Formula mDuration = new Formula();
	private Formula mReloadBuff = new Formula();
	private Formula mSlowing = new Formula();
	private Formula mSlowingDuration = new Formula();

	private AbilityFullScreenEffectWithHUD mFullScreenEffect;

	protected override void Init() {
		base.Init();
		var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();

		// These events fire for every player, so each handler checks that the event belongs to
		// this ability's player and that the status is Unleashing.
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Shell, short>(EventEnum.FireLocal, OnFireLocal);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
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
	}

	public override void Tick(float timeslice) {
		base.Tick(timeslice);

		var s = mCooldown.Tick(RealTime.deltaTime);
		switch(s) {
		case CooldownStatus.OnActivate:
			player.modifier.AddTemporaryModifier(AugmentType.ReloadTime,
												 mReloadBuff.Evaluate(player, this), mCooldown.unleashDuration);
			if(player.isLocalPlayer) {
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create("ability_transform_ice", true, mCooldown);
			}
			break;
		case CooldownStatus.OnDeactivate:
			ClearEffects();
			break;
		}
	}

	/// <summary>
	/// Handles synchronised firing; ability shots and firings without a shell are skipped, so only
	/// this player's normal shells get the ice trail.
	/// </summary>
	private void OnFire(Synchronizer.Firing firing) {
		if(firing.mPlayer == player && !firing.mIsAbility
		&& mCooldown.status == CooldownStatus.Unleashing && firing.mShell) {
			firing.mShell.SetTrailTemplate(ABM.Load<GameObject>("effects", "ability_multi_slow_shot"));
		}
	}

	/// <summary>
	/// Local counterpart of OnFire; only shells reported with ability kind 0 are restyled.
	/// </summary>
	private void OnFireLocal(Shell shell, short abilityKind) {
		if(player.isLocalPlayer && abilityKind == 0
		&& mCooldown.status == CooldownStatus.Unleashing) {
			shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "ability_multi_slow_shot"));
		}
	}

	private void OnHit(Player dealer, DataStructure.ShellDamage damage) {
		// Only Shell damage counts, so hits from abilities apply no slowing.
		if(dealer == player && damage.mSource == DamageSource.Shell && mCooldown.status == CooldownStatus.Unleashing) {
			var taker = Player.Get(damage.mTakerId);
			if(taker != null) {
				// Evaluated once so the speed limit, the Frozen ailment and the effect's lifetime
				// all share one duration; for example, 2 gives 2 s of each.
				var duration = mSlowingDuration.Evaluate(player, this);
				taker.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this),
													duration);
				taker.ApplyAilment(AilmentType.Frozen, duration, Player.AilmentApplyMethod.Compare);
				var prefab = ABM.Load<GameObject>("effects", "ability_slowing");
				if(prefab != null) {
					var slowing = (GameObject)Instantiate(prefab);
					// With worldPositionStays false the effect keeps its prefab-local offset
					// relative to the taker's model and follows it.
					slowing.transform.SetParent(taker.model.transform, false);
					Destroy(slowing, duration);
				}
			}
		}
	}

	protected override void TriggerOnServer(BinaryReader br) {
		mCooldown.SetTriggered();
	}

	private void OnTrigger() {
		if(!mCooldown.ready) return;

		NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
		np.Push(kind);
		Servers.Forward.Send(np);
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
		// Reload and slowing values are shown as percentages, the durations as plain numbers.
		desc = desc.Replace("[reload]", FormulaToStringPercentage(mReloadBuff, upgrade));
		desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade));
		desc = desc.Replace("[slowing_duration]", FormulaToString(mSlowingDuration, upgrade));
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
		case "reload":
			mReloadBuff.Read(fields[0]);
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
