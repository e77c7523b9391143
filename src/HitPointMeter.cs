/*
 * Draws the HP and shield bar for one player. The player is found by walking up the hierarchy to a
 * PlayerTag. Setup waits until that player and the controlled player both exist, retried from
 * OnEnable and Update. Update redraws fills and labels only when HP or shield change. The back
 * gauge eases toward the new fill, leaving a lagging trail after damage. With segmentation on,
 * tick marks are placed every 250 points.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitPointMeter : MonoBehaviour
{
	private const float tickRate = 0.3f;

	public bool segmentation;							// Use barTemplate to show HP segments
	public UnityEngine.GameObject barTemplate;			// Prefab with one vertical bar
	public UISprite frame;
	public UISprite gauge;
	public UISprite backGauge;
	public UISprite shieldGauge;

	public UILabel label;
	public UILabel label2;
	public UIProgressBar progress;
	public UIProgressBar backProgress;
	public UIProgressBar shieldProgress;

	private Player mPlayer;
	/// <summary>
	/// Tick bar transforms; the first entry is the template itself, and clones are appended as
	/// needed.
	/// </summary>
	private List<Transform> mBars = new List<Transform>();

	/// <summary>
	/// Fill currently drawn by the back gauge, eased toward mTargetFill each frame.
	/// </summary>
	private float mCurrentFill;
	private float mTargetFill;
	private int mLastHp;
	private int mLastMaxHp;
	private int mLastShield;

	bool mInitialized = false;

	void Initialize ()
	{		
		// Get the player associated with this HP meter
		Transform parent = transform;

		PlayerTag playerTag = null;
		// Checks this transform first, then each parent, stopping at the first PlayerTag.
		for( ; playerTag == null && parent != null; playerTag = parent.GetComponent<PlayerTag>(), parent = parent.parent ) ;

		if( playerTag )
		{
			mPlayer = playerTag.player;
		}
		
		// Leaves mInitialized false, so the next OnEnable or Update tries again.
		if (mPlayer == null)
			return;

		// Give ourselves some time to sync with the main player
		if (Player.controlled == null)
			return;

		// Initialize fill so we don't lerp to full at start
		mCurrentFill = 1;

		mInitialized = true;
		
		// Choose frame & bar based on teams
		if (mPlayer != Player.controlled)
		{
			bool alliedTeam = (mPlayer.generalInfo.mTeam == Player.controlled.generalInfo.mTeam);

			if (alliedTeam)
			{
				backGauge.spriteName = shieldGauge.spriteName = gauge.spriteName = "hpmeter0";
				frame.spriteName = "hpmeterbg0";
				shieldGauge.color = new Color32(0x00, 0x82, 0xb4, 0xff);
			}
			else
			{
				backGauge.spriteName = shieldGauge.spriteName = gauge.spriteName = "hpmeter1";
				frame.spriteName = "hpmeterbg1";
				shieldGauge.color = new Color32(0xb4, 0x82, 0x00, 0xff);
			}
		}
	}

	void OnEnable()
	{
		if (!mInitialized)
		{
			Initialize();
		}

		if (!mInitialized)
			return;

		int intHP = Mathf.Max(mPlayer.hp, 0);
		// Snaps both gauges to the HP ratio (shield ignored), so a re-enabled meter does not
		// animate from a stale value.
		mCurrentFill = (float)intHP / (float)mPlayer.attributes.mMaxHP;
		gauge.fillAmount = mCurrentFill;
		backGauge.fillAmount = mCurrentFill;
	}

	void Update ()
	{
		if (!mInitialized)
		{
			Initialize();
		}

		if (!mInitialized)
			return;

		int intHP = Mathf.Max(mPlayer.hp, 0);
		int intShield = mPlayer.shield;
		int intMaxHP = mPlayer.attributes.mMaxHP;

		// Ticks are rebuilt when max HP or shield change; mLastShield itself is updated in the
		// block below.
		if (mLastMaxHp != intMaxHP || mLastShield != intShield)
		{
			mLastMaxHp = intMaxHP;
			if (segmentation)
				ResetSegmentation(mLastMaxHp, intShield);
		}

		if (!Mathf.Approximately(mCurrentFill, mTargetFill))
		{
			// Example: current 1, target 0.5 and deltaTime 0.02 move it to 0.96.
			mCurrentFill = Mathf.Lerp(mCurrentFill, mTargetFill, 4f * Time.deltaTime);

			if (backProgress)
				backProgress.value = mCurrentFill;
			else
				backGauge.fillAmount = mCurrentFill;
		}

		// Update bar & label when HP or Shield changes
		if (intHP != mLastHp || intShield != mLastShield)
		{
			mLastHp = intHP;
			mLastShield = intShield;

			// Shield extends the scale. Example: 600 HP, 1000 max, 200 shield give HP fill 0.5 and
			// shield fill 0.667.
			mTargetFill = Mathf.Clamp01((float)intHP / (float)(intMaxHP + intShield));
			float shieldFill = Mathf.Clamp01((float)(intHP + intShield) / (float)(intMaxHP + intShield));

			// progress and shieldProgress are used together, so both must be assigned when
			// progress is.
			if (progress)
			{
				progress.value = mTargetFill;
				shieldProgress.value = shieldFill;
			}
			else
			{
				gauge.fillAmount = mTargetFill;
				shieldGauge.fillAmount = shieldFill;
			}

			if (label)
			{
				if (label2 == null)
				{
					// Example text with the numbers above: "800/1200".
					label.text = GameUtility.Bold((intHP + intShield).ToString() + "/" + (intMaxHP + intShield).ToString());
				}
				else
				{
					label.text = GameUtility.Bold((intHP + intShield).ToString());
					label2.text = GameUtility.Bold(" / " + (intMaxHP + intShield).ToString());
				}
			}
		}
	}

	void ResetSegmentation(int maxHp, int shield)
	{
		// One tick per 250 points. Example: 1000 + 200 gives ceil(1175/250) = 5, so 4 ticks.
		// Subtracting 25 drops a tick that would fall within 25 points of the right end, e.g. at
		// 1000 when the total is 1010.
		int numBars = Mathf.CeilToInt((maxHp + shield - 25f)/250);

		int segments = numBars - 1;								// Number of visible segments
		// Example: a 300-pixel gauge over 1200 points gives 62.5 pixels per 250-point segment.
		float segWidth = 250 * ((float)gauge.width / (float)(maxHp + shield));	// Breadth in screen pixels of each segment

		if (mBars.Count == 0)
		{
			mBars.Add(barTemplate.transform);
		}

        int i = 0;
        for (; i < Mathf.Min(segments, mBars.Count); ++i)
		{
            mBars[i].gameObject.SetActive(true);
            mBars[i].localPosition = new Vector3(-gauge.width * .5f + (i + 1) * segWidth, 0, 0);
		}

        for (; i < segments; ++i)
		{
			GameObject bar = (GameObject)GameObject.Instantiate(barTemplate);
            Transform trans = bar.transform;
            // Clones join the template's parent and keep their local transform values.
            trans.SetParent(barTemplate.transform.parent, false);
			trans.localPosition = new Vector3(-gauge.width * .5f + (i + 1) * segWidth, 0, 0);
			mBars.Add(trans);
		}

		// Hide excess bars
        for (; i < mBars.Count; ++i)
		{
			// Unused bars stay pooled but hidden for later rebuilds.
			mBars[i].gameObject.SetActive(false);
		}
	}
}
