/*
 * Defines several active player abilities that share one lifecycle. SerializeLine fills each
 * ability's Formula fields from keyed config lines. Init evaluates the cooldown formula, adjusts
 * it through the player's AbilityCooldown modifier and sets up a CooldownSystem, which SetupUI
 * then hands to an AbilityControl. Pressing the control sends an AbilityTrigger packet.
 * TriggerOnServer reads that packet's payload and starts the cooldown, after which Tick reacts to
 * the activate and deactivate transitions. Most shot-based abilities also subscribe to Hit events
 * and apply ailments or temporary modifiers when their own shells land.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

#region AbilityMineLauncher
/// <summary>
/// Deploys mines while rooting the player for the install time. Deployed mines are tracked so they
/// can be removed on Clear or capped in number.
/// </summary>
public class AbilityMineLauncher : AbilityBase
{
	/// <summary>
	/// Upper bound on live mines from this ability; TriggerOnServer evicts the oldest ones to stay
	/// within it.
	/// </summary>
	const int maxDeployed = 3;

	Formula mCharge = new Formula();
	Formula mInstallTime = new Formula();
	Formula mDelay = new Formula();
	Formula mSensorRadius = new Formula();
	Formula mDamage = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	/// <summary>
	/// Oldest mine first; index 0 is the one evicted when the cap is reached, and OnMineExplode
	/// removes entries as mines go off.
	/// </summary>
	List<Mine> mMineList = new List<Mine>();

	/// <summary>
	/// Charge is the formula value after the AbilityCooldown augment, and the unleash duration is
	/// the install time, so the rooting ailments in Tick last exactly as long as the install phase.
	/// </summary>
	protected override void Init()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mInstallTime.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	/// <summary>
	/// Removes every tracked mine from the world before emptying the list, so no mine outlives the
	/// ability's reset.
	/// </summary>
	protected override void Clear()
	{
		base.Clear();
		foreach (Mine m in mMineList) m.Remove();
		mMineList.Clear();
	}

	public override void Tick(float timeslice)
	{
		// The cooldown advances on RealTime.deltaTime rather than the timeslice argument, and the
		// switch only acts on the two transition statuses, ignoring steady states.
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:
				if (mUI) mUI.SetTriggered(true);
				// The display and the countdown meter are only for the owning client, but the
				// ailments below are applied on every instance.
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this);
					var w = CountdownMeter.Create();
					w.Setup(mCooldown.unleashDuration);
				}
				// Planted and CantRotate both last unleashDuration, i.e. the install time, which
				// keeps the player still while the mine goes down.
				player.ApplyAilment(AilmentType.Planted, mCooldown.unleashDuration);
				player.ApplyAilment(AilmentType.CantRotate, mCooldown.unleashDuration);
				break;
			case CooldownStatus.OnDeactivate:
				if (mUI) mUI.SetTriggered(false);
				break;
		}
	}

	/// <summary>
	/// Only drops the list entry; the mine handles its own explosion.
	/// </summary>
	public void OnMineExplode(Mine mine)
	{
		mMineList.Remove(mine);
	}

	/// <summary>
	/// Payload starts with a short flag. Zero just starts the cooldown. Any other value is followed
	/// by a short mine kind and three floats for the position, and a mine is created there.
	/// </summary>
	protected override void TriggerOnServer(BinaryReader br)
	{
		short explodeOrNot = br.ReadInt16();

		if (explodeOrNot == 0)
		{
			mCooldown.SetTriggered();
		}
		else
		{
			// This local kind hides the ability's own kind member, so Mine.Create receives the
			// kind read from the packet.
			short kind = br.ReadInt16();
			var pos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

			// Sensor radius and detonation delay are evaluated at creation time, so later changes
			// to the formulas do not affect mines already placed.
			Mine m = Mine.Create(kind, player, this, 0, pos,
				mSensorRadius.Evaluate(player, this),
				mDelay.Evaluate(player, this));

			m.SetState(MineState.Deployed);
			// With three mines tracked and a fourth created, one pass removes mines[0], then the
			// new mine is added, leaving three again.
			while (mMineList.Count >= maxDeployed) // fail safe
			{
				mMineList[0].Remove();
				mMineList.RemoveAt(0);
			}
			mMineList.Add(m);
		}
	}

	/// <summary>
	/// Sends only the ability kind; nothing is sent while the cooldown is not ready.
	/// </summary>
	void OnTrigger()
	{
		if (mCooldown.ready)
		{
			NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
			packet.Push(kind);

			Servers.Forward.Send(packet, false);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		return desc;
	}

	/// <summary>
	/// The base class handles its own keys first; unknown keys fall through the switch unchanged.
	/// </summary>
	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown": mCharge.Read(fields[0]); break;
			case "install_time": mInstallTime.Read(fields[0]); break;
			case "delay": mDelay.Read(fields[0]); break;
			case "sensor_radius": mSensorRadius.Read(fields[0]); break;
			case "damage": mDamage.Read(fields[0]); break;
		}
	}
}
#endregion

#region AbilityBurnDown
/// <summary>
/// Fires one shell that, on hitting, sets the target burning and lowers its armor for a time.
/// </summary>
public class AbilityBurnDown : AbilityShoot
{
	/// <summary>
	/// The new modifier hides the base class's mCharge, so Init and this class's SerializeLine work
	/// on this field, not the inherited one.
	/// </summary>
	new Formula mCharge = new Formula();
	Formula mDotDamage = new Formula();
	Formula mDotTimes = new Formula();
	Formula mDotInterval = new Formula();
	Formula mErosion = new Formula();
	Formula mErosionDuration = new Formula();

	protected override void Init()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));

		// Zero unleash duration: the cooldown goes straight from activation to deactivation, with
		// the shot fired on activation.
		mCooldown.Setup(charge, 0f);
		mCooldown.Reset();

		// OnHit filters the shared Hit event down to hits from this ability.
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	public override void Tick(float timeslice)
	{
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:

				player.PlayerAbilityFireEffect(kind);
				if (mUI) mUI.SetTriggered(true);
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this);
					// Only the owning client dispatches the shell; other instances only play the
					// fire effect and update the UI.
					Dispatch(false, 0);
				}
				break;
			case CooldownStatus.OnDeactivate:
				if (mUI) mUI.SetTriggered(false);
				break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		mCooldown.SetTriggered();
	}

	/// <summary>
	/// Gives the shell a burn-down trail; if the asset fails to load, the shell keeps its default
	/// trail.
	/// </summary>
	public override void SetShell(Shell shell)
	{
		GameObject go = ABM.Load<GameObject>("effects", "ability_burn_down");
		if (go)
			shell.SetTrailTemplate(go);
	}

	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		// Accepts only hits dealt by this ability's owner whose damage source is an ability and
		// whose source data matches this ability's kind, so other abilities' hits are ignored.
		if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind )
		{
			Player taker = Player.Get(damage.mTakerId);
			if (taker != null)
			{
				// Burn duration is interval times count, e.g. 0.5 s × 6 ticks = 3 s, which also
				// sets how long the attached effect lives.
				float dotDuration = mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this);
				float erosionDuration = mErosionDuration.Evaluate(player, this);

				// apply effect
				GameObject go = InstantiateEffect("ability_burn_down");
				if (go)
				{
					// Parented to the taker's model without keeping world position, so the effect
					// follows the target and sits at its local origin.
					go.transform.SetParent(taker.model.transform, false);
					Destroy(go, dotDuration);
				}

				// The erosion value is added as a temporary Armor modifier with its own duration,
				// independent of the burn duration.
				taker.modifier.AddTemporaryModifier(AugmentType.Armor, mErosion.Evaluate(player, this), erosionDuration);
				taker.ApplyAilment(AilmentType.Incinerated, dotDuration);
				taker.ApplyAilment(AilmentType.Eroded, erosionDuration);
			}
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		desc = desc.Replace("[dottimes]", FormulaToString(mDotTimes, upgrade, "N0"));
		desc = desc.Replace("[dot]", FormulaToStringDamage(mDotDamage, upgrade));
		desc = desc.Replace("[erosion]", FormulaToStringPercentage(mErosion, upgrade, true));
		desc = desc.Replace("[duration]", FormulaToString(mErosionDuration, upgrade, "0.0"));
		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown": mCharge.Read(fields[0]); break;
			case "speed": mSpeed.Read(fields[0]); break;
			case "damage": mDamage.Read(fields[0]); break;
			case "dot": mDotDamage.Read(fields[0]); break;
			case "dottimes": mDotTimes.Read(fields[0]); break;
			case "dotinterval": mDotInterval.Read(fields[0]); break;
			case "erosion": mErosion.Read(fields[0]); break;
			case "duration": mErosionDuration.Read(fields[0]); break;
		}
	}
}
#endregion

#region AbilityHarass
/// <summary>
/// Fires one shell that makes the hit target Malfunctioning for a duration.
/// </summary>
public class AbilityHarass : AbilityShoot
{
	/// <summary>
	/// Hides the inherited mCharge as in the other shot abilities; Init and SerializeLine use this
	/// field.
	/// </summary>
	new Formula mCharge = new Formula();
	Formula mDuration = new Formula();

	protected override void Init()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));

		mCooldown.Setup(charge, 0f);
		mCooldown.Reset();

		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	public override void Tick(float timeslice)
	{
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:

				if (mUI) mUI.SetTriggered(true);
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this);
					Dispatch(false, 0);
				}
				player.PlayerAbilityFireEffect(kind);
				break;
			case CooldownStatus.OnDeactivate:
				if (mUI) mUI.SetTriggered(false);
				break;
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		mCooldown.SetTriggered();
	}

	public override void SetShell(Shell shell)
	{
		GameObject go = ABM.Load<GameObject>("effects", "shell_erosion");
		if (go) shell.SetTrailTemplate(go);
	}

	/// <summary>
	/// Same ownership and source filter as the other shot abilities. The ailment uses the Extend
	/// apply method rather than the default one.
	/// </summary>
	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind)
		{
			Player taker = Player.Get(damage.mTakerId);
			if (taker)
			{
				// apply effect
				taker.ApplyAilment(AilmentType.Malfunctioning, mDuration.Evaluate(player, this), Player.AilmentApplyMethod.Extend);
			}
		}
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown": mCharge.Read(fields[0]); break;
			case "speed": mSpeed.Read(fields[0]); break;
			case "damage": mDamage.Read(fields[0]); break;
			case "duration": mDuration.Read(fields[0]); break;
		}
	}
}
#endregion

#region AbilityInvulnerability
/// <summary>
/// Grants a timed active state with a visual effect attached to the player.
/// </summary>
public class AbilityInvulnerability : AbilityBase
{
	/// <summary>
	/// Effect object alive during the unleash phase; ClearEffects destroys it and resets the
	/// reference.
	/// </summary>
	GameObject mEffect = null;

	Formula mCharge = new Formula();
	Formula mDuration = new Formula();

	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));

		// The unleash duration is the configured duration, so OnDeactivate fires once it has
		// elapsed.
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();

		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, OnHitTaken);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	/// <summary>
	/// DestroyImmediate removes the effect in the same frame, and the null reset lets a later
	/// activation create a fresh one.
	/// </summary>
	protected override void ClearEffects()
	{
		if (mEffect) DestroyImmediate(mEffect);
		mEffect = null;
	}

	public override void Tick(float timeslice)
	{
		switch(mCooldown.Tick(RealTime.deltaTime))
		{
		case CooldownStatus.OnActivate:

			if(mUI) mUI.SetTriggered(true);

			if (player.isLocalPlayer)
			{
				// Passes the unleash duration to the display.
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
			}

			// Parented to the player's model so it moves with the player until OnDeactivate clears
			// it.
			mEffect = InstantiateEffect("ability_invulnerability");
			if (mEffect)
			{
				mEffect.transform.SetParent(player.model.transform, false);
			}
			break;
		case CooldownStatus.OnDeactivate:
			if(mUI) mUI.SetTriggered(false);
			ClearEffects();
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
			NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
			packet.Push(kind);

			Servers.Forward.Send(packet, false);
		}
	}

	/// <summary>
	/// Reacts only while this player's cooldown is in the Unleashing state.
	/// </summary>
	void OnHitTaken(Player taker, DataStructure.ShellDamage damage)
	{
		if(taker == player && mCooldown.status == CooldownStatus.Unleashing)
		{
			if (damage.mHitPart == HitPart.Armor)
				return;
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown": mCharge.Read(fields[0]); break;
			case "duration": mDuration.Read(fields[0]); break;
		}
	}
}
#endregion

#region AbilityMultiHomingMissile
/// <summary>
/// Fires a burst of homing shells, one every interval seconds, each given a spread angle sent with
/// the trigger.
/// </summary>
public class AbilityMultiHomingMissile : AbilityShoot
{
	const float interval = 0.1f;
	const float pull = 1500f;
	const float spreadCoeff = 0.007853981f;
	/// <summary>
	/// Twenty degrees converted to radians; passed to each HomingShell as its spread limit.
	/// </summary>
	const float maxSpread = 20.0f * Mathf.Deg2Rad;
	/// <summary>
	/// Shells still to fire in the current burst; Tick counts it down on the owning client.
	/// </summary>
	int mRemainingMissiles = 0;
	Formula mCharge = new Formula();
	Formula mNumber = new Formula();
	float mTimer = 0;
	/// <summary>
	/// Spread angles read from the trigger packet, consumed from the end by
	/// ApplySpecialShellMovement.
	/// </summary>
	List<float> mAngles = new List<float>();

	protected override void Init()
	{
		// setup speed
		mSpeed.Overwrite(90f);

		// setup cooldown
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
		// Unleash time covers the whole burst: with 5 missiles it is 0.1 × 5 = 0.5 s.
		mCooldown.Setup(charge, interval * mNumber.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	public override void Tick(float timeslice)
	{
		// cooldown
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:

				if (mUI) mUI.SetTriggered(true);

				// The burst state is set only on the owning client, since only that client
				// dispatches shells.
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this);

					mTimer = interval;
					// The cast truncates, so a formula result of 4.6 gives 4 missiles here.
					mRemainingMissiles = (int)mNumber.Evaluate(player, this);
				}

				player.PlayerAbilityFireEffect(kind);
				break;
			case CooldownStatus.OnDeactivate:
				if (mUI) mUI.SetTriggered(false);
				break;
		}

		// fire shells procedurally
		if (player.isLocalPlayer && mRemainingMissiles > 0)
		{
			// With mTimer starting at 0.1 and frames of 0.05 s, the first shell leaves when the
			// timer drops below zero, and each later shell leaves 0.1 s after the previous one.
			mTimer -= timeslice;

			if (mTimer < 0)
			{
				mTimer = interval;
				--mRemainingMissiles;
				Dispatch(false, 0);
			}
		}
	}

	/// <summary>
	/// After the kind, the payload carries the locked target's player ID if there is one. Otherwise
	/// it carries a short zero and the three coordinates of the aimed centre.
	/// </summary>
	protected override void OnTrigger()
	{
		if (mCooldown.ready)
		{
			NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
			packet.Push(kind);

			// if individually locked on foe
			if(AimingController.autoPitchTarget != null)
			{
				packet.Push(AimingController.autoPitchTarget.playerID);
			}
			else
			{
				packet.Push((short)0);
				Vector3 pos = AimingController.aimedCenter;
				packet.Push(pos.x);
				packet.Push(pos.y);
				packet.Push(pos.z);
			}

			Servers.Forward.Send(packet, false);
		}
	}

	/// <summary>
	/// Reads a short count followed by that many float angles, replacing any angles left from an
	/// earlier burst.
	/// </summary>
	protected override void TriggerOnServer(BinaryReader br)
	{
		mCooldown.SetTriggered();

		mAngles.Clear();

		short n = br.ReadInt16();
		for (int i = 0; i < n; ++i)
		{
			mAngles.Add(br.ReadSingle());
		}

		// Rounds instead of truncating, so 4.6 gives 5 here.
		mRemainingMissiles = Mathf.RoundToInt(mNumber.Evaluate(player, this));
	}

	/// <summary>
	/// Builds a new HomingShell object for each dispatched shot and configures it with the next
	/// stored angle and the class's homing constants.
	/// </summary>
	public override Shell ApplySpecialShellMovement()
	{
		GameObject go = new GameObject("_HomingShell", typeof(HomingShell));
		HomingShell shell = go.GetComponent<HomingShell>();

		// Takes the last angle and removes it; when the list is empty the shell gets an angle of
		// 0.
		int last = mAngles.Count - 1;
		float angle = 0f;
		if (last >= 0)
		{
			angle = mAngles[last];
			mAngles.RemoveAt(last);
		}

		shell.Setup(angle, spreadCoeff, maxSpread, pull);

		return shell;
	}

	public override void SetShell(Shell shell)
	{
		GameObject go = ABM.Load<GameObject>("effects", "shell_homing");
		if (go) shell.SetTrailTemplate(go);
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		return desc;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown": mCharge.Read(fields[0]); break;
			case "speed": mSpeed.Read(fields[0]); break;
			case "damage": mDamage.Read(fields[0]); break;
			case "number": mNumber.Read(fields[0]); break;
		}
	}
}
#endregion

#region AbilityMultiSlowShot minor
/// <summary>
/// Minor variant with its own cooldown and formulas. Its trigger packet lists the foes currently on
/// screen.
/// </summary>
public class AbilityMultiSlowShotMinor : AbilityBase
{
	Formula mCharge = new Formula();
	Formula mSpeed = new Formula();
	Formula mDamage = new Formula();
	Formula mSlowing = new Formula();
	Formula mDuration = new Formula();
	CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));

		// Zero unleash duration, so activation and deactivation follow each other directly.
		mCooldown.Setup(charge, 0f);
		mCooldown.Reset();

		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	public override void Tick(float timeslice)
	{
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:

				if (mUI) mUI.SetTriggered(true);
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this);
				}
				player.PlayerAbilityFireEffect(kind);
				break;
			case CooldownStatus.OnDeactivate:
				if (mUI) mUI.SetTriggered(false);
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
			NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
			packet.Push(kind);

			// Payload after the kind is a short foe count followed by one player ID per foe, in
			// list order.
			List<Player> foes = ListOfFoesOnScreen();
			packet.Push((short)foes.Count);
			foreach (Player p in foes)
			{
				packet.Push(p.playerID);
			}

			Servers.Forward.Send(packet, false);
		}
	}

	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		if (dealer == player && damage.mSourceData == kind && damage.mSource == DamageSource.Ability)
		{
			Player taker = Player.Get(damage.mTakerId);
			if(taker != null)
			{
			}
		}
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
		case "cooldown": mCharge.Read(fields[0]); break;
		case "speed": mSpeed.Read(fields[0]); break;
		case "damage": mDamage.Read(fields[0]); break;
		case "slowing": mSlowing.Read(fields[0]); break;
		case "duration": mDuration.Read(fields[0]); break;
		}
	}
}
#endregion

#region AbilityRandomEffectShot
public partial class AbilityRandomEffectShot : AbilityShoot
{
	/// <summary>
	/// Which effect this shot carries, received in TriggerOnServer; SetShell and OnHit both branch
	/// on it.
	/// </summary>
	short mEffectIndex;
	new Formula mCharge = new Formula();
	Formula mDot = new Formula();
	Formula mDotTimes = new Formula();
	Formula mDotInterval = new Formula();
	Formula mSlowing = new Formula();
	Formula mSlowingDuration = new Formula();
	Formula mErosion = new Formula();
	Formula mErosionDuration = new Formula();

	protected override void Init()
	{
		float charge = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));

		// Zero unleash duration; the shot is dispatched from TriggerOnServer, not from Tick.
		mCooldown.Setup(charge, 0f);
		mCooldown.Reset();

		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
	}

	protected override void SetupUI(AbilityControl ui)
	{
		ui.SetCooldownSystem(mCooldown);
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
	}

	public override void Tick(float timeslice)
	{
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:

				if (mUI) mUI.SetTriggered(true);
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this);
				}
				player.PlayerAbilityFireEffect(kind);
				break;
			case CooldownStatus.OnDeactivate:
				if (mUI) mUI.SetTriggered(false);
				break;
		}
	}

	/// <summary>
	/// The effect index is stored before Dispatch so that later SetShell and OnHit calls see the
	/// effect chosen for this shot.
	/// </summary>
	protected override void TriggerOnServer(BinaryReader br)
	{
		mEffectIndex = br.ReadInt16();
		mCooldown.SetTriggered();
		if(player.isLocalPlayer) Dispatch(false, 0);
	}

	/// <summary>
	/// Chooses the trail by effect index. An index that matches no EffectType leaves go null, and
	/// the shell's trail is left unchanged.
	/// </summary>
	public override void SetShell(Shell shell)
	{
		GameObject go = null;
		switch(mEffectIndex)
		{
		case (short) AbilityRandomEffectShot.EffectType.Dot:
			go = ABM.Load<GameObject>("effects", "ability_incinerate");
			break;
		case (short) AbilityRandomEffectShot.EffectType.Slowing:
			go = ABM.Load<GameObject>("effects", "ability_multi_slow_shot");
			break;
		case (short) AbilityRandomEffectShot.EffectType.Erosion:
			go = ABM.Load<GameObject>("effects", "shell_erosion");
			break;
		}

		if (go) shell.SetTrailTemplate(go);
	}

	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		// Besides the usual ownership and source checks, only hits that dealt positive damage
		// apply an effect.
		if (dealer == player && damage.mSource == DamageSource.Ability && damage.mSourceData == kind && damage.mDamage > 0)
		{
			Player taker = Player.Get(damage.mTakerId);
			if(taker != null)
			{
				switch (mEffectIndex)
				{
					case (short)EffectType.Dot:
						{
							var go = ABM.Load<GameObject>("effects", "ability_firebomb");
							// The Burned ailment and the attached effect are applied only when the
							// firebomb asset loads; if it fails, the hit applies nothing.
							if (taker != null && go)
							{
								float dotDuration = mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this);
								taker.ApplyAilment(AilmentType.Burned, dotDuration);

								var _go = (GameObject)GameObject.Instantiate(go);
								_go.transform.SetParent(taker.model.transform, false);
								Destroy(_go, mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this));
							}
						}
						break;
					// Slowing adds a temporary SpeedLimit modifier and the Frozen ailment for the
					// same duration, and the visual is destroyed when that duration ends.
					case (short)EffectType.Slowing:
						float slowingDuration = mSlowingDuration.Evaluate(player, this);
						taker.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlowing.Evaluate(player, this), slowingDuration);
						taker.ApplyAilment(AilmentType.Frozen, slowingDuration);

						GameObject slowingEffect = InstantiateEffect("ability_slowing");
						slowingEffect.transform.SetParent(taker.model.transform, false);
						Destroy(slowingEffect, slowingDuration);
						break;
					// Erosion lowers Armor through a temporary modifier and marks the target
					// Eroded for the erosion duration.
					case (short)EffectType.Erosion:
						float erosionDuration = mErosionDuration.Evaluate(player, this);
						taker.modifier.AddTemporaryModifier(AugmentType.Armor, mErosion.Evaluate(player, this), erosionDuration);
						taker.ApplyAilment(AilmentType.Eroded, erosionDuration);
						break;
				}
			}
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		desc = desc.Replace("[slowing]", FormulaToStringPercentage(mSlowing, upgrade, true));
		desc = desc.Replace("[slowing_duration]", FormulaToString(mSlowingDuration, upgrade, "0.0"));
		desc = desc.Replace("[dottimes]", FormulaToString(mDotTimes, upgrade, "N0"));
		desc = desc.Replace("[dot]", FormulaToStringDamage(mDot, upgrade));
		desc = desc.Replace("[erosion]", FormulaToStringPercentage(mErosion, upgrade, true));
		desc = desc.Replace("[erosion_duration]", FormulaToString(mErosionDuration, upgrade, "0.0"));
		return desc;
	}

	/// <summary>
	/// Keys map one to one onto the formulas; each formula reads the first field of its line.
	/// </summary>
	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch (key)
		{
			case "cooldown": mCharge.Read(fields[0]); break;
			case "speed": mSpeed.Read(fields[0]); break;
			case "damage": mDamage.Read(fields[0]); break;
			case "dot": mDot.Read(fields[0]); break;
			case "dotinterval": mDotInterval.Read(fields[0]); break;
			case "dottimes": mDotTimes.Read(fields[0]); break;
			case "slowing": mSlowing.Read(fields[0]); break;
			case "slowing_duration": mSlowingDuration.Read(fields[0]); break;
			case "erosion": mErosion.Read(fields[0]); break;
			case "erosion_duration": mErosionDuration.Read(fields[0]); break;
		}
	}
}
#endregion
