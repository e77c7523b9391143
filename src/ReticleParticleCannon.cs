/*
 * Shows the particle cannon's heat as a percentage label and the first magazine's fill ratio on a
 * progress bar, refreshing both about every 0.2 seconds of game time.
 */
using UnityEngine;

public class ReticleParticleCannon : MonoBehaviour {
	public UIProgressBar reloading;
	public UILabel heat;

	AbilityWeaponParticleCannon mWeapon;

	float mTimer = 0;

	// Use this for initialization
	void Start () {
		// If the weapon ability is not this type the cast gives null and heat updates are skipped.
		mWeapon = Player.controlled.GetWeaponAbility() as AbilityWeaponParticleCannon;

		if(mWeapon) {
			heat.text = GameUtility.Bold(GameUtility.PercentageString(mWeapon.heat, "N0"));
		}

		reloading.value = (float)Player.controlled.magazine[0] / (float)Player.controlled.magazineSize[0];
	}
	
	// Update is called once per frame
	void Update () {
		mTimer += Time.deltaTime;

		// Throttled to about five refreshes a second.
		if(mTimer > 0.2f) {
			mTimer = 0;

			if(mWeapon) {
				heat.text = GameUtility.BoldItalic(GameUtility.PercentageString(mWeapon.heat, "N0"));
			}

			reloading.value = (float)Player.controlled.magazine[0] / (float)Player.controlled.magazineSize[0];
		}
	}
}
