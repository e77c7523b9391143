/*
 * Gives shells a chain-attack trail and, when a hit list arrives, sends one chain effect through
 * the listed players' turrets in order.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class AbilityWeaponBouncing : AbilityWeapon
{
	protected override void Init()
	{
	}

	public override void SetShell(Shell shell)
	{
		var ability_chain_attack = ABM.Load<GameObject>("effects", "ability_chain_attack");
		if (ability_chain_attack)
		{
			shell.SetTrailTemplate(ability_chain_attack);
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		List<Transform> list = new List<Transform>();
		// The payload is a count followed by that many player ids; ids with no player are skipped,
		// so the chain may be shorter than the count.
		short count = br.ReadInt16();
		for (int i = 0; i < (int)count; i++)
		{
			short playerId = br.ReadInt16();
			Player player = Player.Get(playerId);
			if (player)
			{
				list.Add(player.tank.turret);
			}
		}
		if (list.Count > 0)
		{
			GameObject gameObject = null;
			var go = ABM.Load<GameObject>("effects", "ability_chain_attack");
			if (go)
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(go);
				// Parenting to the first turret and then unparenting keeps its world position, so
				// the chain starts at the first target.
				gameObject.transform.SetParent(list[0], false);
			}
			if (gameObject != null)
			{
				gameObject.transform.SetParent(null);
				ChainedMovement chain = ChainedMovement.Begin(gameObject, list, 200f);
				chain.SetDestroyOnEnd(true);
			}
		}
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);
	}
}
