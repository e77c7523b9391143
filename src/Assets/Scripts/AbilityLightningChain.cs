/*
 * Ultimate whose activation hangs a lightning effect on the tank tip. A later part-1 trigger sends
 * that effect chaining through a list of target turrets. The trigger packet carries either the
 * locked-on player's id or, without a completed lock, a zero followed by the aimed point. SetShell
 * hands the same effect to a shell as its trail.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AbilityLightningChain : AbilityUltimate
{
	Formula  mUnleashCharge = new Formula();
	Formula  mSpeed = new Formula();
	Formula  mRadius = new Formula();
	/// <summary>
	/// Entries stay null until a damage line is read, which fills all three from fields 0 to 2.
	/// </summary>
	Formula[] mDamage = new Formula[3];

	const int numChains = 2;

	GameObject mEffect;

	protected override void Init ()
	{
		base.Init ();
		float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		// The second Setup argument here is the unleash charge formula, not a duration.
		mCooldown.Setup(charge, mUnleashCharge.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void Clear ()
	{
		base.Clear();
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
	}

	public override void Tick (float timeslice)
	{
		base.Tick (timeslice);

		CooldownStatus status = mCooldown.Tick(RealTime.deltaTime);

		switch (status)
		{
		case CooldownStatus.OnActivate:
			GameObject prefab = ABM.Load<GameObject>("effects", "ability_lightning_chain");
	        if (prefab)
	        {
	            mEffect = (GameObject)GameObject.Instantiate(prefab);
	            mEffect.transform.SetParent(player.tank.tip, false);
	        }

			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, 0.0f);
			}
			break;
		case CooldownStatus.OnDeactivate:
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

		if (part == 1)
		{
			List<Transform> targets = new List<Transform>();
			short count = br.ReadInt16();
			for (int i=0; i<count; ++i)
			{
				short playerID = br.ReadInt16();
				// This local shadows the ability's player field for the rest of the loop.
				Player player = Player.Get(playerID);

				// Ids that resolve to no player add nothing, so targets can end up shorter than
				// count.
				if (player)
				{
					targets.Add(player.tank.turret);
				}
			}

			if (mEffect)
			{
				if (targets.Count > 0)
				{
					// Detaching first lets the effect travel freely along the chain at speed 200
					// and destroy itself at the end.
					mEffect.transform.SetParent(null);
					ChainedMovement.Begin(mEffect, targets, 200.0f).SetDestroyOnEnd(true);
				}
				// The reference is cleared whether or not a chain started, so the next activation
				// spawns a fresh effect.
				mEffect = null;
			}
		}
	}

	private void OnTrigger ()
	{
		if (mCooldown.ready)
		{
			NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
			np.Push(this.kind);

			if (AimingController.lockon != null && AimingController.lockonComplete)
			{
				np.Push(AimingController.lockon.playerID);
			}
			else
			{
				// A zero id marks the no-lock form and is followed by the three aimed coordinates.
				np.Push((short)0);
				Vector3 pos = AimingController.aimedCenter;
				np.Push(pos.x); np.Push(pos.y); np.Push(pos.z);
			}
			
			Servers.Forward.Send(np);
		}
	}

	public override void SetShell (Shell shell)
	{
		shell.SetTrailEffect(mEffect);
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[damage0]", FormulaToStringDamage(mDamage[0], upgrade));
		desc = desc.Replace("[damage1]", FormulaToStringDamage(mDamage[1], upgrade));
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
		case "speed":
			mSpeed.Read(fields[0]);
			break;
		case "radius":
			mRadius.Read(fields[0]);
			break;
		case "damage":
			for (int i=0; i<3; ++i)
			{
				mDamage[i] = new Formula();
				mDamage[i].Read(fields[i]);
			}
			break;
		}
	}
}
