/*
 * Ultimate that lays a rectangular zone from a received start point along a received direction,
 * waits for the delay formula, then slows each living enemy inside it for the rest of the unleash.
 * TriggerOnServer stores the start, direction and tangent, then starts the cooldown. Tick shows a
 * preview on activation and swaps it for the real effect once the zone is prepared. On each later
 * tick it marks enemies in the zone, gives newcomers a speed-limit modifier and effects, and
 * strips those that have left. ClearEffects undoes all of this on deactivation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AbilityWhirlpoolUlt : AbilityUltimate
{
	private Vector3 mStartPosition;
	private Vector3 mDirection;
	private Vector3 mTangent;
	private float mCurrentHalfWidth;
	private float mCurrentLength;
	/// <summary>
	/// False during the delay phase and true once the zone is live.
	/// </summary>
	private bool  mPrepared;
	/// <summary>
	/// True only until the first live tick, so the CantAttack ailment reaches only enemies inside
	/// at that moment.
	/// </summary>
	private bool  mFirstContact;

	private float mTimer;

	/// <summary>
	/// Enemies currently in the zone, keyed by player id; each entry holds the modifier handle and
	/// effects that must be undone when that enemy leaves.
	/// </summary>
	Dictionary<short, InvolvedPlayer> mInvolvedPlayers = new Dictionary<short, InvolvedPlayer>();
	GameObject  mEffect;
	GameObject  mPreviewEffect;

	private class InvolvedPlayer
	{
		public short  mPlayerID;
		public Player mPlayer;
		public AttributeModifier.TemporaryModifier mModifierHandle;
		/// <summary>
		/// Set on each tick the player is found inside; entries still unmarked after the scan are
		/// removed.
		/// </summary>
		public bool   mMark;

		public GameObject mEffect;
		public GameObject mEffect2;
	}

	Formula mDelay = new Formula();
	Formula mDuration = new Formula();
	Formula mWidth = new Formula();
	Formula mLength = new Formula();
	Formula mDPS = new Formula();
	Formula mSlowing = new Formula();
	Formula mHarassDuration = new Formula();

	protected override void Init ()
	{
		base.Init ();
		float charge = player.modifier.ModifyAttribute(AugmentType.UltimateCharge, mCharge.Evaluate(player, this));
		// The active window covers both phases: a delay of 1 and a duration of 4 give 5 seconds.
		mCooldown.Setup(charge, mDelay.Evaluate(player, this) + mDuration.Evaluate(player, this));
		mCooldown.Reset();
	}

	protected override void Clear ()
	{
		base.Clear ();
	}

	protected override void SetupUI (AbilityControl ui)
	{
		ui.SetCallback(OnTrigger);
	}

	protected override void ClearEffects ()
	{
		foreach (InvolvedPlayer player in mInvolvedPlayers.Values)
		{
			player.mPlayer.modifier.RemoveTemporaryModifier(player.mModifierHandle);

			if (player.mEffect != null)
			{
				GameObject.DestroyImmediate(player.mEffect);
			}
			player.mEffect = null;

			if (player.mEffect2 != null)
			{
				GameObject.DestroyImmediate(player.mEffect2);
			}
			player.mEffect2 = null;
		}
		mInvolvedPlayers.Clear();

		if (mEffect != null)
		{
			GameObject.Destroy(mEffect);
		}
		mEffect = null;

		if (mPreviewEffect != null)
		{
			GameObject.DestroyImmediate(mPreviewEffect);
		}
		mPreviewEffect = null;
	}

	public override void Tick (float timeslice)
	{
		base.Tick (timeslice);

		switch (mCooldown.Tick(RealTime.deltaTime))
		{
			case CooldownStatus.OnActivate:	
				if (player.isLocalPlayer)
				{
					AbilityDisplay.DisplayAbility(this, 0);
				}

				// Width is halved so the zone test can compare against plus and minus this value;
				// a width of 5 allows offsets from -2.5 to 2.5 across the direction.
				mCurrentHalfWidth = mWidth.Evaluate(player, this) * 0.5f;
				mCurrentLength	  = mLength.Evaluate(player, this);
		
				mPrepared = false;
				mTimer	  = 0;

				mPreviewEffect = InstantiateEffect("ability_whirlpool_ult");
				// Effects are centred halfway along the zone and turned from forward to the zone's
				// direction.
				mPreviewEffect.transform.position = mStartPosition + mDirection * mCurrentLength * 0.5f;
				mPreviewEffect.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, mDirection);

				mFirstContact = true;
				break;
			case CooldownStatus.Unleashing:
				mTimer += timeslice;
				if (mPrepared)
				{
					// The main effect and its sound start half a second after the zone goes live,
					// and only once.
					if (mTimer > 0.5f && mEffect == null)
					{
						mEffect = InstantiateEffect("ability_whirlpool_ult_2");
						mEffect.transform.position = mStartPosition + mDirection * mCurrentLength * 0.5f;
						mEffect.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, mDirection);

						SoundCue.Play("ability_whirlpool_ult", player.tank.centerPosition, false, 2.5f);
					}

					// The loop variable shadows the ability's player field, which is why the team
					// check and the formulas below use this.player.
					foreach (InvolvedPlayer player in mInvolvedPlayers.Values)
					{
						player.mMark = false;
					}

					foreach (Player player in Player.map.Values)
					{
						if (player.generalInfo.mTeam == this.player.generalInfo.mTeam)
						{
							continue;
						}

						if (!player.alive)
						{
							continue;
						}

						Vector3 offset = player.cachedTransform.position - mStartPosition;

						float tan = Vector3.Dot(offset, mTangent);
						float dir = Vector3.Dot(offset, mDirection);

						// Offsets are projected onto the tangent and the direction. With direction
						// (1,0,0), tangent (0,0,-1), half-width 2.5 and length 10, an enemy at
						// offset (3,0,2) gives tan -2 and dir 3, so it is inside.
						if (tan > -mCurrentHalfWidth && tan < mCurrentHalfWidth
							&& dir > 0 && dir < mCurrentLength)
						{
							if (mFirstContact)
							{
								float duration = mHarassDuration.Evaluate(this.player, this);

								player.ApplyAilment(AilmentType.CantAttack, duration, Player.AilmentApplyMethod.Compare);
							}
							// A short Slowed ailment is applied again on every tick the enemy
							// stays inside.
							player.ApplyAilment(AilmentType.Slowed, 0.2f, Player.AilmentApplyMethod.Compare);

							if (!mInvolvedPlayers.ContainsKey(player.playerID))
							{
								InvolvedPlayer involved = new InvolvedPlayer();
								involved.mPlayerID		= player.playerID;
								involved.mPlayer   		= player;
								involved.mModifierHandle= player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0, -1);
								involved.mMark			= true;

								GameObject prefab = ABM.Load<GameObject>("effects", "ability_whirlpool_1");
								if (prefab)
								{
									involved.mEffect = (GameObject)GameObject.Instantiate(prefab, involved.mPlayer.model.transform, false);
								}

								GameObject prefab2 = ABM.Load<GameObject>("effects", "ability_slowing");
								if (prefab2)
								{
									involved.mEffect2 = (GameObject)GameObject.Instantiate(prefab2, involved.mPlayer.model.transform, false);
								}

								mInvolvedPlayers.Add(involved.mPlayerID, involved);

								involved.mModifierHandle.mValue = mSlowing.Evaluate(this.player, this);
							}
							else
							{
								InvolvedPlayer involved = mInvolvedPlayers[player.playerID];
								involved.mMark = true;

								// The slowing value is evaluated again on each tick the enemy
								// remains inside.
								involved.mModifierHandle.mValue =  mSlowing.Evaluate(this.player, this);
							}
						}
					}

					// Ids are collected first because the dictionary cannot be changed while its
					// values are being enumerated.
					List<short> removedIDs = new List<short>();

					foreach (InvolvedPlayer involved in mInvolvedPlayers.Values)
					{
						if (!involved.mMark)
						{
							involved.mPlayer.modifier.RemoveTemporaryModifier(involved.mModifierHandle);

							if (involved.mEffect != null)
							{
								GameObject.DestroyImmediate(involved.mEffect);
							}
							involved.mEffect = null;

							if (involved.mEffect2 != null)
							{
								GameObject.DestroyImmediate(involved.mEffect2);
							}
							involved.mEffect2 = null;

							removedIDs.Add(involved.mPlayerID);
						}	
					}

					foreach (short id in removedIDs)
					{
						mInvolvedPlayers.Remove(id);
					}

					mFirstContact = false;
				}
				else
				{
					// Until the delay passes, only the preview is shown. Crossing it resets the
					// timer, so the half-second wait above counts from this point.
					if (mTimer > mDelay.Evaluate(player, this))
					{
						mPrepared = true;	
						mTimer	  = 0;
		
						if (mPreviewEffect != null)
						{
							GameObject.DestroyImmediate(mPreviewEffect);
						}
						mPreviewEffect = null;

						GameObject effect = InstantiateEffect("ability_whirlpool_ult_1");
						effect.transform.position = mStartPosition + mDirection * mCurrentLength * 0.5f;
						effect.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, mDirection);

						// This transition effect is not tracked and removes itself after 2.5
						// seconds.
						GameObject.Destroy(effect, 2.5f);
					}
				}				
				break;
			case CooldownStatus.OnDeactivate:
				ClearEffects();
				break;
		}
	}

	protected override void TriggerOnServer (BinaryReader br)
	{
		mStartPosition = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
		mDirection	   = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
		// The tangent is perpendicular to the direction in the horizontal plane: (1,0,0) gives
		// (0,0,-1).
		mTangent	   = new Vector3(mDirection.z, 0, -mDirection.x);

		mCooldown.SetTriggered();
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
		desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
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
		case "duration":
			mDuration.Read(fields[0]);
			break;
		case "delay":
			mDelay.Read(fields[0]);
			break;
		case "width":
			mWidth.Read(fields[0]);
			break;
		case "length":
			mLength.Read(fields[0]);
			break;
		case "dps":
			mDPS.Read(fields[0]);
			break;
		case "slowing":
			mSlowing.Read(fields[0]);
			break;
		case "harass_duration":
			mHarassDuration.Read(fields[0]);
			break;
		}
	}
}
