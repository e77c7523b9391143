/*
 * Turns one shot into a burst. OnFireLocal takes the local player's remaining magazine as a shot
 * count and empties it. Tick then dispatches one extra shell every interval toward a random point
 * around the aim, spread wider the farther the aim is. OnFire zeroes the magazine on this player's
 * non-ability firings.
 */
using System;
using UnityEngine;

public class AbilityWeaponBulletShower : AbilityWeapon
{
	const float interval = 0.1f;
	const float spreadCoeff = 5000.0f;
	int mRemainingShot;
	float mTimer;

	Formula mSpread = new Formula();

	public override bool hideDefaultTrail
	{
		get
		{
			return false;
		}
	}

	public override string trailEffect
	{
		get
		{
			return "ability_erode_grenade";
		}
	}

	protected override void Init()
	{
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Shell, short>(EventEnum.FireLocal, OnFireLocal);
	}

	public override void Tick(float timeslice)
	{
		if (mRemainingShot > 0)
		{
			mTimer -= timeslice;
			if (mTimer < 0)
			{
				mTimer = interval;
				--mRemainingShot;

				Vector3 aimed = AimingController.aimedCenter;
				float spread = mSpread.Evaluate(player, this);
				// Spread scales with squared aim distance over spreadCoeff, capped at 1: at
				// distance 50 it is 2500/5000 = 0.5 of full spread, and it is full from about 70.7
				// onward.
				spread *= Mathf.Clamp01((aimed - player.tank.cannonPosition).sqrMagnitude / spreadCoeff);
				float speed = player.weapons[0].mDispatchSpeed;
				speed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed, speed);

				TankTable.Data data = TankTable.Get(player.currentVehicleKind);

				// The offset lies on a horizontal circle of radius spread around the aimed point.
				float theta = UnityEngine.Random.Range((float)-Math.PI, (float)Math.PI);
				Vector3 randomOffset = new Vector3(Mathf.Cos(theta), 0.0f, Mathf.Sin(theta));
				Vector3 target = aimed + randomOffset * spread;
				Vector3 direction = (target - player.tank.cannonPosition).normalized;

				var shell = Synchronizer.DispatchShell(-1, player, 0, null, player.tank.cannonPosition, direction, speed, WeaponType.MainGun);
				shell.SetTarget(null, target);

				// Non-grenade shells get the vehicle's Range augmented by the player's modifiers.
				if (shell.weaponType != WeaponType.GrenadeLauncher)
				{
					shell.SetRange(player.modifier.ModifyAttribute(AugmentType.Range, data.mRange));
				}
			}
		}
	}

	void OnFireLocal(Shell centerShell, short ability)
	{
		if (ability == 0 && player.isLocalPlayer)
		{
			// The first extra shell leaves one interval later, because the timer starts at
			// interval rather than zero.
			mRemainingShot = player.magazine[0];
			mTimer = interval;
			player.magazine[0] = 0;
		}
	}

	void OnFire(Synchronizer.Firing firing)
	{
		if (firing.mPlayer == player && !firing.mIsAbility)
		{
			// Both the firing record and the player's magazine are emptied.
			firing.mMagazine = 0;
			player.magazine[0] = 0;
		}
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);
		switch (key)
		{
		case "spread":
			mSpread.Read(fields[0]);
			break;
		}
	}
}
