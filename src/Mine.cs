/*
 * Mine is an externally driven landmine object, placed on the ground or attached to a player it
 * landed on. The server-side state arrives through SetState, which reveals and flashes it on
 * countdown and explodes it on Off. A static list lets Get find a mine by id. Enemy mines stay
 * hidden until countdown, while friendly mines show a range ring scaled to the sensor radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mine : MonoBehaviour
{
	/// <summary>
	/// Shared registry of live mines; Create adds to it and OnDestroy removes from it.
	/// </summary>
	static List<Mine> mList = new List<Mine>();

	enum State {
		Idle,
		Countdown,
		Off,
	}

	short mID;

	State mState;

	Player mOwner;
	Player mHostPlayer;
	float mSensorRadius;
	float mDelay;
	AbilityMineLauncher mAbility;

	GameObject mFlashEffect;
	GameObject mRangeEffect;

	GameObject mMeshGO;
	GameObject mRangeGO;

	//---------------------------------------------------------------------
	void Start() {
	}

	//---------------------------------------------------------------------
	void OnDestroy() {
		mList.Remove(this);
	}

	//---------------------------------------------------------------------
	void Update() {
		// parent가 사라지면 터지는 버그가 존재하므로 그건 막아줘야
		if (mHostPlayer != null) {
			// When the host dies the mine is detached, keeping its world position, and dropped to
			// height 0.
			if (!mHostPlayer.alive) {
				mHostPlayer = null;
				transform.SetParent(null, true);
				Vector3 pos = transform.position;
				pos.y = 0f;
				transform.position = pos;
			}
		}
	}

	//---------------------------------------------------------------------
	public void SetState(short state) {		
		// The short is cast straight to State; only Countdown and Off trigger any work.
		mState = (State)state;
		switch (mState) {
			case State.Countdown: {
				if (mRangeGO != null) {
					Destroy(mRangeGO);
				}
				mRangeGO = null;
				// The range ring is removed and the mesh is shown, revealing enemy mines at
				// countdown.
				mMeshGO.SetActive(true);

				var blastEffect = ABM.Load<GameObject>("effects", "ability_mine_blast");
				if (blastEffect) {
					mFlashEffect = (GameObject)GameObject.Instantiate(blastEffect);
					mFlashEffect.transform.SetParent(transform, false);
				}

				var rangeEffect = ABM.Load<GameObject>("effects", "ability_mine_range_1");
				if (rangeEffect) {
					mRangeEffect = (GameObject)GameObject.Instantiate(rangeEffect);
					mRangeEffect.transform.SetParent(transform, false);
				}
			} break;
			case State.Off: {
				var blastEffect = ABM.Load<GameObject>("effects", "ability_mine_blast_1");
				if (blastEffect) {
					GameObject newEffect = (GameObject)Instantiate(blastEffect);
					newEffect.transform.position = transform.position;
					Destroy(newEffect, 1f);
				}

				if (mAbility) {
					mAbility.OnMineExplode(this);
				}

				// Destruction is delayed 0.3 s after the blast effect and the ability callback.
				Destroy(gameObject, 0.3f);
			} break;
		}
	}

	//---------------------------------------------------------------------
	public void Remove() {
		// Removes the mine silently, with no blast effect and no ability callback.
		mState = State.Off;
		Destroy(gameObject);
	}
	
	//---------------------------------------------------------------------
	static public Mine Create(short id, Player owner, AbilityMineLauncher ability, short hitPlayerID, Vector3 position, float sensorRadius, float delay) {
		var go = new GameObject("_Mine", typeof(Mine));
		var mine = go.GetComponent<Mine>();
		mine.mID = id;
		mine.mOwner = owner;
		mine.mSensorRadius = sensorRadius;
		mine.mDelay = delay;
		mine.mAbility = ability;

		Transform goTr = go.transform;
		// A ray cast downward from 5 units above the point, over 10 units, finds the player
		// collider under the mine. The mine is parented to the turret when AncestorCheck accepts
		// the hit transform, otherwise to the model. mHostPlayer is set even if the ray missed.
		Player hitPlayer = Player.Get(hitPlayerID);
		if (hitPlayer) {
			Vector3 rayPos = position;
			rayPos.y += 5f;
			RaycastHit hit;
			if (Physics.Raycast(rayPos, Vector3.down, out hit, 10f, Layers.playerLayerMask)) {
				var hitParent = hit.collider.transform;
				if (GameUtility.AncestorCheck(hitPlayer.tank.turret, hitParent)) {
					goTr.SetParent(hitPlayer.tank.turret, false);
				} else {
					goTr.SetParent(hitPlayer.model.transform, false);
				}
			}
		}
		mine.mHostPlayer = hitPlayer;

		// Position is set after parenting so the mine keeps this world position under the new
		// parent.
		goTr.position = position;

		GameObject meshTemplate = ABM.Load<GameObject>("effects", "mine");
		var meshGO = (GameObject)Instantiate(meshTemplate);
		meshGO.transform.SetParent(goTr, false);
		if (Player.controlled.generalInfo.mTeam != owner.generalInfo.mTeam) {
			// 적군 지뢰는 일단 비활성화
			meshGO.SetActive(false);
		} else {
			GameObject rangeTemplate = ABM.Load<GameObject>("effects", "mine_range");
			var rangeGO = (GameObject)Instantiate(rangeTemplate);
			rangeGO.transform.SetParent(meshGO.transform, false);
			// The ring's x and z scale equal the sensor radius.
			rangeGO.transform.localScale = new Vector3(sensorRadius, 1f, sensorRadius);
			mine.mRangeGO = rangeGO;
		}
		mine.mMeshGO = meshGO;

	    mList.Add(mine);
		return mine;
	}

	/// <summary>
	/// Linear scan; with duplicate ids the last match wins, and null is returned when none match.
	/// </summary>
	static public Mine Get(short id) {
		Mine ret = null;
		foreach (var m in mList) {
			if (m.mID == id) {
				ret = m;
			}
		}
		return ret;
	}
}
