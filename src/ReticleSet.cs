/*
 * Manages a row of bullet sprites for a magazine. SetupMagazine rebuilds the row from a template,
 * the other public methods set one slot or every slot full or empty through fillAmount, and during
 * a long reload Update repaints the whole row from the controlled player's first magazine count
 * and reload ratio.
 */
using UnityEngine;

using System.Collections.Generic;

public class ReticleSet : MonoBehaviour {
	public UISprite ammoTemplate;

	List<UISprite> mMagazine = new List<UISprite>();

	public void SetupMagazine(int magazineSize, float gap) {
		// The template survives each rebuild; only clones are destroyed, immediately, before the
		// new row is made.
		foreach(UISprite bullet in mMagazine) {
			if(bullet != ammoTemplate)
				GameObject.DestroyImmediate(bullet.gameObject);
		}

		mMagazine.Clear();

		// With one or fewer rounds the template is hidden and the list stays empty, so the slot
		// methods and Update change nothing.
		if(magazineSize <= 1) {
			ammoTemplate.gameObject.SetActive(false);
		} else {
			ammoTemplate.gameObject.SetActive(true);

			Transform parent = ammoTemplate.transform.parent;
			float interval = ammoTemplate.width + gap;
			Vector3 localPos = ammoTemplate.transform.localPosition;
			
			mMagazine.Add(ammoTemplate);

			for(int i = 1; i < magazineSize; i++) {
				GameObject bullet = GameObject.Instantiate(ammoTemplate.gameObject) as GameObject;
				bullet.transform.SetParent(parent, false);
				// Each clone steps one interval further left, so width 10 and gap 2 put bullets at
				// x-12, x-24 and so on.
				localPos.x -= interval;
				bullet.transform.localPosition = localPos;
				
				mMagazine.Add(bullet.GetComponent<UISprite>());
			}

			foreach(UISprite bullet in mMagazine) {
				bullet.fillAmount = 0.0f;
			}
		}
	}

	public void DecreaseMagazine(int num) {
		// Indices outside the list are ignored.
		if(mMagazine.Count > 0 && num >= 0 && num < mMagazine.Count) {
			mMagazine[num].fillAmount = 0f;
		}
	}
	public void IncreaseMagazine(int index) {
		if(mMagazine.Count > 0 && index >= 0 && index < mMagazine.Count) {
			mMagazine[index].fillAmount = 1f;
		}
	}
	public void ReplenishMagazine() {
		foreach(UISprite bullet in mMagazine) {
			bullet.fillAmount = 1f;
		}
	}

	public void Update() {
		if(Player.controlled.longReload[0]) {
			int magazine = Player.controlled.magazine[0];

			for(int i = 0; i < mMagazine.Count; i++) {
				// With magazine 3, slots 0 to 2 are full, slot 3 shows reloadRatio and the rest
				// are empty.
				if(i < magazine) {
					mMagazine[i].fillAmount = 1f;
				} else if( i == magazine) {
					mMagazine[i].fillAmount = Player.controlled.reloadRatio[0];
				} else {
					mMagazine[i].fillAmount = 0f;
				}
			}
		}
	}
}
