/*
 * Draws one list row, either for a company or, when given true, as a pulsing load-more bar.
 * SetData(object) dispatches by type. The static lastActive tracks the highlighted row, so a click
 * moves the highlight sprite from the previous row to this one. The load-more bar ignores
 * selection clicks; its button raises OnCompanyLoadMore instead.
 */
using UnityEngine;

public class CompanyItem : ScrollItem
{
	public static readonly Vector2 Size = new Vector2(1496, 195);
	
	/// <summary>
	/// Shared by all instances, so only one row keeps the highlighted sprite.
	/// </summary>
	private static CompanyItem lastActive = null;

	[SerializeField]
	UISprite companyIcon;
	[SerializeField]
	UILabel companyName;
	[SerializeField]
	UILabel companyCount;
	[SerializeField]
	UILabel companyCondition;
	[SerializeField]
	UISprite background;

	[SerializeField]
	GameObject content;
	[SerializeField]
	GameObject loadmore;

	private static GameObject mTemplate;
	private DataStructure.CompanyBrief mCompany;
	private bool mLoadMoreBar;
	private TweenFloat mTweener;

	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	public static CompanyItem GetNew()
	{
		GameObject Go = GameObject.Instantiate(mTemplate) as GameObject;
		return Go.GetComponent<CompanyItem>();
	}

	public override void SetData(object data)
	{
		mData = data;
		if (data != null)
		{
			if (data is DataStructure.CompanyBrief)
			{
				SetData(data as DataStructure.CompanyBrief);
			}
			else if (data is bool)
			{
				SetData((bool)data);
			}
		}
		else
		{
			// Null goes to the company overload, which clears the texts.
			SetData((DataStructure.CompanyBrief)null);
		}
	}
	
	public void SetData(DataStructure.CompanyBrief company)
	{
		mCompany = company;
		// Reset so that a reused row stops acting as a load-more bar.
		mLoadMoreBar = false;
		if (company != null)
		{
			content.SetActive(true);
			loadmore.SetActive(false);
			companyName.text = mCompany.mName;
			CompanyTable.Data tableData = CompanyTable.Get(mCompany.mLevel);
			if (tableData != null)
			{
				// The member count is filled only when the level has a table row.
				companyCount.text = string.Format(Localization2.Get("company_member_count"), company.mNumber, tableData.mMaxMember);
			}
			companyIcon.spriteName = GetCompanyIcon(mCompany.mIcon);
			companyCondition.text = string.Format(Localization2.Get("company_lv_limit"), mCompany.mLimit);

			// A row that was a load-more bar loses its background tween, and its alpha is set back
			// to 1.
			if (null != mTweener)
			{
				UITweener t = background.GetComponent<UITweener>();
				if (null != t)
					GameObject.Destroy(t);
			}
			background.alpha = 1;
		}
		else
		{
			companyName.text = string.Empty;
			companyIcon.spriteName = string.Empty;
			companyCondition.text = string.Empty;
		}
	}

	public void SetData(bool loadMore)
	{
		mLoadMoreBar = loadMore;
		if (mLoadMoreBar)
		{
			content.SetActive(false);
			loadmore.SetActive(true);
			// Starts an alpha tween on the background; the PingPong style set below makes it
			// pulse.
			mTweener = background.gameObject.Begin(() => { return 0.5f; }, (float alpha) => { background.alpha = alpha; }, 1, 1);
			mTweener.style = UITweener.Style.PingPong;
			mTweener.method = UITweener.Method.EaseOut;
		}
	}

	private string GetCompanyIcon(int id)
	{
		// The icon id is used directly as the sprite name.
		return (id).ToString();
	}

	public override void OnItemClick(GameObject Sender)
	{
		// The load-more bar is never selected or highlighted.
		if (mLoadMoreBar)
		{
			return;
		}

		base.OnItemClick(Sender);

		if (lastActive != this)
		{
			if (null != lastActive)
				lastActive.background.spriteName = "company_item_bg";
			background.spriteName = "company_item_bg_h";
			lastActive = this;
		}
	}

	public void OnLoadMoreClick()
	{
		Events.Invoke(EventEnum.OnCompanyLoadMore);
	}
}
