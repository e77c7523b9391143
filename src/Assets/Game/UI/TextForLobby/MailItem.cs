/*
 * Shows one mail row and tracks the selection through a static last-selected reference shared by
 * all rows. Clicking an unselected row deselects the previous one, selects this one and passes its
 * mail data to onItemClick; rows are instantiated from a template set through SetTemplate.
 */
using UnityEngine;

public class MailItem : MonoBehaviour
{
	public delegate void MailDelegate(DataStructure.Mail data);

	public UISprite mBackground;

	public UISprite mIcon;

	public UILabel mName;

	public UILabel mTime;

	private static MailItem mLastSelected;

	private static GameObject mTemplate;

	private DataStructure.Mail mData;

	public MailDelegate onItemClick;

	public static MailItem ActiveItem => mLastSelected;

	public DataStructure.Mail Data => mData;

	private void Awake()
	{
		UIEventListener.Get(base.gameObject).onClick += OnItemClick;
		// Every row starts with the inactive look until it is clicked.
		Deselect();
	}

	public void SetData(DataStructure.Mail data)
	{
		mData = data;
		if (data != null)
		{
			// A zero time marks a mail whose name is a key for GameUtility.MailNameString; such
			// mails show no date.
			if (data.mTime == 0L)
			{
				mName.text = GameUtility.MailNameString(data.mName);
				mTime.text = string.Empty;
			}
			else
			{
				mName.text = data.mName;
				mTime.text = ServerTimeToLocal(data.mTime).ToString("yyyy-MM-dd HH:mm:ss");
			}
			mIcon.gameObject.SetActive(value: true);
		}
		else
		{
			mName.text = string.Empty;
			mTime.text = string.Empty;
			mIcon.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Reads serverTime as seconds since 1970-01-01 UTC and converts to the device's local zone;
	/// 86400 becomes 1970-01-02 00:00 UTC before conversion.
	/// </summary>
	private System.DateTime ServerTimeToLocal(long serverTime)
	{
		System.DateTime result = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		result = result.AddSeconds(serverTime);
		return result.ToLocalTime();
	}

	public void OnItemClick(GameObject Sender)
	{
		if (!IsSelected())
		{
			if (null != mLastSelected)
			{
				mLastSelected.Deselect();
			}
			Select();
			onItemClick?.Invoke(mData);
		}
	}

	public void Select()
	{
		// A row without data never becomes the selection, so ActiveItem stays on the previous row.
		if (mData != null)
		{
			mBackground.spriteName = "Mail_Itembg";
			mIcon.spriteName = "Mail_Icon";
			mIcon.transform.localScale = new Vector3(1f, 1f, 1f);
			mLastSelected = this;
		}
	}

	public void Deselect()
	{
		mBackground.spriteName = "Mail_Itembg_Inactive";
		mIcon.spriteName = "Mail_Icon_Inactive";
		mIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	}

	public bool IsSelected()
	{
		return this == mLastSelected;
	}

	public static void SetTemplate(GameObject template)
	{
		mTemplate = template;
	}

	/// <summary>
	/// SetTemplate must have been called first; MailPanel does this in Awake.
	/// </summary>
	public static MailItem GetNew()
	{
		return UnityEngine.Object.Instantiate(mTemplate).GetComponent<MailItem>();
	}
}
