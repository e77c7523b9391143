/*
 * Runs the settings panel, which is loaded additively as the "Settings" scene, and holds static
 * accessors for volume, control scheme, resolution and fullscreen that other code can read without
 * the panel. Each static value is read from PlayerPrefs on its first get and cached after that.
 * Start takes a snapshot of the current values, and the sliders and buttons then change the live
 * values at once so the player hears and sees the effect. OnButtonOK saves volumes, language and
 * toggles and applies the resolution, while OnButtonCancel writes the snapshot back through the
 * same setters. LoadPreferences pushes the stored volumes into the mixer and picks a language at
 * startup.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using UnityEngine.SceneManagement;

public class GlobalSettings : UISystem
{
	[System.Serializable]
	public class LanguageGroup
	{
		public string language;
		public UIButton2 button;
		public UISprite tick;
	}

	[System.Serializable]
	public class Toggle
	{
		public string key;
		public UIButton2 button;
		public UISprite tick;
		public int dft;
		public int trueValue;
		public int falseValue;
	}

	[System.Serializable]
	public class CheckEntry
	{
		public UIButton2 button;
		public UISprite tick;
	}

	private static AudioMixer mMixer;
	private static AudioMixerGroup mSfxMixerGroup;
	private static AudioMixerGroup mMusicMixerGroup;

	/// <summary>
	/// Each row is a width and height pair. Length counts every element (10), so Length / 2 gives
	/// the row count (5) wherever a bound is needed.
	/// </summary>
	private static readonly int[,] supportedResolutions = new int[,] {
		{1024, 576},
		{1280, 720},
		{1600, 900},
		{1920, 1080},
		{2560, 1440}
	};

	public LanguageGroup[] languages;

	public UISlider musicSlider;

	public UISlider sfxSlider;

	public Toggle[] toggles;

	public UIWidget window;

	public UIWidget mask;

	public UIFont mSharedFont;

	public GameObject controlSchemeRoot;

	public CheckEntry[] controlSchemes;

	public UILabel resolutionLabel;

	public UIWidget fullscreenToggle;

	private float mStoredMusicVolume = 1f;

	private float mStoredSfxVolume = 1f;

	private string mStoredLanguage = string.Empty;

	/// <summary>
	/// Filled in Start with one PlayerPrefs value per entry of toggles, at the same index.
	/// </summary>
	private int[] mStoredToggle;

	private int mStoredControlScheme;

	private int mStoredResolution;

	private bool mStoredFullscreen;

	/// <summary>
	/// A negative value in these caches means the setting has not been read yet, and the getter
	/// loads it from PlayerPrefs on first access.
	/// </summary>
	private static float mMusicVolume = -1f;

	private static float mSfxVolume = -1f;

	private static int mControlScheme = -1;

	private static int mResolutionIndex = -1;

	private static int mFullscreen = -1;

	public System.Collections.Generic.List<GameObject> agencyHidden = new System.Collections.Generic.List<GameObject>();

	/// <summary>
	/// Zero means the value has not been computed yet, so the getter scans again on every call
	/// until at least one row fits.
	/// </summary>
	private static int mHighestSupportedResolution = 0;

	public static int highestSupportedResolution
	{
		get
		{
			// For each display mode, the shorter side is compared with the heights in
			// supportedResolutions, and the counter moves past every row that fits. The result is
			// a count of fitting rows, not a row index. For example, a display whose largest mode
			// is 1920x1080 has a shorter side of 1080, which fits 576, 720, 900 and 1080, so the
			// result is 4. The counter never goes back down, so the largest mode decides the
			// result.
			if (mHighestSupportedResolution == 0)
			{
				foreach (Resolution r in Screen.resolutions)
				{
					if (mHighestSupportedResolution >= (supportedResolutions.Length / 2)) continue;
					int lowerBound = Mathf.Min(r.width, r.height);
					while (mHighestSupportedResolution < (supportedResolutions.Length / 2) && lowerBound >= supportedResolutions[mHighestSupportedResolution, 1])
						mHighestSupportedResolution++;
				}
			}

			return mHighestSupportedResolution;
		}
	}

	private static AudioMixer mixer
	{
		get
		{
			if (mMixer == null)
			{
				mMixer = Resources.Load("Audio/Master") as AudioMixer;
			}
			return mMixer;
		}
	}
	public static AudioMixerGroup musicMixerGroup
	{
		get
		{
			if (mMusicMixerGroup == null)
			{
				// Uses the first group whose name matches; indexing [0] throws if the mixer has no
				// such group.
				mMusicMixerGroup = mixer.FindMatchingGroups("Music")[0];
			}
			return mMusicMixerGroup;
		}
	}

	public static AudioMixerGroup sfxMixerGroup
	{
		get
		{
			if (mSfxMixerGroup == null)
			{
				mSfxMixerGroup = mixer.FindMatchingGroups("Sfx")[0];
			}
			return mSfxMixerGroup;
		}
	}

	public static float musicVolume
	{
		get
		{
			if (mMusicVolume < 0f)
			{
				// Volumes are kept on the slider's 0 to 1 scale, with 0.8 as the default when
				// nothing has been saved.
				mMusicVolume = PlayerPrefs.GetFloat("music_volume", 0.8f);
			}
			
			return mMusicVolume;
		}
		
		// Only updates the cache and the mixer; the value reaches PlayerPrefs only when OnButtonOK
		// runs.
		set
		{
			mMusicVolume = value;
			mixer.SetFloat("MusicVolume", UniformValueToVolume(value));
		}
	}

	public static float sfxVolume
	{
		get
		{
			if (mSfxVolume < 0f)
			{
				mSfxVolume = PlayerPrefs.GetFloat("sfx_volume", 0.8f);
			}
			
			return mSfxVolume;
		}
		
		set
		{
			mSfxVolume = value;
			mixer.SetFloat("SfxVolume", UniformValueToVolume(value));
		}
	}
	
	public static int controlScheme
	{
		get
		{
			if (mControlScheme < 0)
			{
				mControlScheme = PlayerPrefs.GetInt("control_scheme", 0);
			}
			
			return mControlScheme;
		}
		
		// Unlike the volume setters, this writes PlayerPrefs at once, so Cancel must set the old
		// value again to undo a change.
		set
		{
			mControlScheme = value;
			PlayerPrefs.SetInt("control_scheme", value);
		}
	}
	
	public static int resolutionIndex
	{
		get
		{
			if (mResolutionIndex < 0)
			{
				// The saved index is capped by highestSupportedResolution. With the default of 1
				// and a display that fits 4 rows, the index stays 1 (1280x720).
				mResolutionIndex = Mathf.Min(PlayerPrefs.GetInt("resolution_index", 1), highestSupportedResolution);
			}
			
			return mResolutionIndex;
		}
		
		set
		{
			mResolutionIndex = value;
			PlayerPrefs.SetInt("resolution_index", value);
		}
	}

	public static bool fullscreen
	{
		get
		{
			if (mFullscreen < 0)
			{
				mFullscreen = PlayerPrefs.GetInt("fullscreen", 0);
			}
			
			// Stored as an int, and any positive value reads as true.
			return mFullscreen > 0;
		}
		
		set
		{
			mFullscreen = value ? 1 : 0;
			PlayerPrefs.SetInt("fullscreen", mFullscreen);
		}
	}

	/// <summary>
	/// Takes the snapshot before the UI is bound so Cancel has values to restore. A toggle's tick
	/// is shown only when its saved value equals its trueValue. On touch builds the control-scheme
	/// root is hidden, and the resolution and scheme displays are not refreshed.
	/// </summary>
	private void Start()
	{
		mStoredMusicVolume = GlobalSettings.musicVolume;
		mStoredSfxVolume = GlobalSettings.sfxVolume;
		mStoredLanguage = Localization2.language;
		mStoredToggle = new int[toggles.Length];
		for (int i = 0; i < toggles.Length; ++i)
		{
			mStoredToggle[i] = PlayerPrefs.GetInt(toggles[i].key, toggles[i].dft);
			toggles[i].tick.enabled = (mStoredToggle[i] == toggles[i].trueValue);
		}
		mStoredControlScheme = GlobalSettings.controlScheme;
		mStoredResolution = GlobalSettings.resolutionIndex;
		mStoredFullscreen = GlobalSettings.fullscreen;
		musicSlider.value = GlobalSettings.musicVolume;
		sfxSlider.value = GlobalSettings.sfxVolume;
		RefreshLanguageStatus();
		if (Defines.TouchControl)
		{
			controlSchemeRoot.SetActive(false);
		}
		else
		{
			RefreshResolutionSettings();
			RefreshControlSchemeSettings();
		}

		TransitionIn();

		if (Defines.AgencyVersion)
		{
			foreach (var it in agencyHidden)
			{
				it.SetActive(false);
			}
		}
	}

	public void OnButtonOK()
	{
		PlayerPrefs.SetFloat("music_volume", GlobalSettings.musicVolume);
		PlayerPrefs.SetFloat("sfx_volume", GlobalSettings.sfxVolume);
		PlayerPrefs.SetString("language", Localization2.language);
		
		for (int i = 0; i < toggles.Length; ++i)
		{
			// Each tick's on/off state is turned back into the toggle's own trueValue or
			// falseValue before it is saved.
			int val = toggles[i].tick.enabled ? toggles[i].trueValue : toggles[i].falseValue;
			PlayerPrefs.SetInt(toggles[i].key, val);
		}

		// The cached resolution index and fullscreen flag are applied here; the prev, next and
		// fullscreen buttons only change those values.
		Screen.SetResolution(supportedResolutions[GlobalSettings.resolutionIndex, 0], supportedResolutions[GlobalSettings.resolutionIndex, 1], fullscreen);
		Remove();
	}

	/// <summary>
	/// Restores every snapshot through the setters so the mixer and PlayerPrefs match the values
	/// that were in place before. Toggles need no restore, because only their ticks changed and
	/// nothing was saved. The font is reloaded after the language is set back.
	/// </summary>
	public void OnButtonCancel()
	{
		GlobalSettings.musicVolume = mStoredMusicVolume;
		GlobalSettings.sfxVolume = mStoredSfxVolume;
		GlobalSettings.controlScheme = mStoredControlScheme;
		Localization2.language = mStoredLanguage;
		Localization2.LoadFont();
		GlobalSettings.resolutionIndex = mStoredResolution;
		GlobalSettings.fullscreen = mStoredFullscreen;
		Remove();
	}

	public void OnSliderMusicVolume(float value)
	{
		GlobalSettings.musicVolume = value;
	}

	public void OnSliderSfxVolume(float value)
	{
		GlobalSettings.sfxVolume = value;
	}

	public void OnButtonPrevResolution()
	{
		// Clamps to the first row, so pressing prev at index 0 keeps it at 0.
		GlobalSettings.resolutionIndex = Mathf.Max(0, resolutionIndex - 1);
		RefreshResolutionSettings();
	}

	public void OnButtonNextResolution()
	{
		// Clamps to the last row (index 4), so pressing next at the largest resolution does
		// nothing.
		GlobalSettings.resolutionIndex = Mathf.Min(supportedResolutions.Length / 2 - 1, resolutionIndex + 1);
		RefreshResolutionSettings();
	}

	public void OnButtonFullscreen()
	{
		fullscreen = !fullscreen;
		RefreshResolutionSettings();
	}

	/// <summary>
	/// UIButton2.current tells which button fired. The matching entry switches the language,
	/// reloads the font, moves the ticks and raises OnChangeLanguage.
	/// </summary>
	public void OnButtonLanguage()
	{
		for (int i = 0; i < languages.Length; ++i)
		{
			if (UIButton2.current == languages[i].button)
			{
				Localization2.language = languages[i].language;
				Localization2.LoadFont();
				RefreshLanguageStatus();
				Events.Invoke(EventEnum.OnChangeLanguage);
			}
		}
	}

	public void OnButtonControlScheme()
	{
		for (int i = 0; i < controlSchemes.Length; ++i)
		{
			if (UIButton2.current == controlSchemes[i].button)
			{
				// The scheme value saved is the button's position in controlSchemes.
				controlScheme = i;
				RefreshControlSchemeSettings();
			}
		}
	}

	public void OnButtonQuit()
	{
		GameExit.Invoke();
	}

	private void RefreshResolutionSettings()
	{
		resolutionLabel.text = GameUtility.Bold(string.Format("{0} x {1}", supportedResolutions[GlobalSettings.resolutionIndex, 0].ToString(), supportedResolutions[GlobalSettings.resolutionIndex, 1].ToString()));
		// The widget's enabled state serves as the fullscreen indicator.
		fullscreenToggle.enabled = fullscreen;
	}

	private void RefreshLanguageStatus()
	{
		string currentLanguage = Localization2.language;
		for (int i = 0; i < languages.Length; ++i)
		{
			languages[i].tick.enabled = (languages[i].language == currentLanguage);
		}
	}

	private void RefreshControlSchemeSettings()
	{
		for (int n = 0; n < controlSchemes.Length; ++n)
		{
			controlSchemes[n].tick.enabled = (n == controlScheme);
		}
	}

	protected override void TransitionIn()
	{
		UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, 0.7f);
		UIAnimation.DropIn(window.gameObject);
	}

	protected override void TransitionOut()
	{
		UIAnimation.FadeOutIfNecessary(mask.gameObject, false, 0.2f);
		UIAnimation.DropOut(window.gameObject);
		// Waits 0.2 seconds, the same length as the mask fade-out, before destroying the object
		// and unloading the scene.
		gameObject.DelayedExecute(0.2f, DumpScene);
	}

	private void DumpScene()
	{
		DestroyImmediate(gameObject);
		SceneManager.UnloadSceneAsync("Settings");
	}

	public void OnToggle()
	{
		for (int i = 0; i < toggles.Length; ++i)
		{
			if (toggles[i].button == UIButton2.current)
			{
				toggles[i].tick.enabled = !toggles[i].tick.enabled;
			}
		}
	}

	public static void LoadPreferences()
	{
		// Assigning each volume to itself runs the getter, which loads it from PlayerPrefs, and
		// then the setter, which pushes it to the mixer.
		GlobalSettings.musicVolume = GlobalSettings.musicVolume;
		GlobalSettings.sfxVolume = GlobalSettings.sfxVolume;
	
		// The "empty" default marks a language that was never saved, and in that case the system
		// language chooses Chinese, Russian or English.
		string lang = PlayerPrefs.GetString("language", "empty");
		if (lang == "empty")
		{
			SystemLanguage systemLanguage = Application.systemLanguage;
			switch (systemLanguage)
			{
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.Chinese:
				lang = "Chinese";
				break;
			case SystemLanguage.Russian:
				lang = "Russian";
				break;
			default:
				lang = "English";
				break;
			}
		}

		Localization2.language = lang;
		Localization2.LoadFont();

		Screen.SetResolution(supportedResolutions[GlobalSettings.resolutionIndex, 0], supportedResolutions[GlobalSettings.resolutionIndex, 1], fullscreen);
	}

	public static void ShowPanel()
	{
		SceneManager.LoadScene("Settings", LoadSceneMode.Additive);
	}

	/// <summary>
	/// Maps a clamped 0 to 1 slider value onto the mixer value with a quadratic curve. A value of 0
	/// gives -80, 0.5 gives -12.5, 0.8 gives 6.4 and 1 gives 10. The curve flattens as it nears 1,
	/// so most of the change happens in the lower part of the slider.
	/// </summary>
	private static float UniformValueToVolume(float value)
	{
		value = Mathf.Clamp01(value);
		return value * value * -90.0f + value * 180.0f - 80.0f;
	}
}
