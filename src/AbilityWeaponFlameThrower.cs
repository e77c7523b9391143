/*
 * Flamethrower visuals: OnSwitchVehicleAppeared creates one particle rig at the tank tip, kept
 * inactive. Each non-ability Fire event from this player resets mFireTimer and starts the loops if
 * they are idle. Tick stops the loops once no fire has arrived for longer than fireEndThreshold,
 * so a steady stream of shots looks like one continuous flame.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityWeaponFlameThrower : AbilityWeapon
{
	/// <summary>
	/// Gap in timeslice units without a Fire event after which the flame is stopped.
	/// </summary>
	const float fireEndThreshold = 0.5f;

	int mNumber;
	Formula mSpread = new Formula();

	GameObject mEffectRoot;
	List<ParticleSystem> mEffects = new List<ParticleSystem>();
	bool mFiring;
	float mFireTimer;

	public override bool hideDefaultTrail
	{
		get
		{
			return true;
		}
	}

	public override bool noFiringAnimation
	{
		get
		{
			return true;
		}
	}

	public override bool noGunBurst
	{
		get
		{
			return true;
		}
	}

	public override bool noHitBlast
	{
		get
		{
			return true;
		}
	}

	public override bool overrideAudio
	{
		get 
		{
			return true;
		}
	}

	protected override void Init()
	{
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Player, short>(EventEnum.SwitchVehicleAppeared, OnSwitchVehicleAppeared);
	}

	protected override void ClearEffects()
	{
		if (mEffectRoot != null)
		{
			GameObject.DestroyImmediate(mEffectRoot);
		}
		mEffectRoot = null;
	}

	public override void Tick(float timeslice)
	{
		mFireTimer += timeslice;
		// With steady shots every 0.3, mFireTimer never passes 0.5 and the loops keep running; a
		// 0.6 gap stops them.
		if (mFiring && mFireTimer > fireEndThreshold)
		{
			mFiring = false;
			GameUtility.StopParticleLoops(mEffects);
		}
	}

	void OnFire(Synchronizer.Firing firing)
	{
		if (firing.mPlayer == player && !firing.mIsAbility)
		{
			// Starts loops only on the first shot of a burst; later shots only reset the timer.
			if (!mFiring && mEffectRoot != null)
			{
				if (!mEffectRoot.activeSelf)
				{
					mEffectRoot.SetActive(true);
				}

				GameUtility.BeginParticleLoops(mEffects);
				mFiring = true;
			}

			mFireTimer = 0f;
		}
	}

	void OnSwitchVehicleAppeared(Player appearedPlayer, short kind)
	{
		// The rig is built once per ability; a second appearance of the same player reuses it
		// while mEffectRoot still exists.
		if (player == appearedPlayer && mEffectRoot == null)
		{
			var ability_weapon_flamethrower = ABM.Load<GameObject>("effects", "ability_weapon_flamethrower");
			if (ability_weapon_flamethrower)
			{
				mEffectRoot = GameObject.Instantiate<GameObject>(ability_weapon_flamethrower);
				mEffectRoot.transform.SetParent(player.tank.tip, false);
				GameUtility.CollectComponents<ParticleSystem>(mEffectRoot.transform, mEffects);
				mEffectRoot.SetActive(false);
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
