// Stand-in for NGUI's buttons, toggles, progress bars, sliders, inputs and UIPlaySound.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public float duration = 0.2f;

	protected Color mDefaultColor;
	protected bool mInitDone = false;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void OnInit()
	{
		mInitDone = true;
		mWidget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	protected virtual void OnDisable() { if (mInitDone && tweenTarget != null) SetState(State.Normal, true); }
	protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false); }

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled && UICamera.currentTouch != null) SetState(isPressed ? State.Pressed : (UICamera.hoveredObject == gameObject ? State.Hover : State.Normal), false);
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		if (mState == state) return;
		mState = state;
		if (tweenTarget == null || mWidget == null) return;
		Color c = mState == State.Hover ? hover : mState == State.Pressed ? pressed : mState == State.Disabled ? disabledColor : mDefaultColor;
		TweenColor.Begin(tweenTarget, instant ? 0f : duration, c);
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mIsEnabled = true;

	public override bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled == value) return;
			mIsEnabled = value;
			Collider col = NGUITools.Find<Collider>(gameObject);
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		// This stub runs onClick for any touch id, unlike NGUI, which ignores clicks from the
		// right and middle mouse buttons (touch ids -2 and -3).
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;

	/// <summary>
	/// Only a click triggers this stub, and the PlaySound it calls is empty, so no sound plays;
	/// NGUI's UIPlaySound also offers hover, press and release triggers through its trigger field.
	/// </summary>
	protected void OnClick() { if (enabled) NGUITools.PlaySound(audioClip, volume, pitch); }
}

public class UIToggle : MonoBehaviour
{
	public static BetterList<UIToggle> list = new BetterList<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] bool mIsActive = true;
	[System.NonSerialized] bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	protected void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	protected void OnClick() { if (enabled) value = !value; }

	public void Set(bool state, bool notify = true)
	{
		if (!mStarted) { startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			for (int i = 0, imax = list.size; i < imax; )
			{
				UIToggle cb = list[i];
				if (cb != this && cb.group == group) cb.Set(false);
				if (list.size != imax) { imax = list.size; i = 0; }
				else ++i;
			}
		}
		mIsActive = state;
		// This stub sets the alpha at once, unlike NGUI, which fades activeSprite with a short
		// TweenAlpha unless the toggle is inactive or set to tween instantly.
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;
	[System.NonSerialized] protected UIWidget mFG;

	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; ForceUpdate(); } }

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { Set(value, true); }
	}

	protected void Set(float input, bool notify)
	{
		float val = Mathf.Clamp01(input);
		if (mValue == val) return;
		float before = value;
		mValue = val;
		if (before == value) return;
		ForceUpdate();
		if (notify && NGUITools.GetActive(this) && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	public virtual void ForceUpdate()
	{
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = value;
		else if (mFG != null) mFG.enabled = value > 0.001f;
	}
}

public class UISlider : UIProgressBar
{
	public float valueNoEvent { get { return value; } set { Set(value, false); } }
}

public class UIInput : MonoBehaviour
{
	public enum Validation { None, Integer, Float, Alphanumeric, Username }

	public static UIInput current;

	public UILabel label;
	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";
	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] protected bool mInitDone = false;

	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set { Init(); mDefaultText = value ?? ""; UpdateLabel(); }
	}

	public string value { get { return mValue; } set { Set(value, true); } }

	protected void Init()
	{
		if (mInitDone || label == null) return;
		mInitDone = true;
		if (string.IsNullOrEmpty(mValue) && string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
	}

	protected void Start() { Init(); UpdateLabel(); }

	public void Set(string text, bool notify = true)
	{
		Init();
		StringBuilder sb = new StringBuilder();
		foreach (char ch in text ?? "") if (Accepts(sb.ToString(), ch)) sb.Append(validation == Validation.Username ? char.ToLowerInvariant(ch) : ch);
		text = sb.ToString();
		if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
		if (mValue != text)
		{
			mValue = text;
			if (notify && current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
		UpdateLabel();
	}

	bool Accepts(string text, char ch)
	{
		bool digit = ch >= '0' && ch <= '9';
		switch (validation)
		{
			case Validation.Integer: return digit || (ch == '-' && text.Length == 0);
			case Validation.Float: return digit || (ch == '-' && text.Length == 0) || (ch == '.' && !text.Contains("."));
			case Validation.Alphanumeric: return digit || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
			case Validation.Username: return digit || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
			default: return true;
		}
	}

	public void Submit()
	{
		if (!NGUITools.GetActive(this) || current != null) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}

	protected void OnSubmit() { Submit(); }

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
