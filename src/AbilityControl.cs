/*
 * Drives the HUD button for one ability slot and connects it to the ability that occupies that
 * slot. Each instance registers itself in a static table keyed by slot, so other code can fetch it
 * with Get. That code then binds an icon, a cooldown and callbacks through Possess,
 * SetCooldownSystem and the Set*Callback methods. Every frame, Update mirrors the cooldown on the
 * reload overlay and countdown label. On non-touch layouts, Update also turns the slot's input
 * axis into single press and release edges sent to OnPress. OnPress chooses which bound callback
 * to fire, based on the CantAttack ailment and the cooldown state.
 */
using System;
using System.Collections.Generic;
using DataStructure;
using UnityEngine;

public class AbilityControl : MonoBehaviour
{
	static readonly Color32 colorInactive = new Color32(255, 255, 255, 255);
	static readonly Color32 colorActivated = new Color32(105, 177, 255, 255);

	/// <summary>
	/// Slot-keyed registry: Awake overwrites any earlier entry for the same slot, and OnDestroy
	/// stores null instead of removing the key, so Get returns null both for a slot never
	/// registered and for one whose control was destroyed.
	/// </summary>
	static Dictionary<int, AbilityControl> mInstances = new Dictionary<int, AbilityControl>();

	const float cdReadyAnimationStrength = 30f;

	public int slot;
	public GameObject root;

	public UISprite frame;
	public UISprite reload;
	public UILabel reloadTime;
	public UISprite icon;
	public UISprite iconUnleash;
	public UILabel nameLabel;

	public Transform controlTips;

	bool mPossessed = false;
	/// <summary>
	/// Cooldown readiness as last shown on screen; Update compares it with the real state so the
	/// overlay reset and the pulse run only on transitions.
	/// </summary>
	bool mReady = true;
	bool mPassive = false;

	CooldownSystem mCooldown;
	/// <summary>
	/// Countdown value last written to the label; it throttles text and fill updates to changes
	/// larger than 0.1 s.
	/// </summary>
	float mLastReloadTime = 0f;
	Delegates.Void mOnTrigger;
	Delegates.Void mOnCancel;
	Delegates.Bool mOnPress;

	/// <summary>
	/// Whether the ability axis was held last frame, so that holding the key produces one press and
	/// one release, not a press every frame.
	/// </summary>
	bool mKeyboardPressed;

	public GameObject ultCharging;
	public GameObject ultReady;
	public GameObject ultUnleashing;

	public bool possessed
	{
		get
		{
			return mPossessed;
		}
		// Setting false also marks the slot ready and drops the cooldown and all callbacks, so
		// presses do nothing until new ones are bound; setting true changes nothing else.
		set
		{
			mPossessed = value;
			if (!mPossessed)
			{
				mReady = true;

				// Unbind old callbacks
				mCooldown = null;
				mOnTrigger = null;
				mOnPress = null;
				mOnCancel = null;
			}
		}
	}

	void Awake ()
	{
		mInstances[slot] = this;
	}

	void Start()
	{
		if (!Defines.TouchControl)
		{
			controlTips.gameObject.SetActive(true);
		}
		else
		{
			controlTips.gameObject.SetActive(false);

			// Touch layouts move slot 2 to 684 units from the right screen border, and
			// AnchoredToCamera is given the same distance so both agree.
			if (slot == 2)
			{
				GetComponent<AnchoredToCamera>().distance = 684f;
				transform.localPosition = new Vector3(FixedScreen.FromRightBorder(684f), -417f, 0f);
			}
		}
	}

	void OnDestroy ()
	{
		mInstances[slot] = null;
	}

	void Update ()
	{
		if (mCooldown != null)
		{
			if (mCooldown.status == CooldownStatus.Unleashing)
			{
				reloadTime.text = string.Empty;
				reload.fillAmount = 0f;
			}
			else
			{
				// Cooldown has just become ready: clear the overlay and countdown, and pulse the
				// frame scale.
				if (mCooldown.ready && !mReady)
				{
					mReady = true;

					reload.fillAmount = 0f;
					reloadTime.text = string.Empty;

					OscillateScale anim = OscillateScale.Begin(frame.gameObject, Vector3.one, Vector3.one * cdReadyAnimationStrength);
					anim.strength = 800f;
					anim.tightness = cdReadyAnimationStrength;
				}

				if (!mCooldown.ready)
				{
					if (mReady)
					{
						// First frame of a new cooldown: show a full overlay and reset
						// mLastReloadTime so the threshold below passes and the label is written
						// right away.
						mReady = false;

						reload.fillAmount = 1f;
						mLastReloadTime = 0f;
					}

					float reloadTimeNow = mCooldown.chargeDuration - mCooldown.chargeTimer;
					// Example: chargeDuration 8 and chargeTimer 3 give 5.0 remaining; label and
					// fill are rewritten only once the remaining time has moved more than 0.1 from
					// the last value written.
					if (Mathf.Abs(reloadTimeNow - mLastReloadTime) > 0.1f)
					{
						mLastReloadTime = reloadTimeNow;
						reloadTime.text = reloadTimeNow.ToString("0.0");
						reload.fillAmount = 1f - mCooldown.ratio;
					}
				}
			}
		}

		if (!Defines.TouchControl)
		{
			// Axis name is "Ability" plus the slot number, e.g. "Ability1"; any positive value
			// counts as held.
			if (Input.GetAxis(string.Format("Ability{0}", slot.ToString())) > 0f)
			{
				if (!mKeyboardPressed)
				{
					mKeyboardPressed = true;
					OnPress(true);
				}
			}
			else
			{
				if (mKeyboardPressed)
				{
					mKeyboardPressed = false;
					OnPress(false);
				}
			}
		}
	}

	void OnPress(bool state)
	{
		if (state)
		{
			// CantAttack blocks only trigger and press; cancel is checked separately below. The
			// trigger callback takes priority over the press callback, and either fires only with
			// no cooldown bound or a ready one.
			if (!Player.controlled.HasAilment(AilmentType.CantAttack))
			{
				if (mOnTrigger != null)
				{
					if (mCooldown == null || mCooldown.ready)
					{
						mOnTrigger();
					}
				}
				else if (mOnPress != null)
				{
					if (mCooldown == null || mCooldown.ready)
					{
						mOnPress(true);
					}
				}
			}

			if (mOnCancel != null)
			{
				// Cancel fires when there is no cooldown bound, or while the cooldown is
				// unleashing.
				if (mCooldown == null || mCooldown.status == CooldownStatus.Unleashing)
				{
					mOnCancel();
				}
			}
		}
		else
		{
			// A release always reaches the press callback, whatever the ailment or cooldown state.
			if (mOnPress != null)
			{
				mOnPress(false);
			}
		}
	}

	/// <summary>
	/// value only toggles root; the reload display is cleared, icon alpha restored and the button
	/// enabled in both cases.
	/// </summary>
	public void SetActive(bool value)
	{
		root.SetActive(value);
		
		reloadTime.text = string.Empty;
		reload.fillAmount = 0f;

		if (icon != null)
			icon.alpha = 1;

		GetComponent<UIButton2>().isEnabled = true;
	}

	public void SetButtonEnabled(bool value)
	{
		GetComponent<UIButton2>().isEnabled = value;
	}

	/// <summary>
	/// Passive slots use a different frame sprite; SetTriggered then tints the frame instead of the
	/// icon.
	/// </summary>
	public void SetPassive(bool passive)
	{
		mPassive = passive;

		if (passive)
		{
			frame.spriteName = "ability_passive";			
			frame.color = colorInactive;
		}
		else
		{
			frame.spriteName = "ability_button";
			frame.color = UnityEngine.Color.white;
		}

		frame.MakePixelPerfect();
    }

	/// <summary>
	/// Example icon names: kind X with variant 2 gives "ability_X_2", and "ability_X_2_c" for the
	/// unleash icon; variant 0 gives "ability_X". Bound callbacks are left unchanged.
	/// </summary>
	public void Possess(AbilityBase ability)
	{
		mPossessed = true;

		if (icon != null)
		{
			string icon_name = string.Format("ability_{0}", ability.kind.ToString());
			
			if (ability.variant != 0)
				icon_name = string.Format("{0}_{1}", icon_name, ability.variant.ToString());

			ABM.Bind("ui/battle/icons", "AbilityAtlas", icon_name, icon);

			if (iconUnleash != null)
			{
				icon_name = string.Format("{0}_c", icon_name);
				ABM.Bind("ui/battle/icons", "AbilityAtlas", icon_name, iconUnleash);
			}
		}
	}

	public void SetTriggered(bool value)
	{
		if (mPassive)
		{
			frame.color = value ? colorActivated : colorInactive;
		}
		else
		{
			icon.color = value ? colorActivated : colorInactive;
		}
	}

	public void SetCooldownSystem(CooldownSystem sys)
	{
		mCooldown = sys;
		// With mReady true, the next Update that sees a not-ready cooldown takes the first-frame
		// branch and fills the overlay.
		mReady = true;

		if (reload != null)
		{
			reload.gameObject.SetActive(true);
		}
	}

	public void SetCallback(Delegates.Void callback)
	{
		mOnTrigger = callback;
	}

	public void SetPressCallback(Delegates.Bool callback)
	{
		mOnPress = callback;
	}

	public void SetCancelCallback(Delegates.Void callback)
	{
		mOnCancel = callback;
	}

	public static AbilityControl Get(int slot)
	{
		AbilityControl instance;
		if (mInstances.TryGetValue(slot, out instance))
		{
			return instance;
		}

		return null;
	}

	/// <summary>
	/// Hides every registered slot that has no ability possessed.
	/// </summary>
	public static void DeactivateUnpossessed()
	{
		foreach (AbilityControl instance in mInstances.Values)
		{
			if (!instance.possessed)
			{
				instance.SetActive(false);
			}
		}
	}
}
