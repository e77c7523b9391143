/*
 * Shotgun visuals: hits use a dedicated blast effect, the default trail is hidden, and each of
 * this player's non-ability shots spawns a muzzle effect at the tank tip.
 */
using UnityEngine;

public class AbilityWeaponShotgun : AbilityWeapon
{
	int mNumber;
	Formula mSpread = new Formula();

	public override bool hideDefaultTrail
	{
		get
		{
			return true;
		}
	}

	public override string hitBlastEffect
	{
		get
		{
			return "ability_weapon_shotgun_hit";
		}
	}

	protected override void Init()
	{
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
	}

	void OnFire(Synchronizer.Firing firing)
	{
		// Ability-flagged firings and other players' shots are ignored.
		if (firing.mPlayer == player && !firing.mIsAbility)
		{
			var go = InstantiateEffect("ability_transform_shotgun_1");
			if (go)
			{
				go.transform.SetParent(player.tank.tip, false);
			}
		}
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);
		switch (key)
		{
		case "number":
			mNumber = int.Parse(fields[0]);
			break;

		case "spread":
			mSpread.Read(fields[0]);
			break;
		}
	}
}
