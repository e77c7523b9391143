/*
 * Lightning chain weapon. When reload is almost full, a lightning effect is spawned at the tank
 * tip and attached to shells as their trail. When a hit list arrives, the effect is sent along the
 * hit turrets or destroyed. Each listed hit boosts the ultimate.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityWeaponChain : AbilityWeapon
{
	AbilityUltimate mUltimate;
	GameObject mEffect;

	protected override void Init()
	{
		mUltimate = player.GetUltimate();
	}

	public override void Tick(float timeslice)
	{
		// Above 0.99 reload ratio, one effect is kept ready; it is not recreated while one exists.
		if (player.reloadRatio[0] > 0.99f && mEffect == null)
		{
			var ability_chain_attack = ABM.Load<GameObject>("effects", "ability_lightning_chain");
			if (ability_chain_attack)
			{
				mEffect = GameObject.Instantiate<GameObject>(ability_chain_attack, player.tank.tip, false);
			}
		}
	}

	public override void SetShell(Shell shell)
	{
		if (mEffect != null)
		{
			shell.SetTrailEffect(mEffect);
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		List<Transform> turrets = new List<Transform>();
		short hitCount = br.ReadInt16();
		for (int i = 0; i < hitCount; ++i)
		{
			var targetId = br.ReadInt16();
			Player target = Player.Get(targetId);
			if (target)
				turrets.Add(target.tank.turret);

			// The boost runs once per listed id, even for ids with no player.
			if (mUltimate != null)
				mUltimate.BoostAsPerHit();
		}

		if (mEffect)
		{
			if (turrets.Count > 0)
			{
				mEffect.transform.SetParent(null);
				ChainedMovement chain = ChainedMovement.Begin(mEffect, turrets, 200f);
				chain.SetDestroyOnEnd(true);
				chain.SetHitEffect("ability_weapon_chain_hit");
			}
			else
			{
				GameObject.DestroyImmediate(mEffect);
			}
			// The reference is cleared in both branches, so Tick spawns a fresh effect for the
			// next shot.
			mEffect = null;
		}
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);
	}
}
