/*
 * Fills four slots, one each for Eliminations, Kills, Output and Hits, with the teammate who has
 * the highest value of that statistic and a gold medal sprite. It also handles the friend and
 * head-icon buttons for those slots. Each slot's account ID is kept in mPlayerAccoutIds, where -1
 * marks an empty slot and 0 a bot, and both click handlers branch on that value. An avatar-update
 * event refreshes the head icon of any slot held by the local player.
 */
using UnityEngine;
using System.Collections.Generic;

public class RP3TeamMember : MonoBehaviour {
	//Constant
	private const int mPlayerNum = 4;
	
	//Controls
	public UILabel[] pPlayerNames;
	public GameObject[] pHeadIcons;
	public UILabel[] pAttributeValues;
	public UISprite[] pMedalSprites;
	public UIButton2[] pFriendBtns;
	
	//Data
	private int[] mPlayerAccoutIds = new int[mPlayerNum];

	// Use this for initialization
	void Start () {
		if(InitData())
		{
			SetAllPlayerInfo();
		}
	}
	
	private bool InitData()
	{
		for(int i = 0; i < mPlayerAccoutIds.Length; i ++)
		{
			// -1 marks every slot as empty until SetAllPlayerInfo fills it.
			mPlayerAccoutIds[i] = -1;
		}
		
		// Lets the icons follow an avatar change made while the report is open.
		Events.Subscribe(EventEnum.AvatarUpdate, this.OnAvatarUpdate);
		
		return true;
	}
	
	private void OnAvatarUpdate()
	{
		for(int i = 0; i < mPlayerNum; i ++)
		{
			if(mPlayerAccoutIds[i] == ReportPanel3.instance.LocalPlayer.mAccountID)
			{
				// Reads LocalAccount's current avatar rather than the report snapshot, so the icon
				// matches the latest change.
				pHeadIcons[i].GetComponent<UISprite>().spriteName = LocalAccount.Data.mAvatar.ToString();
			}
		}
	}
	
	private void SetAllPlayerInfo()
	{
		SetOnePlayerInfo(0, RP3HornorPanel.AttributeType.Eliminations);
		SetOnePlayerInfo(1, RP3HornorPanel.AttributeType.Kills);
		SetOnePlayerInfo(2, RP3HornorPanel.AttributeType.Output);
		SetOnePlayerInfo(3, RP3HornorPanel.AttributeType.Hits);
	}
	
	private void SetOnePlayerInfo(int index, RP3HornorPanel.AttributeType type)
	{
		List<RP3HornorPanel.AttrPlayer> apList = RP3HornorPanel.SortTeamMembersByAttribute(type);
			
		// All attributes are 0
		if(apList[0].mCurrentAttribute == 0)
		{
			pPlayerNames[index].text = string.Empty;
			pAttributeValues[index].text = "0";
			pMedalSprites[index].spriteName = RP3HornorPanel.GetSpriteNameByMedalCategorie(RP3HornorPanel.MedalCategories.None);
			pHeadIcons[index].GetComponent<UISprite>().spriteName = "0";
			
			// -1 makes both buttons of this slot show the no-player popup.
			mPlayerAccoutIds[index] = - 1;
		}
		else
		{
			//Player name
			if(apList[0].mPlayer.mAccountID == 0)
			{
				// Account ID 0 is treated as a bot: the name comes from BotName by player ID and
				// the icon uses sprite name 0.
				pPlayerNames[index].text = BotName.Get(apList[0].mPlayer.mPlayerID);
				
				pHeadIcons[index].GetComponent<UISprite>().spriteName = "0";
			}
			else
			{
				if(apList[0].mPlayer.mAccountID == ReportPanel3.instance.LocalPlayer.mAccountID)
				{
					//Hide add friend button if current player is go-first
					pFriendBtns[index].enabled = false;
					pFriendBtns[index].gameObject.SetActive(false);
					// Hides the local player's own friend button. With ties, the unstable sort
					// decides which tied player is first, so the local player may not be the one
					// shown.
					pPlayerNames[index].text = apList[0].mPlayer.mName;
					
					pHeadIcons[index].GetComponent<UISprite>().spriteName = LocalAccount.Data.mAvatar.ToString();
				}
				else
				{
					pPlayerNames[index].text = apList[0].mPlayer.mName;
					
					pHeadIcons[index].GetComponent<UISprite>().spriteName = apList[0].mPlayer.mAvatar.ToString();
				}
			}
			
			pAttributeValues[index].text = apList[0].mCurrentAttribute.ToString();
			// Only the leader is shown, so a filled slot always shows the gold sprite.
			pMedalSprites[index].spriteName = RP3HornorPanel.GetSpriteNameByMedalCategorie(RP3HornorPanel.MedalCategories.Gold);
			
			mPlayerAccoutIds[index] = apList[0].mPlayer.mAccountID;
		}
	}
	
	public void OnFriendButtonClicked()
	{
		// Finds which slot fired by matching each button against UIButton2.current.
		int index = 0;
		foreach(UIButton2 btn in pFriendBtns)
		{
			if(btn == UIButton2.current)
			{
				break;
			}
			
			index ++;
		}
		
		if(mPlayerAccoutIds[index] == -1)
		{
			Popup.Show(Localization2.Get("report_addfriend_noneplayer"));
		}
		else 
		if(mPlayerAccoutIds[index] == ReportPanel3.instance.LocalPlayer.mAccountID)
		{
			Popup.Show(Localization2.Get("report_addfriend_cannotaddself"));
		}
		else if(mPlayerAccoutIds[index] == 0)
		{
			// A bot gets the same request popup, but no request is sent.
			Popup.Show(Localization2.Get("report_addfriend_sendrequest"));
		}
		else if(LocalContacts.GetRequestingByID(mPlayerAccoutIds[index]) != null)
		{
			Popup.Show(Localization2.Get("contact_query_exist_2"));
		}
		else
		{
			Popup.Show(Localization2.Get("report_addfriend_sendrequest"));
			
			// Hides the clicked button, so this slot sends the request only once.
			UIButton2.current.gameObject.SetActive(false);
			ServerUtils.ContactRequestByID(mPlayerAccoutIds[index]);
		}
	}
	
	public void OnHeadIconButtonClicked()
	{
		int index = 0;
		foreach(GameObject btn in pHeadIcons)
		{
			if(btn.GetComponent<UIButton2>() == UIButton2.current)
			{
				break;
			}
			
			index ++;
		}
		
		// Bots have no user info page, so clicking their icons does nothing.
		if(mPlayerAccoutIds[index] == 0)
		{
			//Not open user info panel if player is Bot
			return;
		}
		
		if(mPlayerAccoutIds[index] == -1)
		{
			Popup.Show(Localization2.Get("report_addfriend_noneplayer"));
		}
		else
		{
			UserInfoPanel.Show(UserInfoPanel.Merchandise.GeneralSituation, mPlayerAccoutIds[index]);
		}
	}
}
