/*
 * A single-use pickup ability whose effect is chosen by mType, which SetType sets. Pressing the UI
 * button runs OnTrigger, which spends the use and forwards an AbilityTrigger packet.
 * TriggerOnServer then applies the effect for that type: timed modifiers with matching ailments, a
 * heal-over-time ailment, or a boost to the ultimate's cooldown. It then plays a visual effect and
 * removes the ability once no uses remain. Init sets the use count to 1.
 */
using System.IO;
using UnityEngine;

public class AbilityObtainable : AbilityBase
{
	/// <summary>
	/// The local player spends the use in OnTrigger, and every other player spends it in
	/// TriggerOnServer, so each side counts the single use once.
	/// </summary>
	private int mUseCount;
	private Formula mDamageBuff = new Formula();
	private Formula mDamageBuffDuration = new Formula();
	private Formula mReductionBuff = new Formula();
	private Formula mReductionBuffDuration = new Formula();
	private Formula mHealOverTime = new Formula();
	private Formula mHealDuration = new Formula();
	private Formula mUltimateCharge = new Formula();
	private Formula mReloadBuff = new Formula();
	private Formula mReloadBuffDuration = new Formula();
	private Formula mSuperDamageBuff = new Formula();
	private Formula mSuperReloadBuff = new Formula();
	private Formula mSuperHeal = new Formula();
	private Formula mSuperDuration = new Formula();
	private MapTable.ObtainableType mType;

	protected override void Init ()
	{
		mUseCount = 1;
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
		ui.SetPassive(false);
		// Plays a one-second effect at the button's position when the button is set up.
		GameObject effect = ABM.Load<GameObject>("effects", "ability_obtainable_button");
		if(effect)
		{
			GameObject go = GameObject.Instantiate<GameObject>(effect);
			UIEffect.SetParentRelation(go.transform, true);
			go.transform.localPosition = ui.transform.localPosition;
			GameObject.Destroy(go, 1f);
		}
	}

	public override void Tick (float timeslice)
	{

	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		if(player.isLocalPlayer)
		{
			AbilityObtainableDisplay.DisplayAbility(this);
		}

		// Defaults to 1; the UltimateCooldown case plays its effect for a fixed 0.5 seconds
		// instead.
		float duration = 1f;
		switch(mType)
		{
			case MapTable.ObtainableType.Damage:
			{
				duration = mDamageBuffDuration.Evaluate(player, this);
				// Each trigger adds a new temporary modifier with its own duration, rather than
				// reusing a stored one.
				player.modifier.AddTemporaryModifier(AugmentType.Damage, mDamageBuff.Evaluate(player, this), duration);
				player.ApplyAilment(AilmentType.DamageUp, duration, Player.AilmentApplyMethod.Compare);
				PlayEffect(duration);
				break;
			}
			case MapTable.ObtainableType.Reduction:
			{
				duration = mReductionBuffDuration.Evaluate(player, this);
				player.modifier.AddTemporaryModifier(AugmentType.DamageReduction, mReductionBuff.Evaluate(player, this), duration);
				player.ApplyAilment(AilmentType.ReductionUp, duration, Player.AilmentApplyMethod.Compare);
				PlayEffect(duration);
				break;
			}
			case MapTable.ObtainableType.HealOverTime:
			{
				duration = mHealDuration.Evaluate(player, this);
				// Only an ailment is applied for this type, lasting the heal duration.
				player.ApplyAilment(AilmentType.HealOverTime, duration, Player.AilmentApplyMethod.Compare);
				PlayEffect(duration);
				break;
			}
			case MapTable.ObtainableType.UltimateCooldown:
			{
				AbilityUltimate ulti = player.GetUltimate();
				// With no ultimate, the boost is skipped but the effect still plays.
				if(ulti)
				{
					ulti.cooldown.Boost(mUltimateCharge.Evaluate(player, this));
				}
				PlayEffect(0.5f);
				break;
			}
			case MapTable.ObtainableType.ReloadTime:
			{
				duration = mReloadBuffDuration.Evaluate(player, this);
				player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, mReloadBuff.Evaluate(player, this), duration);
				player.ApplyAilment(AilmentType.ReloadUp, duration, Player.AilmentApplyMethod.Compare);
				PlayEffect(duration);
				break;
			}
			case MapTable.ObtainableType.SuperSaiyan:
			{
				duration = mSuperDuration.Evaluate(player, this);
				// Damage and reload modifiers share the one super duration.
				player.modifier.AddTemporaryModifier(AugmentType.Damage, mSuperDamageBuff.Evaluate(player, this), duration);
				player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, mSuperReloadBuff.Evaluate(player, this), duration);
				player.ApplyAilment(AilmentType.DamageUp, duration, Player.AilmentApplyMethod.Compare);
				player.ApplyAilment(AilmentType.ReloadUp, duration, Player.AilmentApplyMethod.Compare);

				PlayEffect(duration);
				break;
			}
		}

		if(!player.isLocalPlayer)
		{
			--mUseCount;
		}

		// For a remote player the count goes from 1 to 0 here. For the local player OnTrigger has
		// already reached 0. Either way the ability is removed after its one trigger.
		if(mUseCount <= 0)
		{
			player.RemoveAbility(this);
		}
	}

	private void OnTrigger()
	{
		// Keeps a second press from sending another packet once the use has been spent.
		if(mUseCount > 0)
		{
			--mUseCount;

			NetPacket packet = NetPacket.Create(UserMessage.AbilityTrigger, false);
			packet.Push(kind);
			Servers.Forward.Send(packet, false);
		}
	}

	private void PlayEffect(float duration)
	{
		// The asset name comes from the type's integer value; a type value of 2 loads
		// "ability_obtainable_2".
		GameObject effect = ABM.Load<GameObject>("effects", "ability_obtainable_"+((int)mType).ToString());
		if(effect)
		{
			GameObject go = GameObject.Instantiate<GameObject>(effect);
			go.transform.SetParent(player.model.transform, false);
			// The effect lives as long as the buff it shows.
			GameObject.Destroy(go, duration);
		}
	}

	//Text
	public void SetType (MapTable.ObtainableType type)
	{
		mType = type;

		// mVariant holds the same type as an int.
		mVariant = (int)type;
	}

	/// <summary>
	/// Each key fills exactly one formula; any key not listed is ignored here.
	/// </summary>
	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine(key, fields);

		switch(key)
		{
			case "damage":				mDamageBuff.Read(fields[0]);			break;
			case "damage_duration":		mDamageBuffDuration.Read(fields[0]);	break;
			case "reduction":			mReductionBuff.Read(fields[0]);			break;
			case "reduction_duration":	mReductionBuffDuration.Read(fields[0]);	break;
			case "heal_over_time":		mHealOverTime.Read(fields[0]);			break;
			case "heal_duration":		mHealDuration.Read(fields[0]);			break;
			case "ultimate_charge":		mUltimateCharge.Read(fields[0]);		break;
			case "reload":				mReloadBuff.Read(fields[0]);			break;
			case "reload_duration":		mReloadBuffDuration.Read(fields[0]);	break;
			case "super_damage":		mSuperDamageBuff.Read(fields[0]);		break;
			case "super_reload":		mSuperReloadBuff.Read(fields[0]);		break;
			case "super_heal":			mSuperHeal.Read(fields[0]);				break;
			case "super_duration":		mSuperDuration.Read(fields[0]);			break;
		}
	}
}
