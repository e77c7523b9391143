/*
 * Keeps a reload progress bar at the ratio of the first magazine's current count to its size, set
 * at start and then about every 0.2 seconds of game time.
 */
using UnityEngine;

public class ReticleFlamethrower : MonoBehaviour {
	public UIProgressBar reloading;

	AbilityWeaponParticleCannon mWeapon;

	float mTimer = 0;

	// Use this for initialization
	void Start () {
		mWeapon = Player.controlled.GetWeaponAbility() as AbilityWeaponParticleCannon;

		// Float division, so 15 of 60 rounds gives 0.25.
		reloading.value = (float)Player.controlled.magazine[0] / (float)Player.controlled.magazineSize[0];
	}
	
	// Update is called once per frame
	void Update () {
		mTimer += Time.deltaTime;

		if(mTimer > 0.2f) {
			mTimer = 0;

			reloading.value = (float)Player.controlled.magazine[0] / (float)Player.controlled.magazineSize[0];
		}
	}
}
