/*
 * Runs the mail scene: a scrollable list of mail rows, a detail area with title, text and up to
 * four rewards, and buttons to fetch one mail or all. Show loads the "Mail" scene additively and
 * OnDestroy unloads it. BuildMailList matches the pooled proxy list to LocalMail.Mails and lays
 * the rows out downward, 168 units apart. UpdateMailsVisible binary-searches for a row inside the
 * clip area and shows the rows near it. MailUpdate and MailRemove events rebuild or trim the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailPanel : UISystem
{
	[SerializeField]
	private UIButton2 btnFetch;

	[SerializeField]
	private UIButton2 btnFetchAll;

	[SerializeField]
	private GameObject mMailPrefab;

	[SerializeField]
	private UILabel mUnreadCount;

	[SerializeField]
	private UILabel mMailTitle;

	[SerializeField]
	private UILabel mMailText;

	[SerializeField]
	private GameObject mCenter;

	[SerializeField]
	private GameObject mContent;

	[SerializeField]
	private GameObject mEmptyTips;

	[SerializeField]
	private UILabel mTips;

	[SerializeField]
	private UIScrollView mMailScrollView;

	[SerializeField]
	private RewardItem[] mRewards = new RewardItem[MaxRewardCount];

	private const int MaxRewardCount = 4;

	private const int mPageSize = 8;

	private readonly Vector2 mMailItemSize = new Vector2(490f, 168f);

	private List<MailItemProxy> mMailList = new List<MailItemProxy>();

	private float mScrollOffset;

	private float mScrollHeight;

	private ObjectPool<MailItemProxy> mMailsPool;

	private void Awake()
	{
		btnFetch.onClick.Add(new EventDelegate(OnFetchItemClick));
		mTips.text = string.Format(Localization2.GetBold("mail_unread"), 0);
		btnFetchAll.onClick.Add(new EventDelegate(OnFetchAllClick));
		MailItem.SetTemplate(mMailPrefab);
		// The pool is sized to the current mail count, but never below mPageSize (8).
		int size = ((LocalMail.Mails.Values.Count <= mPageSize) ? mPageSize : LocalMail.Mails.Values.Count);
		mMailsPool = new ObjectPool<MailItemProxy>(size);
		mMailScrollView.onMomentumMove = OnScrollViewMomentumMove;
		Events.Subscribe(EventEnum.MailUpdate, RefreshMail);
		Events.Subscribe<List<long>>(EventEnum.MailRemove, RemoveMail);
	}

	private void Start()
	{
		// Computed in Start, after Awake and before BuildMailList, which needs mScrollHeight;
		// Occluded adds the live clip offset to this value to place the visible band in the rows'
		// coordinates.
		mScrollOffset = mMailScrollView.panel.baseClipRegion.y + mMailScrollView.transform.localPosition.y + mMailScrollView.panel.clipOffset.y;
		mScrollHeight = mMailScrollView.panel.height;
		TransitionIn();
		BuildMailList();
		UpdateMailsVisible(instant: true);
	}

	private void OnDestroy()
	{
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Mail");
	}

	public static void Show()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Mail", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public void OnButtonBack()
	{
		Remove();
	}

	public void OnFetchItemClick()
	{
		if (null == MailItem.ActiveItem || MailItem.ActiveItem.Data == null)
		{
			return;
		}
		// Rewards are checked locally first; on failure the error goes to Notification.Show and no
		// server call is made.
		if (!RedeemTest(MailItem.ActiveItem.Data, out var err))
		{
			Notification.Show(err, 2);
			return;
		}
		ServerUtils.MailFetch(false, MailItem.ActiveItem.Data.mID);
	}

	public void OnFetchAllClick()
	{
		if (mMailList.Count > 0)
		{
			// True with id 0 asks for every mail at once; nothing is sent while the list is empty.
			ServerUtils.MailFetch(true, 0L);
		}
	}

	public void OnMailItemClick(DataStructure.Mail data)
	{
		if (data != null)
		{
			// Same zero-time rule as MailItem: the name is a key that yields both title and text.
			if (data.mTime == 0L)
			{
				mMailTitle.text = GameUtility.MailNameString(data.mName);
				mMailText.text = GameUtility.MailDescString(data.mName);
			}
			else
			{
				mMailTitle.text = data.mName;
				mMailText.text = data.mDesc;
			}
			for (int i = 0; i < MaxRewardCount; i++)
			{
				// Slots past data.mCount are cleared with null.
				if (null != mRewards[i] && i < data.mCount)
				{
					mRewards[i].SetMailReward(data.mItems[i]);
				}
				else
				{
					mRewards[i].SetMailReward(null);
				}
			}
			btnFetch.isEnabled = true;
			mContent.SetActive(value: true);
			return;
		}
		mMailTitle.text = string.Empty;
		mMailText.text = string.Empty;
		for (int j = 0; j < MaxRewardCount; j++)
		{
			if (null != mRewards[j])
			{
				mRewards[j].SetMailReward(null);
			}
		}
		btnFetch.isEnabled = false;
		mContent.SetActive(value: false);
	}

	public void BuildMailList()
	{
		mUnreadCount.text = string.Format(Localization2.GetBold("mail_unread"), LocalMail.Mails.Values.Count);
		// num is the number of proxies to add (positive) or drop from the front (negative); 10
		// mails and 12 proxies releases the first two. New proxies start at -0.5 × panel height.
		int num = LocalMail.Mails.Values.Count - mMailList.Count;
		if (num > 0)
		{
			for (int i = 0; i < num; i++)
			{
				MailItemProxy mailItemProxy = mMailsPool.Allocate();
				mailItemProxy.Parent = mMailScrollView.transform;
				mailItemProxy.Position = new Vector2(0f, -0.5f * mScrollHeight);
				mailItemProxy.onItemClick = OnMailItemClick;
				mMailList.Add(mailItemProxy);
			}
		}
		else if (num < 0)
		{
			int num2 = -num;
			for (int j = 0; j < num2; j++)
			{
				mMailsPool.Release(mMailList[0]);
				mMailList[0].Reset();
				mMailList.RemoveAt(0);
			}
		}
		int num3 = 0;
		foreach (DataStructure.Mail value in LocalMail.Mails.Values)
		{
			mMailList[num3].Data = value;
			// Row i sits at half the panel height minus 168 × i; with a 600-high panel, row 0 is
			// at 300 and row 2 at -36. Rows follow the order in which LocalMail.Mails.Values
			// enumerates.
			mMailList[num3].Position = new Vector2(0f, mScrollHeight * 0.5f - mMailItemSize.y * (float)num3);
			num3++;
		}
		btnFetchAll.isEnabled = mMailList.Count > 0;
	}

	private void OnScrollViewMomentumMove()
	{
		UpdateMailsVisible(instant: false);
	}

	private void UpdateMailsVisible(bool instant)
	{
		if (LocalMail.Mails.Count > 0)
		{
			mCenter.gameObject.SetActive(value: true);
			mEmptyTips.gameObject.SetActive(value: false);
		}
		else
		{
			mCenter.gameObject.SetActive(value: false);
			mEmptyTips.gameObject.SetActive(value: true);
		}
		if (instant)
		{
			// An instant update snaps the scroll view back to its start before searching.
			mMailScrollView.MoveRelative(Vector3.zero);
			mMailScrollView.ResetPosition();
		}
		// Row y falls as the index rises, which lets Occluded drive a binary search; -1 means no
		// row overlaps the view, and visibility is then left unchanged.
		int num = BinarySearch(0, mMailList.Count - 1);
		if (num < 0)
		{
			return;
		}
		for (int i = 0; i < mMailList.Count; i++)
		{
			Vector2 vector = new Vector2(0f, mScrollHeight * 0.5f - mMailItemSize.y * (float)i);
			// Rows fewer than mPageSize (8) places from the found index are shown and tweened into
			// place, so found index 3 shows rows 0 to 10; rows outside are only repositioned, not
			// hidden.
			if (i > num - mPageSize && i < num + mPageSize)
			{
				mMailList[i].Visible = true;
				mMailList[i].LocateTo(vector, transition: true);
			}
			else
			{
				mMailList[i].LocateTo(vector, transition: false);
			}
		}
		// Redraws the detail area from the current selection after the list changes.
		if (null != MailItem.ActiveItem)
		{
			OnMailItemClick(MailItem.ActiveItem.Data);
		}
		else
		{
			OnMailItemClick(null);
		}
	}

	private void RefreshMail()
	{
		BuildMailList();
		UpdateMailsVisible(instant: false);
	}

	private void RemoveMail(List<long> mails)
	{
		// Does not advance after a removal, because RemoveAt shifts the next row into the same
		// index. Rows are matched by mID and fade out instead of vanishing.
		int num = 0;
		while (num < mMailList.Count)
		{
			if (mMailList[num].Data != null)
			{
				bool flag = false;
				for (int i = 0; i < mails.Count; i++)
				{
					if (object.Equals(mails[i], mMailList[num].Data.mID))
					{
						mMailList[num].FadeOut();
						mMailList.RemoveAt(num);
						flag = true;
						break;
					}
				}
				if (flag)
				{
					continue;
				}
			}
			num++;
		}
		UpdateMailsVisible(instant: false);
		// The detail area is cleared after any removal, even if the selected mail remains.
		OnMailItemClick(null);
		mUnreadCount.text = string.Format(Localization2.GetBold("mail_unread"), LocalMail.Mails.Values.Count);
	}

	/// <summary>
	/// Recursive binary search over indices begin..end for any row that Occluded reports as
	/// overlapping the view.
	/// </summary>
	private int BinarySearch(int begin, int end)
	{
		if (begin > end)
		{
			return -1;
		}
		int num = (begin + end) / 2;
		switch (Occluded(mMailList[num]))
		{
		case 0:
			return num;
		case -1:
			return BinarySearch(begin, num - 1);
		default:
			return BinarySearch(num + 1, end);
		}
	}

	private int Occluded(MailItemProxy mip)
	{
		return Occluded(mip.Position);
	}

	/// <summary>
	/// Returns -1 when the row lies wholly below the visible band, 1 when wholly above it, and 0
	/// when it overlaps. The band starts at clipOffset.y + mScrollOffset - height/2 and extends one
	/// panel height upward, while a row spans its y ± 84.
	/// </summary>
	private int Occluded(Vector2 pos)
	{
		float num = mMailScrollView.panel.clipOffset.y + mScrollOffset - mScrollHeight * 0.5f;
		float num2 = pos.y + mMailItemSize.y * 0.5f;
		if (num2 < num)
		{
			return -1;
		}
		float num3 = pos.y - mMailItemSize.y * 0.5f;
		float num4 = num + mScrollHeight;
		if (num4 < num3)
		{
			return 1;
		}
		return 0;
	}

	private bool RedeemTest(DataStructure.Mail mail, out string err)
	{
		err = string.Empty;
		if (mail == null)
		{
			return false;
		}
		for (int i = 0; i < MaxRewardCount && i < mail.mCount; i++)
		{
			if (!RedeemTest(mail.mItems[i], out err))
			{
				return false;
			}
		}
		return true;
	}

	private bool RedeemTest(DataStructure.Reward reward, out string err)
	{
		bool flag = true;
		err = string.Empty;
		// Only tank rewards are checked, and the tank id must exist in TankTable; every other
		// reward type passes.
		if (reward.mType == RewardType.Tank)
		{
			TankTable.Data data = TankTable.Get(reward.mShortParam);
			flag = null != data;
		}
		if (!flag && string.Empty == err)
		{
			err = Localization2.Get("mail_fetch_err");
		}
		return flag;
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.SecondaryContent1, false);
	}

	protected override void TransitionOut()
	{
		// Hides the panel at once and destroys it after 0.2 s, once the hiders and Bokeh have
		// restored the lobby layers; the destroy triggers OnDestroy, which unloads the scene.
		base.gameObject.SetActive(value: false);
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		UnityEngine.Object.Destroy(base.gameObject, 0.2f);
	}
}
