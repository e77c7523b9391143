/*
 * One player's row on the loading screen. Setup fills the name, avatar and vip label, and colours
 * the local row with selfColor and other rows with loadingColor. SetProgression shows a
 * percentage, for example 0.456 as 46%. Once a value exceeds 0.99, later updates are ignored and
 * non-local rows switch to loadedColor.
 */
using UnityEngine;

public class PregameTag : MonoBehaviour
{	
    public UILabel blueVip;
    public UILabel username;
    public UILabel progress;
    public UISprite avatar;
    public Color32 selfColor;
    public Color32 loadingColor;
    public Color32 loadedColor;

    private bool mLoaded;
    private bool mSelf;

    public void Setup(DataStructure.GamePlayer player)
    {
		mSelf = player.mAccountID == LocalAccount.Data.mAccountID;

		username.text = GameUtility.Bold(player.mName);
		avatar.spriteName = player.mAvatar.ToString();
		
		Color32 c = mSelf ? selfColor : loadingColor;
		
		username.color = progress.color = c;
		blueVip.text = GameUtility.GetBlueVipSpriteName(player.mBlueVip);
    }
	
	public void SetProgression(float progression)
	{
		if(mLoaded)
		{
			return;
		}
        
		progress.text = progression.ToString("0%");
		mLoaded = progression > 0.99f;

		if(mLoaded && !mSelf)
		{
			username.color = progress.color = loadedColor;
		}
	}
}
