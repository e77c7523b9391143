/*
 * Shows a directional indicator pointing toward whoever last hit the local player, plus a
 * two-layer full-screen flash. Other code stores the hit in the static from field. Update consumes
 * it once: it builds the widget on first use, rotates its pivot toward the dealer, picks a texture
 * and clears from. The widget then fades out, while UpdateFullscreenEffect runs piecewise-linear
 * alpha curves for about one second.
 */
using UnityEngine;

public class HitIndicator : MonoBehaviour
{
	public GameObject template;
	public UISprite fullscreenEffect1;
	public UISprite fullscreenEffect2;
	public float fadeoutSpeed;
	public Texture hitTexture;
	public Texture armoredTexture; // bullet hit, but no dmg.
	public Texture criticalTexture;
	public Texture allyTexture;

	UITexture mWidget;
	float mTimer = float.MaxValue;
	/// <summary>
	/// One-slot handoff: if several hits are assigned before Update runs, only the last is shown.
	/// </summary>
	public static DataStructure.ShellDamage from = null;

	static readonly float[] t1 = { 0.0666f, 0.0999f, 0.1332f, 0.4662f };  // Fullscreen effect 1 start, plateau, end, end2
	static readonly float[] a1 = { 0.0f, 1.0f, 0.3f, 0.0f }; // Fullscreen effect 1 alpha
	static readonly float[] t2 = { 0.0999f, 0.1332f, 0.4662f, 0.999f };  // Fullscreen effect 2 start, plateau, end, end2
	static readonly float[] a2 = { 0.0f, 0.15f, 0.15f, 0.0f }; // Fullscreen effect 2 alpha

	void Update()
	{
		if (from != null)
		{
			if (!mWidget)
			{
				// The widget sits under an extra pivot object, so rotating the pivot swings the
				// widget around the screen centre.
				mWidget = ((GameObject)UnityEngine.Object.Instantiate(((Object)template))).GetComponent<UITexture>();

				GameObject pivot = new GameObject("pivot");
				GameUtility.Parent(pivot.transform, transform);
				GameUtility.Parent(mWidget.transform, pivot.transform);
			}

			Player player = Player.Get(from.mDealerId);
			Vector3 dir = player.transform.position - CameraController.focus.position;
			// Angle between camera forward and the dealer direction around the up axis; it is
			// negated because a positive Z rotation turns the UI the other way.
			float angle = MathU.Angle.AroundAxis(Camera.main.transform.forward, dir.normalized, Vector3.up);
			mWidget.transform.parent.localEulerAngles = new Vector3(0.0f, 0.0f, -angle);
			mWidget.alpha = 1.0f;
			mWidget.enabled = true;

			// Texture choice in priority order: ally, no damage, critical, normal.
			if (player.generalInfo.mTeam == Player.controlled.generalInfo.mTeam)
			{
				mWidget.mainTexture = allyTexture;
			}
			else if (from.mDamage == 0)
			{
				mWidget.mainTexture = armoredTexture;
			}
			else if (from.mCritical)
			{
				mWidget.mainTexture = criticalTexture;
			}
			else
			{
				mWidget.mainTexture = hitTexture;
			}

			if (from.mDamage > 0)
			{
				SetupFullscreenEffect();
			}

			from = null;
		}

		if (mWidget && mWidget.enabled)
		{
			float t = mWidget.alpha;
			// Example: fadeoutSpeed 2 fades the arrow from full to hidden in 0.5 s.
			t -= RealTime.deltaTime * fadeoutSpeed;
			mWidget.alpha = t;

			if (mWidget.alpha <= 0.0f)
			{
				mWidget.enabled = false;
			}
		}

		UpdateFullscreenEffect();
	}

	void SetupFullscreenEffect()
	{
		// mTimer starts at MaxValue, so no flash runs until the first damaging hit resets it here.
		mTimer = 0.0f;

		fullscreenEffect1.gameObject.SetActive(true);
		fullscreenEffect2.gameObject.SetActive(true);
		fullscreenEffect1.alpha = 0.0f;
		fullscreenEffect2.alpha = 0.0f;
			
	}

	void UpdateFullscreenEffect()
	{
		if (mTimer < 1.0f)
		{
			mTimer += Time.deltaTime;

			// Finds the segment holding mTimer and interpolates. Example: at 0.2997 effect 1 is in
			// the 0.1332 to 0.4662 segment, td = 0.5, so alpha is 0.3 + (0 − 0.3) × 0.5 = 0.15.
			for (int i = 0; i < 3; ++i)
			{
				if (t1[i] < mTimer && t1[i + 1] > mTimer)
				{
					float td = (mTimer - t1[i]) / (t1[i + 1] - t1[i]);
					float a = (a1[i + 1] - a1[i]) * td + a1[i];
					fullscreenEffect1.alpha = a;
				}

				if (t2[i] < mTimer && t2[i + 1] > mTimer)
				{
					float td = (mTimer - t2[i]) / (t2[i + 1] - t2[i]);
					float a = (a2[i + 1] - a2[i]) * td + a2[i];
					fullscreenEffect2.alpha = a;
				}
			}

			// Both flash layers are hidden once the timeline ends.
			if (mTimer >= 0.999f)
			{
				fullscreenEffect1.gameObject.SetActive(false);
				fullscreenEffect2.gameObject.SetActive(false);
			}
		}
	}
}
