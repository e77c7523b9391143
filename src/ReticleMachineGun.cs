/*
 * Builds one ammo sprite per round of the first weapon's magazine by cloning a template into a
 * grid. Whenever the first magazine count changes, the first that many sprites get one sprite name
 * and the rest the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReticleMachineGun : MonoBehaviour {
	public UISprite underscore;
	public UIGrid grid;

	public UISprite ammoTemplate;

	List<UISprite> mAmmoSprite = new List<UISprite>();

	int mMagazineSize;
	int mCurrentActive;

	// Use this for initialization
	void Start () {
		mMagazineSize = Player.controlled.weapons[0].mAmmoPerMagazine;

		// The underline widens with magazine size, so 20 rounds gives 30 + 260 = 290.
		underscore.width = 30 + mMagazineSize * 13;

		// The template itself is the first slot, so only size minus one clones are made.
		mAmmoSprite.Add(ammoTemplate);

		for(int i = 1; i < mMagazineSize; i++) {
			GameObject ammo = GameObject.Instantiate(ammoTemplate.gameObject) as GameObject;

			ammo.transform.SetParent(ammoTemplate.transform.parent, false);
			UISprite sprite = ammo.GetComponent<UISprite>();
			mAmmoSprite.Add(sprite);
		}

		mCurrentActive = 0;

		grid.Reposition();
	}
	
	// Update is called once per frame
	void Update () {
		// mCurrentActive starts at 0, so any nonzero count repaints on the first frame.
		if(Player.controlled.magazine[0] != mCurrentActive) {
			mCurrentActive = Player.controlled.magazine[0];
			
			int i = 0;
			for(; i < mCurrentActive; i++) {
				mAmmoSprite[i].spriteName = "smg_ammo_0";
			}

			for(; i < mMagazineSize; i++) {
				mAmmoSprite[i].spriteName = "smg_ammo_1";
			}
		}
	}
}
