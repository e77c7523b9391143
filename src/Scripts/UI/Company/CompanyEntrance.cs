/*
 * Drives a panel where the player browses a paged list of companies, searches for one company by
 * name, joins the selected company or creates a new one. Start subscribes to the server replies
 * and events, then requests page 1. OnMsgCompanyGet appends each page to mCompanys, and
 * OnMsgCompanyGetByName stores a single search result. Both then call RefreshListing, which
 * resizes the pooled row proxies to match, may append a load-more row, and selects the first row.
 * Row clicks go through OnCompanyClick into curCompany, which the join button reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CompanyEntrance : MonoBehaviour
{
	[UnityEngine.SerializeField]
	private UISimpleTab createTab;
	[UnityEngine.SerializeField]
	private UISimpleTab memberTab;

	[Header("list")]
	[UnityEngine.SerializeField]
	private UIInput searchBox;
	[UnityEngine.SerializeField]
	private UIButton2 btnSearch;
	[UnityEngine.SerializeField]
	private UIScrollView companyScroll;
	[UnityEngine.SerializeField]
	private UILabel emptyTips;
	[UnityEngine.SerializeField]
	private UILabel emptySearch;
	[UnityEngine.SerializeField]
	private UISprite headerIcon;
	[UnityEngine.SerializeField]
	private UILabel headerName;
	[UnityEngine.SerializeField]
	private UILabel companyDesc;
	[UnityEngine.SerializeField]
	private UIButton2 btnJoin;
	private DataStructure.CompanyBrief mSearchResult;

	/// <summary>
	/// mTargets holds the proxies currently laid out, taken from and returned to mTargetPool, in
	/// the same order as the list built in RefreshListing; a load-more proxy, when present, is
	/// added last.
	/// </summary>
	private ObjectPool<ScrollItemProxy<CompanyItem>> mTargetPool = new ObjectPool<ScrollItemProxy<CompanyItem>>(0);
	private List<ScrollItemProxy<CompanyItem>> mTargets = new List<ScrollItemProxy<CompanyItem>>();
	private List<DataStructure.CompanyBrief> mCompanys = new List<DataStructure.CompanyBrief>();
	private ScrollItemProxy<CompanyItem> mNextPageTrigger;
	private ScrollItemHelper<CompanyItem> scrollHelper;
	private Vector2 mScrollSize;
	/// <summary>
	/// column and rowNum are the grid passed to scrollHelper on every layout call.
	/// </summary>
	private const int column = 1;
	private const int rowNum = 5;

	private int curPage;
	private bool morePage;
	private DataStructure.CompanyBrief curCompany;
	/// <summary>
	/// Chooses between the paged list (false) and the single search result (true); a search reply
	/// sets it, and only emptying the search box clears it.
	/// </summary>
	private bool showSearch;

	[Header("create")]
	[UnityEngine.SerializeField]
	private UISprite companyAvata;
	[UnityEngine.SerializeField]
	private UIInput inputName;
	[UnityEngine.SerializeField]
	private UIInput inputProunce;
	[UnityEngine.SerializeField]
	private UIButton2 btnCreate;
	[UnityEngine.SerializeField]
	private UILabel createCost;
	[UnityEngine.SerializeField]
	private GameObject tabCreate;
	[UnityEngine.SerializeField]
	private CompanyAvatar avatarPanel;

	[UnityEngine.SerializeField]
	GameObject companyTemplate;

	// Use this for initialization
	void Awake()
	{
		createTab.onTabChange = OnCreateTabChange;
		memberTab.onTabChange = OnMemberTabChange;
		// While the view moves, OnScroll re-runs scrollHelper.Update with all three flags false.
		companyScroll.onMomentumMove = OnScroll;
		scrollHelper = new ScrollItemHelper<CompanyItem>(companyScroll);
		// Stored statically and cloned by CompanyItem.GetNew.
		CompanyItem.SetTemplate(companyTemplate);
	}

	void Start ()
	{
		emptyTips.text = Localization2.Get("company_loading");

		// Handlers are registered before the first request so the page-1 reply is received.
		Servers.Forward.Subscribe(UserMessage.CompanyGet, OnMsgCompanyGet);
		Servers.Forward.Subscribe(UserMessage.CompanyGetByName, OnMsgCompanyGetByName);
		Events.Subscribe(EventEnum.OnCompanySelectIcon, OnIconChange);
		Events.Subscribe(EventEnum.OnCompanyLoadMore, OnLoadMoreClick);

		curPage = 1;
		ServerUtils.CompanyGet(curPage, Defines.ComanyPageSize);

		emptyTips.gameObject.SetActive(mTargets.Count <= 0);
		emptySearch.gameObject.SetActive(false);
		// The loading text stays visible until the first page reply changes it to the no-company
		// text and RefreshListing sets visibility from the real count.
		emptyTips.gameObject.SetActive(true);
		btnJoin.gameObject.SetActive(mTargets.Count > 0);
		mSearchResult = null;
		mCompanys.Clear();
		// The create tab appears only at Defines.CompanyCreateLevel or above; OnBtnCreateClick
		// checks the level again.
		tabCreate.gameObject.SetActive(LocalAccount.Data.mLevel >= Defines.CompanyCreateLevel);

		avatarPanel.Hide();
		companyAvata.spriteName = avatarPanel.LastAvatar.ToString();
	}

	private void OnMsgCompanyGet(System.IO.BinaryReader br)
	{
		emptyTips.text = Localization2.Get("company_no_one");

		//获取公会列表成功。
		int total = br.ReadInt32();
		// Reply layout: int32 total, int16 count, then count CompanyBrief records.
		Int16 sz = br.ReadInt16();
		for (int i = 0; i < sz; ++i)
		{
			DataStructure.CompanyBrief company = new DataStructure.CompanyBrief();
			company.Read(br);
			// Pages accumulate; mCompanys is cleared only in Start.
			mCompanys.Add(company);
		}
		// Another page is assumed only when this page is full and smaller than total. Example with
		// page size 20: total 45 and sz 20 gives true and curPage becomes 2; total 20 and sz 20
		// gives false.
		morePage = (sz < total) && (sz >= Defines.ComanyPageSize);
		if (morePage == false)
		{
			Debug.Log("no more company");
		}
		else
		{
			curPage += 1;
		}
		RefreshListing();
	}

	private void OnMsgCompanyGetByName(System.IO.BinaryReader br)
	{
		//查询公会成功。
		short result = br.ReadInt16();
		// A result of 0 means a CompanyBrief follows. Any other result drops the previous result
		// so the empty-search tip is shown.
		if (result == 0)
		{
			mSearchResult = new DataStructure.CompanyBrief();
			mSearchResult.Read(br);
		}
		else
		{
			mSearchResult = null;
		}
		showSearch = true;
		RefreshListing();
	}

	void RefreshListing()
	{
		List<DataStructure.CompanyBrief> curCompanys = new List<DataStructure.CompanyBrief>();
		if (showSearch == false)
		{
			curCompanys.AddRange(mCompanys);
			emptyTips.gameObject.SetActive(curCompanys.Count <= 0);
			emptySearch.gameObject.SetActive(false);
		}
		else
		{
			if (mSearchResult != null)
			{
				curCompanys.Add(mSearchResult);
			}
			emptySearch.gameObject.SetActive(mSearchResult == null);
			emptyTips.gameObject.SetActive(false);
		}

		// Example: 3 proxies and 5 companies allocates 2 more; 5 proxies and 2 companies releases
		// the first 3. A previous load-more proxy counts here and is reused as an ordinary row.
		int deltaCount = curCompanys.Count - mTargets.Count;
		ScrollItemProxy<CompanyItem> target = null;
		for (int i = 0; i < deltaCount; ++i)
		{
			target = mTargetPool.Allocate();
			target.Parent = companyScroll.transform;
			target.onItemClick = OnCompanyClick;
			mTargets.Add(target);
		}

		if (deltaCount < 0)
		{
			for (int i = 0; i < -deltaCount; ++i)
			{
				// Reset runs before Release so the proxy goes back to the pool cleared.
				mTargets[0].Reset();
				mTargetPool.Release(mTargets[0]);
				mTargets.RemoveAt(0);
			}
		}

		// The two loops above make the proxy count equal the company count, so every index here is
		// valid.
		for (int i = 0; i < mTargets.Count; ++i)
		{
			mTargets[i].Data = curCompanys[i];
		}

		// The old trigger has just been given company data above, so it regains a click handler.
		// The new trigger gets Data true and no proxy click handler.
		if (morePage)
		{
			if (mNextPageTrigger != null)
			{
				mNextPageTrigger.onItemClick = OnCompanyClick;
				if (null != mNextPageTrigger.Instance)
					mNextPageTrigger.Instance.onItemClick = OnCompanyClick;
			}
			mNextPageTrigger = mTargetPool.Allocate();
			mNextPageTrigger.Parent = companyScroll.transform;
			mNextPageTrigger.onItemClick = null;
			mTargets.Add(mNextPageTrigger);
			mNextPageTrigger.Data = true;
		}
		else if (mNextPageTrigger != null && null != mNextPageTrigger.Instance)
		{
			// With no more pages, the previous trigger now shows a company, so its item click is
			// restored and the reference is dropped.
			mNextPageTrigger.Instance.onItemClick = OnCompanyClick;
			mNextPageTrigger = null;
		}

		// curPage==1 holds only until a reply has advanced the page counter.
		scrollHelper.Update(mTargets, CompanyItem.Size, rowNum, column, curPage==1, true, true);

		// Selecting the first row fills the detail panel. A load-more row ignores the click, and
		// an empty list clears the panel through OnCompanyClick(null).
		if (mTargets.Count > 0)
		{
			mTargets[0].Instance.OnItemClick(null);
		}
		else
		{
			OnCompanyClick(null);
		}
		btnJoin.gameObject.SetActive(mTargets.Count > 0);
	}

	private void OnScroll()
	{
		scrollHelper.Update(mTargets, CompanyItem.Size, rowNum, column, false, false, false);
	}

	private void OnCompanyClick(object data)
	{
		// Null or the load-more bool clears curCompany, so OnBtnJoinClick then does nothing.
		if (data is DataStructure.CompanyBrief)
		{
			DataStructure.CompanyBrief company = data as DataStructure.CompanyBrief;
			//detail panel.
			curCompany = company;
			companyDesc.text = company.mIntro;
			headerIcon.spriteName = company.mHeaderIcon.ToString();
			headerName.text = company.mHeaderName;

			CompanyTable.Data tableData = CompanyTable.Get(company.mLevel);
			if (tableData != null)
			{
				// Join is shown only while the member count is below mMaxMember for the company's
				// level. With no table row for that level, the button keeps its current state.
				btnJoin.gameObject.SetActive(company.mNumber < tableData.mMaxMember);
			}
		}
		else
		{
			curCompany = null;
			companyDesc.text = string.Empty;
			headerIcon.spriteName = string.Empty;
			headerName.text = string.Empty;
		}
	}

	private void OnCreateTabChange(bool isOn)
	{
		if (isOn)
		{
			//创建者Tab
			string colorPrefix = LocalAccount.Data.mGold < 2000 ? "D52728FF" : "FFFFFFFF";
			// The colour string turns red when gold is under 2000, the same amount
			// OnBtnCreateClick requires.
			createCost.text = string.Format(Localization2.Get("company_create_cost"), colorPrefix, 2000);
		}
	}

	private void OnMemberTabChange(bool isOn)
	{
		if( isOn )
		{
			mScrollSize = new Vector2(companyScroll.panel.width, companyScroll.panel.height);
		}
	}

	private void OnIconChange()
	{
		companyAvata.spriteName = avatarPanel.LastAvatar.ToString();
		companyAvata.MakePixelPerfect();
	}

	private void OnLoadMoreClick()
	{
		// Requests curPage, which OnMsgCompanyGet advanced after the last reply that signalled
		// more pages.
		ServerUtils.CompanyGet(curPage, Defines.ComanyPageSize);
	}

	public void OnChangeIconClick()
	{
		avatarPanel.Show();
	}

	public void OnBtnJoinClick()
	{
		if (curCompany == null)
			return;

		// The account level must reach the company's mLimit.
		if (LocalAccount.Data.mLevel < curCompany.mLimit)
		{
			Popup.Show(Localization2.Get("company_level_limit"));
			return;
		}

		ServerUtils.CompanyRequestJoin(curCompany.mID);
	}

	public void OnBtnCreateClick()
	{
		// Checks run in order: already in a company (silent), level, 2000 gold, name present, name
		// length, name content, description length, description content. The first failure shows
		// its message and stops.
		if (LocalCompany.Instance.HasCompany())
		{
			return;
		}

		if (LocalAccount.Data.mLevel < Defines.CompanyCreateLevel)
		{
			Popup.Show(string.Format(Localization2.Get("company_create_level"), Defines.CompanyCreateLevel));
			return;
		}

		if (LocalAccount.Data.mGold < 2000)
		{
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Gold);
			return;
		}

		// Input equal to the placeholder text counts as an empty name.
		if (inputName.value == inputName.defaultText || inputName.value.Length == 0)
		{
			Popup.Show(string.Format(Localization2.Get("company_name_len"), Defines.MaxLengthCompanyName));
			return;
		}

		int count = inputName.value.Length;
		if (count > Defines.MaxLengthCompanyName)
		{
			Popup.Show(string.Format(Localization2.Get("company_name_len"), Defines.MaxLengthCompanyName));
			return;
		}

		// Rejected if the censorship list matches or the text matches
		// Defines.InvalidStringPattern.
		if (Censorship.ContainsCensoredWord(inputName.value) || System.Text.RegularExpressions.Regex.IsMatch(inputName.value, Defines.InvalidStringPattern))
		{
			Popup.Show(Localization2.GetBold("company_name_censored"));
			return;
		}

		// The description may be empty; only its maximum length is enforced.
		count = inputProunce.value.Length;
		if (count > Defines.MaxLengthCompanyDesc)
		{
			Popup.Show(string.Format(Localization2.Get("company_desc_len"), Defines.MaxLengthCompanyDesc));
			return;
		}

		if (Censorship.ContainsCensoredWord(inputProunce.value) || System.Text.RegularExpressions.Regex.IsMatch(inputProunce.value, Defines.InvalidStringPattern))
		{
			Popup.Show(Localization2.GetBold("company_desc_censored"));
			return;
		}

		ServerUtils.CompanyCreate(inputName.value, inputProunce.value, (short)avatarPanel.LastAvatar);
	}

	public void OnSearchCompanyClick()
	{
		// An empty query shows a popup and sends nothing.
		if (string.IsNullOrEmpty(searchBox.value))
		{
			Popup.Show(Localization2.Get("company_query_empty"));
			return;
		}
		ServerUtils.CompanyGetByName(searchBox.value);
	}

	public void OnSearchChange()
	{
		// Clearing the box returns to the already-loaded paged list without a new request.
		if (string.IsNullOrEmpty(searchBox.value))
		{
			showSearch = false;
			RefreshListing();
		}
	}
}
