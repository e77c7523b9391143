/*
 * Toggles and persists a "no hint" flag in PlayerPrefs together with the time it was set, so the
 * flag only counts on the same day.
 */
using UnityEngine;

public class SevenDayNoHintBtn : MonoBehaviour
{
	public UISprite pNoHintSprite;

	public void Setup()
	{
		pNoHintSprite.gameObject.SetActive(IsNoHint());
	}

	public void Refresh()
	{
		bool isNoHint = !IsNoHint();
		pNoHintSprite.gameObject.SetActive(isNoHint);

		long time = Timer.sysTime;
        PlayerPrefs.SetString(SevenDayLoginPanel.mTimeStampKey, time.ToString());
		int isNoHintTemp = isNoHint ? 1 : 0;
        PlayerPrefs.SetInt(SevenDayLoginPanel.mIsNoHintKey, isNoHintTemp);

        PlayerPrefs.Save();
	}

	/// <summary>
	/// True only when both keys exist, the stored timestamp falls on the same day as Timer.sysTime,
	/// and the stored int is nonzero. Any other case, including the next day, gives false.
	/// </summary>
	bool IsNoHint()
	{
		bool isNoHint = false;

        if (PlayerPrefs.HasKey(SevenDayLoginPanel.mTimeStampKey)
            && PlayerPrefs.HasKey(SevenDayLoginPanel.mIsNoHintKey))
		{
            string saveTime = PlayerPrefs.GetString(SevenDayLoginPanel.mTimeStampKey);
			long time = long.Parse(saveTime);
			bool isSameDay = GameUtility.IsSameDay(Timer.sysTime, time);
			if(isSameDay)
			{
                isNoHint = !(0 == PlayerPrefs.GetInt(SevenDayLoginPanel.mIsNoHintKey));
			}
			else
			{
				isNoHint = false;
			}
		}
		else
		{
			isNoHint = false;
		}

		return isNoHint;
	}
}
