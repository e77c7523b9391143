/*
 * Ultimate that raises its owner's damage for the buff duration and, on a later trigger part, sets
 * targets on fire. Activation adds a timed Damage modifier and the DamageUp ailment, attaches a
 * buff effect to the model and, for the local player, adds a full-screen effect; deactivation
 * calls ClearEffects. A non-zero trigger part carries a list of player ids. Each listed player
 * gets the Incinerated ailment and a firebomb effect lasting the DoT duration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AbilityIncinerate : AbilityUltimate
{
	Formula mUnleashCharge = new Formula();
	Formula mBuff		   = new Formula();
	Formula mBuffDuration  = new Formula();
	Formula mRange		   = new Formula();
	Formula mDot		   = new Formula();
	Formula mDotTimes	   = new Formula();
	Formula mDotInterval   = new Formula();

	AbilityFullScreenEffectWithHUD mFullScreenEffect;
	GameObject mEffect;

	protected override void Init ()
	{
		base.Init ();
		float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		// The buff duration sets the cooldown's active window; OnActivate then sizes the buff and
		// the ailment by unleashDuration.
		mCooldown.Setup(charge, mBuffDuration.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
	}

	protected override void ClearEffects ()
	{
		// The full-screen effect is created only for the local player, so it can be null here.
		if (mFullScreenEffect)
		{
			mFullScreenEffect.Remove();
			mFullScreenEffect = null;
		}

		if (mEffect)
		{
			GameObject.Destroy(mEffect);
		}
		mEffect = null;
	}

	public override void Tick (float timeslice)
	{
		base.Tick (timeslice);
		switch (mCooldown.Tick(RealTime.deltaTime))
		{
		case CooldownStatus.OnActivate:
			// The modifier is given its own duration, so no handle is kept and ClearEffects does
			// not remove it.
			player.modifier.AddTemporaryModifier(AugmentType.Damage, mBuff.Evaluate(player, this), mCooldown.unleashDuration);

			player.ApplyAilment(AilmentType.DamageUp, mCooldown.unleashDuration, Player.AilmentApplyMethod.Compare);

			mEffect = InstantiateEffect("ability_buff_all_3");
			mEffect.transform.SetParent(player.model.transform, false);

			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, mCooldown.unleashDuration);
				mFullScreenEffect = AbilityFullScreenEffectWithHUD.Create("ability_incinerate_fs", true, mCooldown);
			}
			break;
		case CooldownStatus.OnDeactivate:
			ClearEffects();
			break;
		}
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		short part = br.ReadInt16();
		
		if (part == 0)
		{
			mCooldown.SetTriggered();
		}
		else
		{
			GameObject prefab = ABM.Load<GameObject>("effects", "ability_firebomb");
			// DoT length is interval times count; for example, 0.5 s times 6 ticks gives 3 s. That
			// value is used for both the ailment and the effect lifetime.
			float duration    = mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this);
			short count       = br.ReadInt16();

			for (int i=0; i<count; ++i)
			{
				short playerID = br.ReadInt16();
				Player target = Player.Get(playerID);
				// Ids that no longer resolve to a player are skipped, but their entry has already
				// been read, so the stream stays aligned.
				if (target != null)
				{
					target.ApplyAilment(AilmentType.Incinerated, duration, Player.AilmentApplyMethod.Compare);

					if (prefab)
					{
						GameObject effect = (GameObject)GameObject.Instantiate(prefab);
						effect.transform.SetParent(target.model.transform, false);

						GameObject.Destroy(effect, duration);
					}
				}
			}
		}
	}

	private void OnTrigger ()
	{
		if (mCooldown.ready)
		{
			NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
			np.Push(this.kind);

			Servers.Forward.Send(np);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[range]", FormulaToString(mRange, upgrade, "0.0"));
		desc = desc.Replace("[dottimes]", FormulaToString(mDotTimes, upgrade, "N0"));
		desc = desc.Replace("[dot]", FormulaToStringDamage(mDot, upgrade));
		desc = desc.Replace("[buff]", FormulaToStringPercentage(mBuff, upgrade, false));
		desc = desc.Replace("[duration]", FormulaToString(mBuffDuration, upgrade, "0.0"));
		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine (key, fields);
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
		case "charge":
			mUnleashCharge.Read(fields[0]);
			break;
		case "buff":
			mBuff.Read(fields[0]);
			break;
		case "duration":
			mBuffDuration.Read(fields[0]);
			break;
		case "range":
			mRange.Read(fields[0]);
			break;
		case "dot":
			mDot.Read(fields[0]);
			break;
		case "dottimes":
			mDotTimes.Read(fields[0]);
			break;
		case "dotinterval":
			mDotInterval.Read(fields[0]);
			break;
		}
	}
}
