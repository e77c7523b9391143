/*
 * Edits company settings. Show loads the current brief into the level field, intro input and
 * approval toggle; OnChange keeps the level field a capped digit string; and OnBtnSave validates
 * the fields before sending them with ServerUtils.CompanyRequestSetting.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class CompanySetting : MonoBehaviour
{
    [SerializeField]
    UIInput mLevel;
    [SerializeField]
    UIInput mIntro;
    [SerializeField]
    UISprite mCheckBg;
    [SerializeField]
    UISprite mCheckDecal;

    /// <summary>
    /// Approval toggle state, loaded from brief.mNeedCheck and flipped by OnToggleCheckClick.
    /// </summary>
    bool mChecked = false;

    #region button event handlers
    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    public void OnToggleCheckClick()
    {
        mChecked = !mChecked;

        RefreshToggle();
    }
    #endregion

    void Refresh()
    {
        var brief = LocalCompany.Instance.Brief;

        mIntro.value = brief.mIntro;
        mLevel.value = brief.mLimit.ToString();
        mChecked = brief.mNeedCheck;

        RefreshToggle();
    }

    /// <summary>
    /// Slides the decal to x = -75 when checked or 75 when not, as a 0.1 tween that keeps y and z,
    /// and swaps the background sprite. The checked state uses company_check_off.
    /// </summary>
    void RefreshToggle()
    {
        Vector3 pos = mCheckDecal.transform.localPosition;
        pos.x = mChecked ? -75 : 75;

        mCheckDecal.gameObject.Begin(
            () => { return mCheckDecal.transform.localPosition; },
            x => { mCheckDecal.transform.localPosition = x; },
            pos, 0.1f);

        mCheckBg.spriteName = mChecked ? "company_check_off" : "company_check_on";
    }

    /// <summary>
    /// The limit has to parse as a short, and the intro has to differ from the input's default text
    /// and pass both the censor and the invalid-string pattern.
    /// </summary>
    public void OnBtnSave()
    {
        short limit;
        if (!short.TryParse(mLevel.value, out limit))
        {
            Popup.Show(Localization2.Get("company_level_invalid"));
            return;
        }

        if (mIntro.value == mIntro.defaultText)
        {
            Popup.Show(Localization2.Get("company_desc_invalid"));
            return;
        }

        if (Censorship.ContainsCensoredWord(mIntro.value) ||
            Regex.IsMatch(mIntro.value, Defines.InvalidStringPattern))
        {
            Popup.Show(Localization2.GetBold("username_censored"));
            return;
        }

        ServerUtils.CompanyRequestSetting(mChecked, limit, mIntro.value);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnChange()
    {
        // Only digits.
        int first = -1;
        // Keeps only the leading run of digits. For 12a3 the loop stops at a with first = 1, so
        // the value becomes 12. A value starting with a non-digit leaves first at -1, is cut to
        // empty, and is then set to 1.
        int i;
        for (i = 0; i < mLevel.value.Length; ++i)
        {
            if (char.IsDigit(mLevel.value[i]))
            {
                first = i;
            }
            else
            {
                break;
            }
        }

        if (first != mLevel.value.Length - 1)
        {
            mLevel.value = mLevel.value.Substring(0, first + 1);
        }

        if (mLevel.value.Length <= 0)
        {
            mLevel.value = "1";
            return;
        }

        // Values above Defines.CompanyMaxLevelLimit are capped. A digit run too large for int
        // fails to parse, leaves lvl at 0 and is not capped here; OnBtnSave then rejects it
        // because it cannot parse as a short.
        int lvl;
        int.TryParse(mLevel.value, out lvl);
        if (lvl > Defines.CompanyMaxLevelLimit)
        {
            mLevel.value = Defines.CompanyMaxLevelLimit.ToString();
        }
    }
}
