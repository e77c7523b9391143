/*
 * Shows a banner for the local player's events. It subscribes in Awake to hits and eliminations. A
 * zero-damage hit dealt by the local player shows the invulnerable text. An elimination shows a
 * kill or streak message and plays an announcer sound. Activate shows the root and restarts the
 * timer; Update fades the label after 2 s and hides everything at 3 s.
 */
using UnityEngine;

public class HeadsUp : MonoBehaviour
{
	public GameObject root;
	public UILabel label;

	private float mHitTimer;
	private float mTimer;
	private bool mActivated;
	private int mStreak;
	private float mStreakLastTime;
	private const float labelLingerTime = 2f;
	private const float lifetime = 3f;
	/// <summary>
	/// Seconds of server time within which a new elimination extends the streak.
	/// </summary>
	private const float streakValidDuration = 10f;

	void Awake()
	{
		root.SetActive(false);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
		Events.Subscribe<Player, Player>(EventEnum.Eliminate, OnEliminate);
	}

	void Update()
	{
		if (mActivated)
		{
			float deltaTime = UnityEngine.Time.deltaTime;

			mTimer += deltaTime;

			if (mTimer > labelLingerTime)
			{
				// Moves alpha a fraction deltaTime*3 toward zero each frame, so it fades quickly
				// at first, then more slowly.
				float a = Mathf.Lerp(label.alpha, 0f, deltaTime * 3f);
				label.alpha = a;
			}

			if (mTimer > lifetime)
			{
				mActivated = false;
				label.alpha = 0f;
				root.SetActive(false);
			}
		}
	}

	void OnHit(Player dealer, DataStructure.ShellDamage damage)
	{
		if (dealer.isLocalPlayer && damage.mDamage == 0)
		{
			label.text = GameUtility.BoldItalic(Localization2.Get("battle_invulnerable"));
			Activate(label);
		}
	}

	void OnEliminate(Player eliminator, Player victim)
	{
		if (eliminator.isLocalPlayer)
		{
			int playerId = eliminator.playerID;
			float currentTime = (float)Timer.gameServerTime;

			// Example: eliminations at 100, 105 and 118 s give streaks 1, 2, then 1.
			if (currentTime - mStreakLastTime < streakValidDuration)
			{
				++mStreak;
			}
			else
			{
				mStreak = 1;
			}

			mStreakLastTime = currentTime;

			if (mStreak > 1)
			{
				label.text = GameUtility.BoldItalic(Localization2.Get("battle_kill_streak").Replace("{0}", mStreak.ToString()));
			}
			else
			{
				label.text = GameUtility.BoldItalic(Localization2.Get("battle_eliminate"));
			}

			if (mStreak > 0)
			{
				// Stops the previous announcement keyed by this player id, so sounds do not
				// overlap.
				SoundEffect.Stop(playerId);
				switch (mStreak)
				{
				case 1: SoundEffect.Play(SfxLibrary.Get("kill"), playerId); break;
				case 2: SoundEffect.Play(SfxLibrary.Get("double_kill"), playerId); break;
				case 3: SoundEffect.Play(SfxLibrary.Get("triple_kill"), playerId); break;
				// A streak of four or more plays the same sound.
				default: SoundEffect.Play(SfxLibrary.Get("over_kill"), playerId); break;
				}
			}

			Activate(label);
		}
	}

	void Activate(params UIWidget[] widgets)
	{
		root.SetActive(true);

		for (int i = 0, imax = widgets.Length; i < imax; ++i)
		{
			widgets[i].alpha = 1f;
		}

		mActivated = true;
		mTimer = 0f;
	}
}
