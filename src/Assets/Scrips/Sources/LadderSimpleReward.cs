/*
 * Shows a gold or diamond reward as an icon and an "X" count, e.g. 500 reads "X500". Any other
 * type dims the background to alpha 100, hides the icon and texture and blanks the count.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Parameters;

public class LadderSimpleReward : MonoBehaviour
{
	public UISprite		icon;
	public UITexture	texture;
	public UIWidget		background;
	public UILabel		count;
	
	RewardType 			mType;
	long				mRewardCount;
	
	public void SetData(RewardType _type, long _count)
	{
		mType = _type;
		mRewardCount = _count;
		
		bool valid = true;
		string spriteName = string.Empty;
		string countStr = string.Format("X{0}", _count);
		
		if(texture != null)
		{
			// Cleared on each call, so no texture from an earlier reward carries over.
			texture.mainTexture = null;
		}
		
		switch(mType)
		{
		case RewardType.Gold:
			spriteName = "icon_gold";
			break;
		case RewardType.Diamond:
			spriteName = "icon_diamond";
			break;
		default:
			valid = false;
			break;
		}
		
		if(valid)
		{
			icon.spriteName = spriteName;
			icon.gameObject.SetActive(string.Empty != spriteName);
			
			if(texture != null)
			{
				texture.gameObject.SetActive(null != texture.mainTexture);
			}
			
            count.text = countStr;

            if (null != background)
            {
                // Full opacity undoes the dimming left by an earlier invalid call.
                background.color = new Color32(255, 255, 255, 255);
            }
		}
		else
		{
			if (null != background)
			{
				background.color = new Color32(255, 255, 255, 100);
			}

            if (null != icon)
			{
				icon.gameObject.SetActive(false);
			}
			
			if(null != texture)
			{
				texture.gameObject.SetActive(false);
			}

			count.text = string.Empty;
		}
	}
}
