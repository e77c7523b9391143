/*
 * Flashes a hit marker when the local player's shot or damage-over-time lands. Direct hits place
 * it at the impact point and stretch its lines by damage. Damage-over-time ticks place it at the
 * target's position. A final blow fades the kill indicator in. Update holds the marker for 0.3 s,
 * then fades it and hides it at 0.5 s.
 */
using UnityEngine;

public class HitFeedback : MonoBehaviour
{
	public UIWidget root;
	public UIWidget[] lines;
	public UIWidget killIndicator;

	private float mTimer;
	private bool mActivated;

	const float lingerTime = 0.3f;
	const float lifetime = 0.5f;

	void Awake()
	{
		root.gameObject.SetActive(false);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Dot, OnDot);
	}

	void Update()
	{
		if (mActivated)
		{
			float deltaTime = UnityEngine.Time.deltaTime;

			mTimer += deltaTime;

			if (mTimer > lingerTime)
			{
				float a = Mathf.Lerp(root.alpha, 0f, deltaTime * 3f);
				root.alpha = a;
			}

			if (mTimer > lifetime)
			{
				mActivated = false;
				root.gameObject.SetActive(false);
			}
		}
	}

	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		if(dealer.isLocalPlayer)
		{
			root.transform.localPosition = GameUtility.WorldToScreenPosition(damage.mPosition);
			// Example: 300 damage gives 2.0; 60 would give 0.4, clamped up to 0.7; above 450 is
			// capped at 3.
			float multipleScale = Mathf.Clamp(damage.mDamage / 150.0f, 0.7f, 3.0f);

			Vector3 initialScale = new Vector3(lingerTime, 1, 1);
			Vector3 finalScale = new Vector3(multipleScale, 1, 1);

			foreach(UIWidget line in lines)
			{
				line.transform.localScale = initialScale;
				// Each line snaps to the start scale, then tweens to the damage scale over 0.1 s.
				TweenScale.Begin(line.gameObject, 0.1f, finalScale);
			}

			if(damage.mFinalBlow)
			{
				// Starts at alpha 0 and tweens to 1 over 0.1 s, so the indicator fades in on every
				// final blow.
				killIndicator.gameObject.SetActive(true);
				killIndicator.alpha = 0;
				TweenAlpha.Begin(killIndicator.gameObject, 0.1f, 1);
			}
			else
			{
				killIndicator.gameObject.SetActive(false);
			}

			root.gameObject.SetActive(true);
			root.alpha = 1.0f;
			mActivated = true;
			mTimer = 0f;
		}
	}

	void OnDot(Player dealer, DataStructure.ShellDamage damage)
	{
		if (dealer.isLocalPlayer)
		{
			// Positioned at the damage taker; nothing is shown if that player cannot be found, and
			// the lines are not rescaled.
			Player taker = Player.Get(damage.mTakerId);
			if (taker != null)
			{
				root.transform.localPosition = GameUtility.WorldToScreenPosition(taker.gameObject.transform.position);

				if (damage.mFinalBlow)
				{
					killIndicator.gameObject.SetActive(true);
					killIndicator.alpha = 0;
					TweenAlpha.Begin(killIndicator.gameObject, 0.1f, 1);
				}
				else
				{
					killIndicator.gameObject.SetActive(false);
				}

				root.gameObject.SetActive(true);
				root.alpha = 1.0f;
				mActivated = true;
				mTimer = 0f;
			}
		}
	}
}
