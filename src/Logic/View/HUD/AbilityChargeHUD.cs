/*
 * Shows the controlled player's kind-1004 charge ability. When the level changes it plays
 * "charge_td_{level-1}" and lights widgets up to level+1. The percentage label is rewritten only
 * when its clamped whole value changes, and the damage multiple every frame.
 */
using UnityEngine;

public class AbilityChargeHUD : MonoBehaviour
{
	public UIWidget[] charges;

	public UILabel percentage;

	public UILabel multiple;

	private AbilityChargeTD mAbility;

	private int mDisplayedLevel;

	private int mDisplayedPercentage = -1;

	private Crosshair mCrosshair;

	private void Start()
	{
		mAbility = (Player.controlled.GetAbility(1004) as AbilityChargeTD);
		mCrosshair = Reticle.instance.crosshair.GetComponent<Crosshair>();
		mCrosshair.showReload = false;
	}

	private void Update()
	{
		if ((bool)mAbility)
		{
			if (mAbility.chargeLevel != mDisplayedLevel)
			{
				mDisplayedLevel = mAbility.chargeLevel;
				AudioClip audioClip2 = SfxLibrary.Get("charge_td_" + (mDisplayedLevel - 1));
				if (audioClip2 != null)
				{
					SoundEffect.Play(audioClip2);
				}
				int i;
				// Level 2 with four widgets lights widgets 0 to 2 and hides widget 3.
				for (i = 0; i < Mathf.Min(mDisplayedLevel + 1, charges.Length); i++)
				{
					charges[i].alpha = 1f;
				}
				for (; i < charges.Length; i++)
				{
					charges[i].alpha = 0f;
				}
			}
			int num = Mathf.Clamp((int)(mAbility.totalRatio * 100f), 0, 100);
			if (num != mDisplayedPercentage)
			{
				mDisplayedPercentage = num;
				percentage.text = num + "%";
			}
			multiple.text = string.Format(Localization2.Get("damage_multiple"), mAbility.damagePecent.ToString("#%"));
		}
	}
}
