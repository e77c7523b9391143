/*
 * Shows an ammo-aware reticle in two sizes: the smaller set while the camera is unzoomed and the
 * larger set while zoomed, with this object placed at a raised offset or at the origin to match.
 * Awake registers for reload-complete and fire events and seeds both sets from the controlled
 * player's first weapon. Both event handlers feed RefreshMagazine, which rebuilds the sets when
 * the magazine size changes and steps individual rounds up or down as the count changes. Update
 * drives whichever set is active by calling its Update directly.
 */
using UnityEngine;

public class AimSupport : MonoBehaviour 
{
	public AimingController			Aiming;
	public ReticleSet				smallerSet;
	public ReticleSet				largerSet;
	
	bool							mFirstPerson = false;
	int								mMagazineSize = 0;
	int								mMagazineActive = 0;
	
	static GameObject				mInstance = null;
	public static GameObject		instance { get { return mInstance; } }

	
	void Awake()
	{
		// Awake needs Player.controlled to already hold a weapon at index 0; the magazine starts
		// shown with 0 active rounds.
		mInstance = gameObject;
		Events.Subscribe<Player>(EventEnum.ReloadComplete, OnReloadComplete);
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		
		int setMagazineSize = Player.controlled.weapons[0].mAmmoPerMagazine;
		RefreshMagazine(setMagazineSize, 0);
	}

	void OnDestroy()
	{
		mInstance = null;
	}
	
	void Start()
	{
		largerSet.gameObject.SetActive(false);
	}

	void Update()
	{
		if (CameraController.zoomed && !mFirstPerson)
		{
			mFirstPerson = true;
			Vector3 pos = this.transform.localPosition;
			pos.y = 0.0f;
			this.transform.localPosition = pos;
		}
		else if (!CameraController.zoomed && mFirstPerson)
		{
			mFirstPerson = false;
		}

		if (mFirstPerson)
		{
			this.transform.localPosition = Vector3.zero;
			if (!largerSet.gameObject.activeSelf) largerSet.gameObject.SetActive(true);
			if (smallerSet.gameObject.activeSelf) smallerSet.gameObject.SetActive(false);
			largerSet.Update();
		}
		else
		{
			this.transform.localPosition = new Vector3(0.0f, 115.2f, 0.0f);
			if (!smallerSet.gameObject.activeSelf) smallerSet.gameObject.SetActive(true);
			if (largerSet.gameObject.activeSelf) largerSet.gameObject.SetActive(false);
			smallerSet.Update();
		}
	}

	void OnReloadComplete(Player player)
	{
		if (player.isLocalPlayer) RefreshMagazine(player.magazineSize[0], player.magazine[0]);
	}
	
	void OnFire(Synchronizer.Firing firing)
	{
		// Ability firings are ignored, and the active count is taken from the firing event rather
		// than from player.magazine.
		if (firing.mPlayer.isLocalPlayer && !firing.mIsAbility) RefreshMagazine(firing.mPlayer.magazineSize[0], firing.mMagazine);
	}

	void RefreshMagazine(int size, int active)
	{
		if (mMagazineSize != size)
		{
			mMagazineSize = size;
			smallerSet.SetupMagazine(size, 5.0f);
			largerSet.SetupMagazine(size, 8.0f);
		}

		if (active != mMagazineActive)
		{
			if (active > mMagazineActive)
			{
				for (int i = mMagazineActive ; i < active ; ++i)
				{
					smallerSet.IncreaseMagazine(i);
					largerSet.IncreaseMagazine(i);
					mMagazineActive = size;
				}
			}
			if (active < mMagazineActive)
			{
				// Rounds are removed from the top down: going from 5 active to 2 calls
				// DecreaseMagazine(4), (3), then (2) on both sets.
				for (int i = mMagazineActive - 1 ; i >= active ; --i)
				{
					smallerSet.DecreaseMagazine(i);
					largerSet.DecreaseMagazine(i);
				}
			}
			// A full magazine, as after a reload, also triggers ReplenishMagazine on both sets.
			if (active == mMagazineSize)
			{
				smallerSet.ReplenishMagazine();
				largerSet.ReplenishMagazine();
			}
			mMagazineActive = active;
		}
	}
}
