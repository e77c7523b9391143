/*
 * A HUD for the deadeye ability that draws one screen marker over each of the ability's current
 * targets. Setup saves and disables auto lock-on and hides the reticle, and Hide restores them.
 * Each LateUpdate reuses a pool of tracker objects, which OnDestroy destroys.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityDeadeyeHUD : MonoBehaviour
{
    public GameObject trackerTemplate;
    public UIWidget mask;
    public UltimateCountdown countdown;

    AbilityDeadeye mAbility;
    List<Tracker> mTrackers = new List<Tracker>();
    bool mOrigLockOn = true;

    class Tracker
    {
        public GameObject mGo;
        public Transform mPose;
        public Player mTracked;
        public bool mActivated;
        public float mRatio;
    }

    void Start()
    {
        float origAlpha = mask.alpha;
        mask.alpha = 0f;
        TweenAlpha.Begin(mask.gameObject, 0.2f, origAlpha);
    }
    void OnDestroy ()
	{
		foreach (Tracker t in mTrackers)
		{
			if (t.mGo)
			{
				DestroyImmediate(t.mGo);
			}
		}
		mTrackers.Clear();
	}
	void LateUpdate()
	{
		// Every tracker is first marked free. Each target then claims the first free tracker, so
		// markers are reused across frames rather than recreated.
		foreach (Tracker t in mTrackers)
		{
			t.mActivated = false;
		}
		foreach (KeyValuePair<Player, float> kvp in mAbility.targets)
		{
			Tracker t = null;
			foreach (Tracker tracker in mTrackers)
			{
				if (!tracker.mActivated)
				{
					tracker.mActivated = true;
					t = tracker;
					break;
				}
			}
			// When no free tracker is left, a new one is instantiated from the template and added
			// to the pool; only OnDestroy empties the pool.
			if (t == null)
			{
				t = new Tracker();
				t.mGo = Instantiate(trackerTemplate) as GameObject;
				t.mPose = t.mGo.transform;
				t.mActivated = true;
				UIEffect.SetParentRelation(t.mPose, false);
				mTrackers.Add(t);
			}
			t.mTracked = kvp.Key;
			// This is the target's value divided by the ability's current max charge; for example,
			// 30 of 60 gives 0.5.
			t.mRatio = kvp.Value / mAbility.currentMaxCharge;
		}
		// Claimed trackers are shown and placed at the screen position of their tank's center;
		// unclaimed ones are hidden, not destroyed.
		foreach (Tracker t in mTrackers)
		{
			if (t.mActivated)
			{
				if (!t.mGo.activeSelf)
				{
					t.mGo.SetActive(true);
				}
				Vector3 pos = t.mTracked.tank.centerPosition;
				t.mPose.localPosition = GameUtility.WorldToScreenPosition(pos, 0f, 0f);
			}
			else if (t.mGo.activeSelf)
			{
				t.mGo.SetActive(false);
			}
		}
	}
	public void Setup(AbilityDeadeye ability)
	{
        mAbility = ability;
	    countdown.Setup(ability);
	    mOrigLockOn = AimingController.autoLockOn;
        AimingController.autoLockOn = false;
		Reticle.instance.root.SetActive(false);
	}

	public void Hide()
	{
	    Destroy(gameObject);
        AimingController.autoLockOn = mOrigLockOn;
        Reticle.instance.root.SetActive(true);
	}

}
