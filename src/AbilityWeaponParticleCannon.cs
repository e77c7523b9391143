/*
 * Beam weapon with a heat value and fading laser visuals. Heat is set by TriggerOnServer and
 * drains in Tick at the mDecay rate. Fire events show the particle rig and laser, and Tick hides
 * them once firing has paused for more than fireEndThreshold. Hit audio is rate-limited through
 * OnPlayHitAudio and canPlayHitAudio.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AbilityWeaponParticleCannon : AbilityWeapon
{
	const float fireEndThreshold = 0.25f;

	Formula mDecay = new Formula();

	GameObject mEffectRoot;
	List<ParticleSystem> mEffects = new List<ParticleSystem>();
	LineRenderer mLineRenderer;
	bool mFiring;
	float mFireTimer;
	float mAudioLastPlayTime;
	float mHeat;
	public float heat
	{
		get
		{
			return mHeat;
		}
	}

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
			return false;
		}
	}

	public override string hitBlastEffect
	{
		get
		{
			return "ability_weapon_particle_cannon_1";
		}
	}

	public override bool overrideAudio
	{
		get 
		{
			return true;
		}
	}

	public override bool canPlayHitAudio
	{
		get
		{
			// Hit audio is allowed only when more than 1.5 has passed on Timer.gameServerTime
			// since OnPlayHitAudio last recorded a play.
			return Timer.gameServerTime - mAudioLastPlayTime > 1.5;
		}
	}

	public override string hitAudioClip
	{
		get
		{
			return "ability_weapon_particle_cannon";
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
		// Heat falls linearly and stops at zero; with heat 1, decay 4 and timeslice 0.5, it
		// becomes -1 and is clamped to 0.
		mHeat -= mDecay.Evaluate(player, this) * timeslice;
		mHeat = Mathf.Max(mHeat, 0f);

		mFireTimer += timeslice;
		if (mFiring && mFireTimer > fireEndThreshold)
		{
			mFiring = false;
			GameUtility.StopParticleLoops(mEffects);

			// The laser is hidden by zeroing its color alpha rather than disabling it;
			// mLineRenderer is set whenever mFiring is true, because firing starts only after the
			// rig exists.
			var startColor = mLineRenderer.startColor;
			var endColor = mLineRenderer.endColor;
			startColor.a = 0f;
			endColor.a = 0f;
			mLineRenderer.startColor = startColor;
			mLineRenderer.endColor = endColor;
		}
	}

	protected override void TriggerOnServer(BinaryReader br)
	{
		// The received float replaces local heat outright; Tick then decays it again.
		mHeat = br.ReadSingle();
	}

	void OnFire(Synchronizer.Firing firing)
	{
		if (firing.mPlayer == player && !firing.mIsAbility)
		{
			if (!mFiring && mEffectRoot != null)
			{
				if (!mEffectRoot.activeSelf)
				{
					mEffectRoot.SetActive(true);
				}

				GameUtility.BeginParticleLoops(mEffects);

				// Restores full alpha on both ends of the laser that Tick faded out.
				var startColor = mLineRenderer.startColor;
				var endColor = mLineRenderer.endColor;
				startColor.a = 1f;
				endColor.a =  1f;
				mLineRenderer.startColor = startColor;
				mLineRenderer.endColor = endColor;

				mFiring = true;
			}

			mFireTimer = 0f;
		}
	}

	void OnSwitchVehicleAppeared(Player appearedPlayer, short kind)
	{
		// Builds the rig once at the tank tip, inactive until the first shot.
		if (player == appearedPlayer && mEffectRoot == null)
		{
			var ability_weapon_particle_cannon = ABM.Load<GameObject>("effects", "ability_weapon_particle_cannon");
			if (ability_weapon_particle_cannon)
			{
				mEffectRoot = GameObject.Instantiate<GameObject>(ability_weapon_particle_cannon);
				mEffectRoot.transform.SetParent(player.tank.tip, false);
				GameUtility.CollectComponents<ParticleSystem>(mEffectRoot.transform, mEffects);
				mEffectRoot.SetActive(false);

				// first child is laser
				mLineRenderer = mEffectRoot.transform.GetChild(0).GetComponent<LineRenderer>();
			}
		}
	}

	public override void OnPlayHitAudio()
	{
		mAudioLastPlayTime = (float)Timer.gameServerTime;
	}

	protected override void SerializeLine(string key, string[] fields)
	{
		base.SerializeLine(key, fields);
		switch (key)
		{
		case "decay":
			mDecay.Read(fields[0]);
			break;
		}
	}
}
