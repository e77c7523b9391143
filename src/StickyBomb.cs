/*
 * StickyBomb counts down the delay given to Set, then spawns a blast effect at the turret position
 * of the player it is stuck on and destroys itself one second later.
 */
using UnityEngine;

public class StickyBomb : MonoBehaviour {
	private Player mOwner;
	public Player owner { get { return mOwner; } }

	private Player mStickOn;
	private float mTimer;

	//---------------------------------------------------------------------
	void Update() {
		// The positive-timer guard makes the blast happen once; a delay of zero or less means it
		// never goes off.
		if (mTimer > 0) {
			mTimer -= Time.deltaTime;
			if (mTimer <= 0f) {
				GameObject effectTemplate = ABM.Load<GameObject>("effects", "sticky_bomb_blast");
				if (effectTemplate) {
					GameObject newEffect = (GameObject)GameObject.Instantiate(effectTemplate);
					// Uses the stuck-on player's current turret position, so the blast follows
					// that player's movement.
					newEffect.transform.localPosition = mStickOn.tank.turretPosition;
					GameObject.Destroy(newEffect, 1.0f);
				}
				GameObject.Destroy(gameObject, 1.0f);
			}
		}
	}

	//---------------------------------------------------------------------
	public void Set(Player owner, short abilityKind, float delay, float radius, Player stickOn, Vector3 position) {
		mOwner = owner;
		mStickOn = stickOn;

		// The countdown starts as soon as Set is called.
		mTimer = delay;
	}
}
