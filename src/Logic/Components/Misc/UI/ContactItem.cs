/*
 * One row of the contact list, bound to a single contact ID. Setup records the ID and shows only
 * the option buttons for the given tab. Refresh reads the account brief and the local contact
 * entry to fill in the name, rank, blue VIP icon and status, and dims offline contacts. The button
 * handlers pass the ID on to ServerUtils or LocalContacts.
 */
using UnityEngine;

public class ContactItem : MonoBehaviour 
{
	public UILabel contactName;
	public UILabel vip;
	public UISprite bluevipIcon;
	public RankIcon rank;
	public UILabel companyName;
	public UILabel status;
	public GameObject friendOptions;
	public GameObject requestedOptions;
	public GameObject addOptions;
	public GameObject requestingOptions;
	public Color32[] statusLabelColors;

	private int mContactID;
	private float mAlpha;

	public int contactID { get { return mContactID; }}
	public float alpha { get{ return mAlpha; } }

	public void Setup(int contactID, ContactPanel.Tab type)
	{
		mContactID = contactID;

		switch(type)
		{
		case ContactPanel.Tab.Friends:
			SetOptions(friendOptions);
			break;
		case ContactPanel.Tab.Requests:
			SetOptions(requestedOptions);
			break;
		case ContactPanel.Tab.Add:
			SetOptions(addOptions);
			break;
		case ContactPanel.Tab.History:
			SetOptions(requestingOptions);
			break;
		}

		vip.gameObject.SetActive(false);
	}

	public void Refresh()
	{
		mAlpha = 1;
		var brief = AccountCache.RetrieveBrief(mContactID);
		if(brief != null)
		{
			contactName.text = brief.mName;
			rank.Set( RankTable.GetRank(brief.mVictories) );
		}
		if(brief != null)
		{
			bluevipIcon.spriteName = GameUtility.GetBlueVipSprite(brief.mBlueVIP);
			if (brief.mBlueVIP.IsVipValid())
			{
				bluevipIcon.MakePixelPerfect();
			}
			else
			{
				// Zero width collapses the icon when the VIP status isn't valid.
				bluevipIcon.width = 0;
			}
		}

		var contact = LocalContacts.Get(mContactID);
		if(contact != null)
		{
			// The status enum's integer picks both the localisation key and the colour, so
			// statusLabelColors needs one entry per status value.
			status.text = Localization2.Get("contact_status_" + ((int)contact.mStatus));
			status.color = statusLabelColors[(int)contact.mStatus];
			if(contact.mStatus == UserStatus.Offline)
			{
				// Stored in alpha so that ContactPanel fades the row in to this value rather than
				// to full opacity.
				mAlpha = 0.5f;
			}
		}
		GetComponent<UIWidget>().alpha = mAlpha;
	}

	private void SetOptions(GameObject options)
	{
		friendOptions.SetActive(friendOptions == options);
		requestedOptions.SetActive(requestedOptions == options);
		addOptions.SetActive(addOptions == options);
		requestingOptions.SetActive(requestingOptions == options);
	}

	public void OnButtonRemove()
	{
		var brief = AccountCache.RetrieveBrief(mContactID);
		if(brief != null)
		{
			// Nothing happens when no brief is cached, because the confirm text needs the
			// contact's name.
			var text = Localization2.GetBold("contact_remove_confirm").Replace("{0}", brief.mName);

			ServerUtils.ContactRemove(mContactID, text);
		}
	}

	public void OnButtonApprove()
	{
		ServerUtils.ContactRequestApprove(mContactID);
	}

	public void OnButtonReject()
	{
		LocalContacts.RejectRequest(mContactID);
	}

	public void OnButtonSendRequest()
	{
		ServerUtils.ContactRequestByID(mContactID);
	}

	public void OnButtonRetrieve()
	{
		LocalContacts.RetractRequest(mContactID);
	}
}
