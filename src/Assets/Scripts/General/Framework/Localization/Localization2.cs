/*
 * Keeps a static key-to-text table for the current language, filled from key=value text assets in
 * the localization bundle: first the language file, then one with "2" appended to its name. Get
 * loads the table on demand, setting language reloads it, and each load broadcasts OnLocalize to
 * the UI. LoadFont and UnloadFont point the medium and numerical NGUI fonts at bundle fonts, or
 * back at the dynamic font.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using UnityEngine;

// This instance gets added to the game object
public class Localization2 : MonoBehaviour
{
    // Dictionary of loaded language data
    static Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Set only in play mode, so outside play mode Get reloads the table on each call.
    /// </summary>
    static bool mLoaded = false;
    const string DefaultLanguage = "Chinese";
    static string mLanguage = "Chinese";

    // Singleton instance
    static Localization2 mInstance = null;

    // Language property
    static public string language
    {
        get
        {
            return mLanguage;
        }
        set
        {
            if (mLanguage != value)
            {
                mLanguage = value;
            }
            // Runs even when the value is unchanged, so assigning the same language reloads the
            // table.
            Load();
        }
    }
    void OnDestroy()
    {
        // Returns to the default language and the dynamic-font replacements, then reloads so the
        // table matches.
        mLanguage = DefaultLanguage;
        UnloadFont();
        Load();

        mInstance = null;
    }

    // Localize the specified text
    static public string Get(string key)
    {
        if (!Application.isPlaying)
        {
            Load();
        }
        else if (!mLoaded)
        {
            Load();
        }

        string s;
        // The key is lower-cased for the lookup; a missing key gives an empty string and a
        // warning.
        if (!mDictionary.TryGetValue(key.ToLower(), out s))
        {
            s = string.Empty;
            Debug.LogWarning(string.Format("Locaization2.Get(), invalid key '{0}' for {1}.", key, language));
        }

        return s;
    }

    // 粗体
    static public string GetBold(string key)
    {
        string s = Get(key);
        if (s != null)
        {
            s = GameUtility.Bold(s);
        }
        return s;
    }

    // 斜体
    static public string GetItalic(string key)
    {
        string s = Get(key);
        if (s != null)
        {
            s = GameUtility.Italic(s);
        }
        return s;
    }

    static public string GetBoldAndItalic(string key)
    {
        string s = Get(key);
        if (s != null)
        {
            s = GameUtility.Bold(s);
        }
        if (s != null)
        {
            s = GameUtility.Italic(s);
        }
        return s;
    }

    static void UnloadFont()
    {
        UIFont fontDynamic = (Resources.Load("Fonts/FontDynamic") as GameObject).GetComponent<UIFont>();
        UIFont midFont = (Resources.Load("Fonts/FontMedium") as GameObject).GetComponent<UIFont>();
        UIFont numFont = (Resources.Load("Fonts/FontNumerical") as GameObject).GetComponent<UIFont>();

        midFont.replacement = fontDynamic;
        numFont.replacement = fontDynamic;
    }

    static public void LoadFont()
    {
        if (!Application.isPlaying) return;

        UIFont medFont = (Resources.Load("Fonts/FontMedium") as GameObject).GetComponent<UIFont>();
        string path = string.Empty;
        // The comparisons ignore case; Chinese and English both use the default-language font
        // prefab, and Russian uses its own.
        if (string.Compare(DefaultLanguage, mLanguage, true) == 0)
        {
            path = DefaultLanguage;
        }
        else if (string.Compare("English", mLanguage, true) == 0)
        {
            path = DefaultLanguage;
        }
        else if (string.Compare("Russian", mLanguage, true) == 0)
        {
            path = "Russian";
        }
        GameObject medFontPrefab = ABM.Load<GameObject>("fonts", path);
        UIFont replacement = medFontPrefab.GetComponent<UIFont>();
        medFont.replacement = replacement;

        UIFont numFont = (Resources.Load("Fonts/FontNumerical") as GameObject).GetComponent<UIFont>();
        GameObject numFontPrefab = ABM.Load<GameObject>("fonts", "Numerical");
        UIFont numFontReplacement = numFontPrefab.GetComponent<UIFont>();
        numFont.replacement = numFontReplacement;
    }

    // Load the language data and populate the mDictionary list
    static void Load()
    {
        if (!mInstance && Application.isPlaying)
        {
            GameObject go = new GameObject("_Localization", new System.Type[] { typeof(Localization2) });
            mInstance = go.GetComponent<Localization2>();
            // Keeps the singleton across scene loads; outside play mode no object is made.
            DontDestroyOnLoad(go);
        }

        // Cleared first so that keys of the previous language do not remain.
        mDictionary.Clear();

        if (Application.isPlaying)
        {
            mLoaded = true;
        }
        TextAsset asset = ABM.Load<TextAsset>("localization", mLanguage);
        if (asset != null)
        {
            Parse(asset.text);
        }
        // Parsed into the same table; a key already read from the first file logs a duplicate
        // error, and the first value is kept.
        TextAsset asset2 = ABM.Load<TextAsset>("localization", mLanguage + "2");
        if (asset2 != null)
        {
            Parse(asset2.text);
        }

        // Broadcast a notification to all widgets
        UIRoot.Broadcast("OnLocalize");
    }

    static void Parse(string file)
    {
        StringReader reader = new StringReader(file);
        char[] separator = new char[] { '=' };

        while (true)
        {
            string line = reader.ReadLine();
            if (line == null) break;
            // Splits at the first '=' only, so "title = A = B" gives key "title" and value "A =
            // B"; a line without '=', or with an empty side, yields one part and is skipped.
            string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 2)
            {
                string key = split[0].Trim();
                if (mDictionary.ContainsKey(key))
                {
                    Debug.LogError("Localization: duplicated key '" + key + "' in " + mLanguage);
                }
                else
                {
                    // Each literal backslash-n in the file becomes a real line break.
                    string val = split[1].Trim().Replace("\\n", "\n");
                    mDictionary.Add(key, val);
                }
            }
        }
        reader.Close();
    }
}
