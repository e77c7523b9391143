/*
 * Fills a reward slot from a DataStructure.Reward. A null reward empties the slot and dims its
 * background to 0.4. Otherwise each type picks one visual: an atlas sprite (currencies, chests,
 * activity, mastery), a texture bound through ABM (staff, tank, exterior, trial card), or, for
 * tanks when one is assigned, the TankShowcasing. Only the matching widget is then left visible,
 * and the label and border are set. GetSprite maps the sprite-based types to atlas names, and
 * SetSpriteDirectly overrides the slot with any sprite name.
 */
using UnityEngine;

public class RewardItem : MonoBehaviour
{
    public UIWidget background;
    public UISprite border;
    public UISprite sprite;
    public UITexture image;
    public UILabel nameLabel;
    public TankShowcasing tankShowcasing;
    public UISprite trialFlag;

	public void SetMailReward(DataStructure.Reward data)
	{
		// Each optional widget is null-checked, so a slot missing some of them still works.
		if(data == null)
		{
            if (null != image)
            {
                image.gameObject.SetActive(false);
            }
            if (null != sprite)
            {
			    sprite.gameObject.SetActive(false);
            }
            if (null != nameLabel)
            {
			    nameLabel.text = string.Empty;
            }
            if (null != background)
            {
                background.alpha = 0.4f;
            }
            if (null != trialFlag)
            {
                trialFlag.gameObject.SetActive(false);
            }
		}
		else
		{
            string spriteName = string.Empty;
            // Default label, e.g. mLongParam 500 gives "X500"; Staff replaces it with the staff
            // name and TrialCard appends a localized days suffix.
            string nameLable = string.Format("X{0}", data.mLongParam);

            // Set only when a texture was actually bound; at the end it decides whether the image
            // is shown.
            bool isRewardTexture = false;

            if (null != image)
            {
                // Drops any texture left from an earlier call before a new one may be bound.
                image.mainTexture = null;
            }
            if (null != border)
            {
                // Base border; Staff switches to the variant for its rating and a Tank without a
                // showcase switches to variant 4.
                border.spriteName = @"lobby1_reward_border_0";
            }

            // Types not listed here leave spriteName empty and isRewardTexture false, so sprite
            // and image both end hidden.
            switch (data.mType)
            {
                case RewardType.Diamond:
                case RewardType.Gold:
                case RewardType.Ticket:
                case RewardType.Experience:
                case RewardType.Chest:
                case RewardType.Activity:
                    spriteName = GetSprite(data);
                    break;
                case RewardType.Staff:
                    {
                        StaffTable.Data staff = StaffTable.Get(data.mShortParam);
                        if (null != staff)
                        {
                            ABM.Bind("ui/icon/staff", "m_" + staff.mNameId, image);
                            isRewardTexture = true;
                        }

                        if (null != border && null != staff)
                        {
                            border.spriteName = @"lobby1_reward_border_" + staff.mRating;
                        }
                        if (null != image)
                        {
                            // Keeps a 226:120 aspect, e.g. height 120 gives width 226 (integer
                            // division). The uvRect shows the middle 53% of the texture, trimming
                            // 23.5% on each side, and the 0.53 x-scale shrinks the widget to
                            // match, about 120 wide.
                            image.width = (image.height * 226) / 120;
                            image.transform.localScale = new Vector3(0.53f, 1.0f, 1.0f);
                            image.uvRect = new Rect(0.235f, 0.0f, 0.53f, 1.0f);
                        }
                    }
                    break;
                case RewardType.Tank:
                    {
                        if (null != tankShowcasing)
                        {
                            // The showcase renders the tank, so isRewardTexture stays false and
                            // the image is hidden below.
                            tankShowcasing.Setup();
                            tankShowcasing.RefreshByKind(data.mShortParam);
                        }
                        else
                        {
                            if (null != border)
                            {
                                border.spriteName = @"lobby1_reward_border_4";
                            }
                            TankTable.Data tank = TankTable.Get(data.mShortParam);
                            if (null != tank)
                            {
                                ABM.Bind("ui/icon/tank", tank.mNameKey, image);
                                isRewardTexture = true;
                            }
                            if (null != image)
                            {
                                // Keeps a 256:168 aspect, e.g. height 168 gives 256. The uvRect
                                // keeps the span from 0.29 to 0.946 of the texture, and the 0.656
                                // x-scale brings the widget back to about 168 wide.
                                image.width = (image.height * 256) / 168;
                                image.transform.localScale = new Vector3(0.656f, 1.0f, 1.0f);
                                image.uvRect = new Rect(0.29f, 0.0f, 0.656f, 1.0f);
                            }
                        }
                    }
                    break;
                case RewardType.Exterior:
                    {
                        ExteriorTable.Data exterior = ExteriorTable.Get(data.mShortParam);
                        // Unlike Tank, the exterior's image layout is applied only when its table
                        // entry exists.
                        if (null != exterior)
                        {
                            if (null != image)
                            {
                                ABM.Bind("ui/icon/tank", exterior.mNameKey, image);
                                image.width = (image.height * 256) / 168;
                                image.transform.localScale = new Vector3(0.656f, 1.0f, 1.0f);
                                image.uvRect = new Rect(0.29f, 0.0f, 0.656f, 1.0f);
                            }
                            isRewardTexture = true;
                        }
                    }
                    break;
                case RewardType.TrialCard:
                    {
                        TankTable.Data tank = TankTable.Get(data.mShortParam);
                        if (null != tank)
                        {
                            ABM.Bind("ui/icon/tank", tank.mNameKey, image);
                            isRewardTexture = true;
                        }
                        if (null != image)
                        {
                            image.width = (image.height * 256) / 168;
                            image.transform.localScale = new Vector3(0.656f, 1.0f, 1.0f);
                            image.uvRect = new Rect(0.29f, 0.0f, 0.656f, 1.0f);
                        }
                    }
                    break;
                case RewardType.Mastery:
                    {
                        TankTable.Data tank = TankTable.Get(data.mShortParam);
                        if (null != tank)
                        {
                            // Mastery uses one fixed sprite, and only when the tank id is found in
                            // TankTable.
                            spriteName = "MasteryIcon";
                        }
                    }
                    break;
            }

            sprite.spriteName = spriteName;
            // The sprite is shown only when some case set a name.
            sprite.gameObject.SetActive(string.Empty != spriteName);
            if (null != image)
            {
                image.gameObject.SetActive(isRewardTexture);
            }
            if (null != tankShowcasing)
            {
                // The showcase is visible only for Tank rewards, whatever else was set.
                tankShowcasing.gameObject.SetActive(RewardType.Tank == data.mType);
            }
            if (null != trialFlag)
            {
                trialFlag.gameObject.SetActive(RewardType.TrialCard == data.mType);
            }
            if (null != nameLabel)
            {
                if (data.mType == RewardType.Staff)
                {
                    StaffTable.Data staff = StaffTable.Get(data.mShortParam);
                    // Falls back to the "X" amount label when the staff id is not found.
                    nameLabel.text = null != staff ? Localization2.Get(staff.mNameId) : nameLable;
                }
                else
                {
                    nameLabel.text = nameLable;
                }
                if (data.mType == RewardType.TrialCard)
                {
                    // e.g. "X3" followed by the localized days suffix.
                    nameLabel.text += Localization2.Get("days_abbrev");
                }
            }

            if (null != background)
            {
                // Restores full opacity after an earlier null reward dimmed the background.
                background.alpha = 1.0f;
            }
		}
	}
	
	/// <summary>
	/// Overrides the slot with a given atlas sprite and hides the image and showcase. Label, border
	/// and trial flag are left as they were, and nothing happens without a sprite widget.
	/// </summary>
	public void SetSpriteDirectly(string spriteName)
	{
		if(null == sprite)
		{
			return;
		}
		if(null != image)
		{
			image.gameObject.SetActive(false);
		}
		if(null != tankShowcasing)
		{
			tankShowcasing.gameObject.SetActive(false);
		}
		sprite.gameObject.SetActive(true);
		sprite.spriteName = spriteName;
	}
	
	public static string GetSprite(RewardType _rewardType, short shortParam)
	{
		string ret = string.Empty;
		if(_rewardType == RewardType.Gold)
		{
			ret = @"icon_gold";
		}
		else if(_rewardType == RewardType.Diamond)
		{
			ret = @"icon_diamond";
		}
		else if(_rewardType == RewardType.Experience)
		{
			ret = @"icon_experience";
		}
		else if(_rewardType == RewardType.Chest)
		{
			// Chest sprites are numbered by shortParam, e.g. 3 gives "icon_chest_3"; types not
			// handled here return an empty string.
			ret = "icon_chest_" + shortParam;
		}
        else if (_rewardType == RewardType.Ticket)
        {
            ret = @"icon_ticket";
        }
        else if (_rewardType == RewardType.Activity)
        {
            ret = @"icon_activity";
        }
		return ret;
	}
	
	public static string GetSprite(DataStructure.Reward reward)
	{
		// A null reward yields an empty name instead of throwing.
		if(null == reward)
		{
			return string.Empty;
		}
		return GetSprite(reward.mType, reward.mShortParam);
	}
}
