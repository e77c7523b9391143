/*
 * Fires three ability shots in a row, each with its own trail and on-hit effect. The unleash
 * duration is three intervals. On activation the stage counter and timer reset, and while
 * Unleashing the local player dispatches a shot whenever the timer goes below zero, refilling the
 * timer with one interval. SetShell advances mAtStage from 1 to 3 and picks the trail, and OnHit
 * reads mAtStage to burn, slow and freeze, or erode the target. Tick never increments mAtStage
 * itself and relies on SetShell to advance it.
 */
using System;
using System.IO;
using UnityEngine;

public class AbilityTriAssault : AbilityUltimate {
	private const int numShots = 3;
	private Formula mInterval = new Formula();
	private Formula mSpeed = new Formula();
	private Formula mDamage = new Formula();
	private Formula mDot = new Formula();
	private Formula mDotTimes = new Formula();
	private Formula mDotInterval = new Formula();
	private Formula mSlowing = new Formula();
	private Formula mSlowingDuration = new Formula();
	private Formula mErosion = new Formula();
	private Formula mErosionDuration = new Formula();

	/// <summary>
	/// Ranges from 0 to 3; 0 means no shell has been set since activation, and 1 to 3 name the last
	/// shell's stage.
	/// </summary>
	private int mAtStage;
	private float mTimer;

	protected override void Init() {
		base.Init();
		var charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		// Uses a literal 3 matching numShots; for example, an interval of 0.5 gives a 1.5 s
		// unleash window.
		mCooldown.Setup(charge, mInterval.Evaluate(player, this) * 3f);
		mCooldown.Reset();
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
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
			mAtStage = 0;
			// Starting at 0 makes the timer negative on the first Unleashing tick, so the first
			// shot fires at once.
			mTimer = 0;
			break;
		case CooldownStatus.Unleashing:
			if(player.isLocalPlayer) {
				// This timer runs on timeslice while the cooldown runs on RealTime.deltaTime. With
				// an interval of 0.5, shots go out at about 0, 0.5 and 1.0 s, inside the 1.5 s
				// window.
				mTimer -= timeslice;
				if(mTimer < 0 && mAtStage < numShots) {
					mTimer = mInterval.Evaluate(player, this);
					Dispatch(mSpeed.Evaluate(player, this));
				}
			}
			break;
		case CooldownStatus.OnDeactivate:
			break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br) {
		mCooldown.SetTriggered();
	}

	private void OnTrigger() {
		if(!mCooldown.ready) return;

		// Unlike the other ultimates, triggering goes through SendShootMessage and carries no
		// target or extra value.
		SendShootMessage();
	}

	public override void SetShell(Shell shell) {
		// After the third shell the counter wraps to 0, so the next shell starts at stage 1 again.
		if(mAtStage >= numShots) {
			mAtStage = 0;
		}
		mAtStage += 1;

		GameObject prefab = null;
		switch(mAtStage) {
		case 1:
			prefab = ABM.Load<GameObject>("effects", "ability_incinerate");
			break;
		case 2:
			prefab = ABM.Load<GameObject>("effects", "ability_multi_slow_shot");
			break;
		case 3:
			prefab = ABM.Load<GameObject>("effects", "shell_erosion");
			break;
		}

		if(prefab) {
			shell.SetTrailTemplate(prefab);
		}
	}

	private void OnHit(Player dealer, DataStructure.ShellDamage damage) {
		// Only damage from this ability counts: the source must be Ability and the source data
		// must equal this kind.
		if(dealer != player || damage.mSource != DamageSource.Ability || damage.mSourceData != kind) {
			return;
		}
		var taker = Player.Get(damage.mTakerId);
		if(taker == null) {
			return;
		}
		// The branch follows the stage of the most recently set shell, not necessarily the shell
		// that landed this hit.
		switch(mAtStage) {
		case 1:
			var dotPrefab = ABM.Load<GameObject>("effects", "ability_firebomb");
			if(taker != null && dotPrefab) {
				// The burn lasts the interval times the count; for example, 1 s × 3 gives 3 s of
				// Burned and a 3 s firebomb effect.
				var duration = mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this);
				taker.ApplyAilment(AilmentType.Burned, duration, Player.AilmentApplyMethod.Compare);
				var firebomb = (GameObject)Instantiate(dotPrefab);
				firebomb.transform.SetParent(taker.model.transform, false);
				Destroy(firebomb, mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this));
			}
			break;
		case 2:
			var slowingDuration = mSlowingDuration.Evaluate(player, this);
			taker.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this),
												slowingDuration);
			taker.ApplyAilment(AilmentType.Frozen, slowingDuration, Player.AilmentApplyMethod.Compare);
			var slowing = InstantiateEffect("ability_slowing");
			slowing.transform.SetParent(taker.model.transform, false);
			Destroy(slowing, slowingDuration);
			break;
		case 3:
			var erosionDuration = mErosionDuration.Evaluate(player, this);
			// Armor is reduced through a temporary modifier with the erosion value, and the Eroded
			// ailment lasts just as long.
			taker.modifier.AddTemporaryModifier(AugmentType.Armor, mErosion.Evaluate(player, this), erosionDuration);
			taker.ApplyAilment(AilmentType.Eroded, erosionDuration, Player.AilmentApplyMethod.Compare);
			break;
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade) {
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade));
		desc = desc.Replace("[slowing_duration]", FormulaToString(mSlowingDuration, upgrade));
		// The tick count is shown as a whole number.
		desc = desc.Replace("[dottimes]", FormulaToString(mDotTimes, upgrade, "N0"));
		desc = desc.Replace("[dot]", FormulaToStringDamage(mDot, upgrade));
		desc = desc.Replace("[erosion]", FormulaToStringPercentage(mErosion, upgrade));
		desc = desc.Replace("[erosion_duration]", FormulaToString(mErosionDuration, upgrade));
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
		case "interval":
			mInterval.Read(fields[0]);
			break;
		case "speed":
			mSpeed.Read(fields[0]);
			break;
		case "damage":
			mDamage.Read(fields[0]);
			break;
		case "dot":
			mDot.Read(fields[0]);
			break;
		case "dotinterval":
			mDotInterval.Read(fields[0]);
			break;
		case "dottimes":
			mDotTimes.Read(fields[0]);
			break;
		case "slowing":
			mSlowing.Read(fields[0]);
			break;
		case "slowing_duration":
			mSlowingDuration.Read(fields[0]);
			break;
		case "erosion":
			mErosion.Read(fields[0]);
			break;
		case "erosion_duration":
			mErosionDuration.Read(fields[0]);
			break;
		}
	}
}
