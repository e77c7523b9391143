/*
 * Ultimate that fires an energy shell. On activation a charge effect is attached to the tank tip.
 * When a part-1 trigger arrives, the shell is spawned from the received center and direction, and
 * the effect is moved onto it. The effect prefab is fetched through ABM.Prepare in Init, and each
 * shell lives for a fixed ten seconds.
 */
using UnityEngine;
using System.IO;

public class AbilityEnergyStorm : AbilityUltimate
{
	Formula mDuration = new Formula();
	Formula mRadius = new Formula();
	Formula mSpeed = new Formula();
	Formula mDamage = new Formula();

	const float lifetime = 10.0f;
	GameObject mEffectTemplate;
	GameObject mEffect;

	protected override void Init ()
	{
		base.Init ();
		float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		mCooldown.Setup(charge, mDuration.Evaluate(player, this));
		mCooldown.Reset();

		// The template is set only once this callback runs; until then OnActivate spawns no
		// effect.
		ABM.Prepare("effects", "ability_energy_storm", delegate(Object data)
		{
			mEffectTemplate = data as GameObject;
		});

	}

	protected override void Clear ()
	{
		base.Clear ();
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
	}

	public override void Tick (float timeslice)
	{
		base.Tick (timeslice);

		switch (mCooldown.Tick(RealTime.deltaTime))
		{
		case CooldownStatus.OnActivate:
			if (mEffectTemplate)
			{
				mEffect = GameObject.Instantiate(mEffectTemplate) as GameObject;
				mEffect.transform.SetParent(player.tank.tip, false);
			}

			if (player.isLocalPlayer)
			{
				AbilityDisplay.DisplayAbility(this, 0.0f);
			}
			break;
		}
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		// Part 0 starts the cooldown; part 1 carries six floats, center then direction, and spawns
		// the shell.
		short part = br.ReadInt16();

		if (part == 0)
		{
			mCooldown.SetTriggered();
		}

		if (part == 1)
		{
			Vector3 center    = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
			Vector3 direction = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

			
			EnergyShell shell = new GameObject("_EnergyShell", typeof(EnergyShell)).GetComponent<EnergyShell>();
			shell.Set(mRadius.Evaluate(player, this),
			          center,
			          direction,
			          mSpeed.Evaluate(player, this));

			// Destroying the shell after lifetime also destroys the effect that is reparented
			// under it below.
			GameObject.Destroy(shell.gameObject, lifetime);

			if (mEffect)
			{
				mEffect.transform.SetParent(shell.transform, false);
			}
			// The effect now belongs to the shell, so the ability keeps no reference to it.
			mEffect = null;

			if (player.tank && player.tank.anim)
			{
				player.tank.anim.Play("fire");
			}
		}
	}

	private void OnTrigger ()
	{
		if (mCooldown.ready)
		{
			NetPacket np = NetPacket.Create(UserMessage.AbilityTrigger);
			np.Push(this.kind);
			Vector3 direction = AimingController.aimedCenter - player.tank.turretPosition;
			// The aim is flattened onto the ground plane before normalizing: an offset of (3, 4,
			// 4) becomes (0.6, 0, 0.8).
			direction.y = 0; direction.Normalize();
			np.Push(direction.x);
			np.Push(direction.y);
			np.Push(direction.z);
			
			Servers.Forward.Send(np);
		}
	}

	protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
		return desc;
	}

	protected override void SerializeLine (string key, string[] fields)
	{
		base.SerializeLine (key, fields);
		switch (key)
		{
		// Each key reads only its first field; keys not listed here are left to the base class.
		case "cooldown":
			mCharge.Read(fields[0]);
			break;
		case "duration":
			mDuration.Read(fields[0]);
			break;
		case "cph":
			mChargePerHit.Read(fields[0]);
			break;
		case "cpk":
			mChargePerKill.Read(fields[0]);
			break;
		case "radius":
			mRadius.Read(fields[0]);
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
