// Stand-in for NGUI's Localization, UILocalize, TypewriterEffect and UISpriteAnimation.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
	public static Dictionary<string, string> dictionary = new Dictionary<string, string>();
	static string mLanguage;

	public static string language
	{
		get { EnsureLoaded(); return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			LoadDictionary(value);
			UIRoot.Broadcast("OnLocalize");
		}
	}

	/// <summary>
	/// Starts from "English", and the language setter stores nothing, unlike NGUI, which reads and
	/// saves the chosen language through PlayerPrefs.
	/// </summary>
	static void EnsureLoaded() { if (mLanguage == null) { mLanguage = "English"; LoadDictionary(mLanguage); } }

	static bool LoadDictionary(string lang)
	{
		TextAsset asset = Resources.Load<TextAsset>(lang);
		if (asset == null) return false;
		dictionary = ReadDictionary(asset.text);
		return true;
	}

	public static Dictionary<string, string> ReadDictionary(string text)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		StringReader reader = new StringReader(text);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			if (line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}

	public static void Set(string languageName, byte[] bytes) { Set(languageName, ReadDictionary(Encoding.UTF8.GetString(bytes))); }

	public static void Set(string languageName, Dictionary<string, string> dict)
	{
		mLanguage = languageName;
		dictionary = dict ?? new Dictionary<string, string>();
		UIRoot.Broadcast("OnLocalize");
	}

	public static void Load(TextAsset asset) { Set(asset.name, ReadDictionary(asset.text)); }

	public static bool Exists(string key)
	{
		EnsureLoaded();
		return key != null && dictionary.ContainsKey(key);
	}

	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return null;
		EnsureLoaded();
		string val;
		return dictionary.TryGetValue(key, out val) ? val : key;
	}

	public static string Format(string key, params object[] parameters) { return string.Format(Get(key), parameters); }
}

[RequireComponent(typeof(UIWidget))]
public class UILocalize : MonoBehaviour
{
	public string key;
	bool mStarted = false;

	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UILabel lbl = NGUITools.Find<UILabel>(gameObject);
			if (lbl != null)
			{
				UIInput input = NGUITools.FindInParents<UIInput>(gameObject);
				if (input != null && input.label == lbl) input.defaultText = value;
				else lbl.text = value;
				return;
			}
			UISprite sp = NGUITools.Find<UISprite>(gameObject);
			// Only the sprite name changes here, unlike NGUI, which also sets a parent UIButton's
			// normal sprite when that button tweens this sprite.
			if (sp != null) { sp.spriteName = value; sp.MakePixelPerfect(); }
		}
	}

	protected void OnEnable() { if (mStarted) OnLocalize(); }
	protected void Start() { mStarted = true; OnLocalize(); }

	protected void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = NGUITools.Find<UILabel>(gameObject);
			if (lbl != null) key = lbl.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}

	public void SetKey(string k)
	{
		key = k;
		OnLocalize();
	}
}

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public float fadeInTime = 0f;
	public float delayOnPeriod = 0f;
	public float delayOnNewLine = 0f;
	public bool keepFullDimensions = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel mLabel;
	string mFullText = "";
	int mCurrentOffset = 0;
	float mNextChar = 0f;
	float mLastChar = 0f;
	bool mReset = true;
	bool mActive = false;

	public bool isActive { get { return mActive; } }

	public void ResetToBeginning()
	{
		Finish();
		mReset = true;
		mActive = true;
		mNextChar = 0f;
		mCurrentOffset = 0;
		Update();
	}

	public void Finish()
	{
		if (!mActive) return;
		mActive = false;
		if (!mReset)
		{
			mCurrentOffset = mFullText.Length;
			mLabel.text = mFullText;
		}
		Notify();
	}

	void Notify()
	{
		current = this;
		EventDelegate.Execute(onFinished);
		current = null;
	}

	protected void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	protected void Update()
	{
		if (!mActive) return;
		if (mReset)
		{
			mCurrentOffset = 0;
			mReset = false;
			mLabel = GetComponent<UILabel>();
			mFullText = mLabel.text;
			mNextChar = 0f;
		}
		float time = RealTime.time;
		while (mCurrentOffset < mFullText.Length && mNextChar <= time)
		{
			int lastOffset = mCurrentOffset;
			charsPerSecond = Mathf.Max(1, charsPerSecond);
			while (mCurrentOffset < mFullText.Length && NGUIText.ParseSymbol(mFullText, ref mCurrentOffset)) { }
			++mCurrentOffset;
			if (mCurrentOffset > mFullText.Length) { mCurrentOffset = mFullText.Length; break; }
			float delay = 1f / charsPerSecond;
			char c = lastOffset < mFullText.Length ? mFullText[lastOffset] : '\n';
			if (c == '\n') delay += delayOnNewLine;
			else if (c == '.' || c == '!' || c == '?') delay += delayOnPeriod;
			mLastChar = mNextChar == 0f ? time : mNextChar;
			mNextChar = mNextChar == 0f ? time + delay : mNextChar + delay;
			// New characters show at full opacity and fadeInTime only delays the finish, unlike
			// NGUI, which fades each new character in over that time.
			mLabel.text = keepFullDimensions ? mFullText.Substring(0, mCurrentOffset) + "[00]" + mFullText.Substring(mCurrentOffset) : mFullText.Substring(0, mCurrentOffset);
		}
		if (mCurrentOffset >= mFullText.Length && time >= mLastChar + fadeInTime)
		{
			mLabel.text = mFullText;
			mActive = false;
			Notify();
		}
	}
}

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int frames { get { return mSpriteNames.Count; } }
	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
	public bool loop { get { return mLoop; } set { mLoop = value; } }
	public bool isPlaying { get { return mActive; } }

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (!mActive || mSpriteNames.Count <= 1 || mFPS <= 0) return;
		mDelta += RealTime.deltaTime;
		float rate = 1f / mFPS;
		while (mActive && rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) SetFrame();
		}
	}

	void SetFrame()
	{
		if (mSprite == null || mIndex >= mSpriteNames.Count) return;
		mSprite.spriteName = mSpriteNames[mIndex];
		if (mSnap) mSprite.MakePixelPerfect();
	}

	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		List<UISpriteData> sprites = mSprite.atlas.spriteList;
		for (int i = 0; i < sprites.Count; ++i)
		{
			UISpriteData s = sprites[i];
			if (s != null && (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix))) mSpriteNames.Add(s.name);
		}
		mSpriteNames.Sort();
	}

	public void Play() { mActive = true; }
	public void Pause() { mActive = false; }

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		SetFrame();
	}
}
