/*
 * Keeps the account panel's name, rank, avatar, VIP level and level/experience bar in step with
 * LocalAccount.Data through subscribed events. mLevel and mExperience hold the values the bar last
 * represented, so an experience change can be animated by RollExperience as a coroutine from those
 * values to the new ones. If the change arrives while the object is inactive, bPlayRolling defers
 * the roll to the next OnEnable; otherwise OnEnable sets the bar directly.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面左上のアカウント情報
/// </summary>
public class AccountInfo : MonoBehaviour
{
	public UILabel username;
	public RankIcon rankIcon;
	public UISprite headIcon;
	public UILabel vipRank;
	public UILabel level;
	public UIProgressBar expProgress;
	public UISprite blueVIPIcon;

	/// <summary>
	/// Level and experience the bar last represented; they are the start point of the next roll and
	/// are replaced as soon as a roll is queued.
	/// </summary>
	short mLevel;
	long mExperience;
	/// <summary>
	/// Set when an experience event arrives while inactive, so the next OnEnable plays the roll
	/// instead of jumping to the new values.
	/// </summary>
	bool bPlayRolling = false;
	
	void Start()
	{
		Events.Subscribe(EventEnum.VIPUpdate, OnVIPUpdate);
		Events.Subscribe<short, short>(EventEnum.ExperienceUpdate, OnExperenceUpdate);
		Events.Subscribe<ushort>(EventEnum.Rename, OnRename);
		Events.Subscribe(EventEnum.AvatarUpdate, OnAvatarUpdate);
		if(LocalAccount.Data != null)
		{
			mLevel = LocalAccount.Data.mLevel;
			mExperience = LocalAccount.Data.mExperience;
		}
	}
	
	void OnEnable()
	{
		username.text = GameUtility.Bold(LocalAccount.Data.mName);
        blueVIPIcon.spriteName = GameUtility.GetBlueVipSprite(LocalQQHall.Instance.BlueVIPInfo);
        if (LocalQQHall.Instance.BlueVIPInfo.IsVipValid())
        {
            blueVIPIcon.MakePixelPerfect();
        }
        else
        {
            // Zero width hides the icon when the VIP status is not valid; MakePixelPerfect above
            // gives it its native size otherwise.
            blueVIPIcon.width = 0;
        }
		rankIcon.Set(LocalStatistics.rank);
		headIcon.spriteName = LocalAccount.Data.mAvatar.ToString();

		if(bPlayRolling)
		{
			//経験値表示に変化がある場合は同期させる
			if(mLevel != LocalAccount.Data.mLevel || mExperience != LocalAccount.Data.mExperience)
			{
				//前回の演出を中止する
				if( Coroutines.Busy(gameObject) )
				{
					Coroutines.Clear(gameObject, false);
				}
				// The roll receives the old cached values as arguments, which is why the cache can
				// be replaced right after queuing it.
				Coroutines.Append(gameObject, RollExperience(mLevel, mExperience), "RollExperience");

				//現在の値を更新するしておく 表示しているばかりに
				mLevel = LocalAccount.Data.mLevel;
				mExperience = LocalAccount.Data.mExperience;
			}
			bPlayRolling = false;

		}
		else
		{
			SetLevelBar(LocalAccount.Data.mLevel, LocalAccount.Data.mExperience);
			mLevel = LocalAccount.Data.mLevel;
			mExperience = LocalAccount.Data.mExperience;
		}
		OnVIPUpdate();
	}

	/// <summary>
	/// レベルアップ経験値からの経験値ロール
	/// </summary>
	IEnumerable RollExperience(short startLevel, long startExp)
	{
		//演出中は情報更新を取りこぼさないように一時的に保持する
		SetLevelBar(startLevel, startExp);

		//今回の遷移元から加算された総経験値
		long totalExp = 0;
		
		// Adds the experience each passed level needs, so this expects a table row for every level
		// from startLevel up to one below the current level. Example: from level 3 with 40 exp,
		// with level 3 needing 100 and the account now at level 4 with 30 exp, the total is 100 +
		// (30 - 40) = 90.
		for (short tempLevel = startLevel; tempLevel < LocalAccount.Data.mLevel; ++tempLevel)
		{
			UserUpgradeTable.Data levelData = UserUpgradeTable.Get(tempLevel);
			totalExp += levelData.mExp;
		}

		totalExp += LocalAccount.Data.mExperience - startExp;

		float progressExp = 0;
		{
			float targetExp = totalExp;
			
			while (progressExp < targetExp - 0.5f)
			{
				// Each frame covers a fraction of the remaining distance, so the count eases out;
				// Lerp clamps its factor to 1, so a long frame jumps straight to the target.
				progressExp = Mathf.Lerp(progressExp, targetExp, Time.deltaTime * 4);
				long lProgressExp = (long)progressExp;
				if(lProgressExp > totalExp)
				{
					lProgressExp = totalExp;
				}
				
				// Rebuilds the level from the start each frame: with the numbers above, progress
				// 70 gives 110 exp at level 3, which passes its 100 and shows level 4 with 10.
				short tempLevel = startLevel; 
				long tempExp = startExp + lProgressExp;
				
				UserUpgradeTable.Data levelData = UserUpgradeTable.Get(tempLevel);
				while (levelData != null && tempExp >= levelData.mExp)
				{
					++tempLevel;
					tempExp -= levelData.mExp;
					levelData = UserUpgradeTable.Get(tempLevel);
				}

				// Running past the last table row stops the animation; the SetLevelBar after the
				// loop still shows the real level and experience.
				if(levelData == null)
				{
					break;
				}
				SetLevelBar(tempLevel, tempExp);

				yield return 0;
			}
		}
		SetLevelBar(LocalAccount.Data.mLevel, LocalAccount.Data.mExperience);

		yield return 0;
	}
	
	void OnVIPUpdate()
	{
		// The label is the localized "vip" text followed by the VIP level number.
		vipRank.text = Localization2.Get("vip") + LocalAccount.GetVipLv().ToString();
	}
	
	void OnExperenceUpdate(short oldLevel, short curLevel)
	{
		if(gameObject.activeSelf)
		{
			//前回の演出を中止する
			if( Coroutines.Busy(gameObject) )
			{
				Coroutines.Clear(gameObject, false);
			}
			Coroutines.Append(gameObject, RollExperience(mLevel, mExperience), "RollExperience");

			//現在の値を更新するしておく 表示しているばかりに
			mLevel = LocalAccount.Data.mLevel;
			mExperience = LocalAccount.Data.mExperience;
			bPlayRolling = false;
		}
		else
		{
			bPlayRolling = true;
		}
	}
	
	void SetLevelBar(short lvl, long exp)
	{
		level.text = "LV." + lvl.ToString();
		
		UserUpgradeTable.Data levelData = UserUpgradeTable.Get(lvl);
		if (levelData != null)
		{
			// Shows the fraction of the level's requirement, clamped to 0–1; a level with no table
			// row shows an empty bar.
			expProgress.value = Mathf.Clamp01((float)exp / levelData.mExp);
		}
		else
		{
			expProgress.value = 0;
		}
	}
	
	void OnRename(ushort res)
	{
		username.text = GameUtility.Bold(LocalAccount.Data.mName);
	}

	void OnAvatarUpdate()
	{
		headIcon.spriteName = LocalAccount.Data.mAvatar.ToString();
	}
}
