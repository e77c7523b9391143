/*
 * Runs the additively loaded Welfare scene with three pages: sign-in chest, login-day rewards and
 * level-up rewards. Start wires each WelfareTab to its page by index and clicks the first tab, so
 * OnTabClick shows one page and calls its refresh. Login rows are destroyed and rebuilt on each
 * refresh. Level-up rows are pooled proxies laid out by ScrollItemHelper and updated as the scroll
 * view moves. Server events subscribed in Start rerun the matching page refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using DataStructure;

// 福利面板
public class WelfarePanel : UISystem
{
	const int pageCount = 3;
	
	/// <summary>
	/// Tabs and pages are matched by array index, and both arrays need pageCount entries for the
	/// loop in Start.
	/// </summary>
	[SerializeField]WelfareTab[] tabs = new WelfareTab[pageCount];
	[SerializeField]GameObject[] pages = new GameObject[pageCount];

	// 签到
	[Header("Signin")]
	[SerializeField]UISprite[] chestBg = new UISprite[4];
	[SerializeField]UISprite smallChestIcon;
	[SerializeField]UITexture bigChestIcon;
	[SerializeField]UILabel chestName; 
	[SerializeField]UILabel curCount;
	[SerializeField]UIButton2 buttonSignin;
	[SerializeField]UILabel labelSignin;
	[SerializeField]UIButton2 buttonRedeem;
	
	// 登录
	[SerializeField]WelfareLoginRewardItem loginItemTemplate;
	
	[Header("Login")]
	[SerializeField]RewardItem[] previewRewards = new RewardItem[3];
	[SerializeField]UIScrollView loginRewardsScroll;
	/// <summary>
	/// Rows currently shown on the login page; RefreshLogin clears and refills this list.
	/// </summary>
	List<WelfareLoginRewardItem> mLoginRewards = new List<WelfareLoginRewardItem>();
	// 滚动列表区域的高度
	float mLoginScrollHeight;
	// 滚动列表的子列表的高度
	Vector2 mLoginItemSize = new Vector2(1600, 220);

	// Levelup
	[Header("Levelup")]
	[SerializeField]UILabel curLevel;
	[SerializeField]WelfareLevelupRewardItem levelupItemTemplate;
	public UIScrollView loginScrollview;
	public UIScrollView levelupScrollview;
	
	ScrollItemHelper<WelfareLevelupRewardItem> updateHelper;
	ObjectPool<ScrollItemProxy<WelfareLevelupRewardItem>> mTargetPool = new ObjectPool<ScrollItemProxy<WelfareLevelupRewardItem>>(0);
	List<ScrollItemProxy<WelfareLevelupRewardItem>> mTargets = new List<ScrollItemProxy<WelfareLevelupRewardItem>>();
	
	/// <summary>
	/// The level-up grid uses one column of ten visible rows. mRow is also used as the 10-day match
	/// in RefreshLogin.
	/// </summary>
	const int mRow = 10, mCol = 1;
	Vector2 mLevelupItemSize = new Vector2(1600, 220);
	
	GameObject lastPage;
	
	enum PageIndex : int
	{
		Signin		= 0,
		Login		= 1,
		Levelup		= 2,
	}

	public void Start()
	{
		TransitionIn();
		WelfareLoginRewardItem.SetTemplate(loginItemTemplate.gameObject);
		WelfareLevelupRewardItem.SetTemplate(levelupItemTemplate.gameObject);
		updateHelper = new ScrollItemHelper<WelfareLevelupRewardItem>(levelupScrollview);
		levelupScrollview.onMomentumMove = OnScrollViewMomentumMove;
		for (int i=0; i<pageCount; ++i)
		{
			// tag stores the index as a boxed int, which OnTabClick unboxes to pick the page.
			tabs[i].tag = i;
			tabs[i].onClick = OnTabClick;
			pages[i].SetActive(false);
		}
		lastPage = null;
		// Must follow the onClick assignments above, because this call reaches OnTabClick to show
		// and refresh the sign-in page.
		tabs[0].OnClick();
		
		Events.Subscribe(EventEnum.CheckIn, OnMsgCheckIn);
		Events.Subscribe(EventEnum.CheckInRewardUpdate, OnMsgRedeemCheckinReward);
		Events.Subscribe(EventEnum.LoginRewardsUpdate, OnMsgLoginRewardsRedeem);
		Events.Subscribe(EventEnum.LevelupRewardRedeem, OnMsgLevelupRewardsRedeem);
	}

	public static void Show()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Welfare", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	void OnTabClick(WelfareTab tab)
	{
		// Only the previously shown page is hidden; the first click finds lastPage null.
		if (null != lastPage)
		{
			lastPage.SetActive(false);
		}
		
		int page = (int)tab.tag;
		GameObject obj = pages[page];
		obj.SetActive(true);
		lastPage = obj;

		RefreshPage((PageIndex)page);
	}


	// 刷新界面
	void RefreshPage(PageIndex index)
	{
		// 签到
		if (index == PageIndex.Signin)
			RefreshSignin();

		// 登陆
		if (index == PageIndex.Login)
			RefreshLogin();

		// 冲级
		if (index == PageIndex.Levelup)
			RefreshLevelup();
	}

	//	签到
	void RefreshSignin()
	{
		//	签到宝箱表
		ChestTable.Data _chestData = ChestTable.Get(Defines.CheckInChest);
		
		//	宝箱底色
		string bgColor = String.Empty;
		// Chest quality selects a background sprite and a name colour: qualities 1, 2 and 6 share
		// green, and 3 and 7 share blue. Any other quality leaves the name colour as it was.
		ChestQuality _qu = (ChestQuality)(_chestData.mQuality);
		if (_qu == ChestQuality.chest_quality_1 || _qu == ChestQuality.chest_quality_2 || _qu == ChestQuality.chest_quality_6)
		{
			bgColor = "chest_circle_green";
			chestName.color = NGUIMath.HexToColor(0x7DD2C0FF);
		}
		else if (_qu == ChestQuality.chest_quality_3 || _qu == ChestQuality.chest_quality_7)
		{
			bgColor = "chest_circle_blue";
			chestName.color = NGUIMath.HexToColor(0x5BA4CBFF);
		}
		else if (_qu == ChestQuality.chest_quality_4)
		{
			bgColor = "chest_circle_purple";
			chestName.color = NGUIMath.HexToColor(0xFC96FAFF);
		}
		else if (_qu == ChestQuality.chest_quality_5)
		{
			bgColor = "chest_circle_orange";
			chestName.color = NGUIMath.HexToColor(0xF69122FF);
		}
		
		// 箱子贴图
		ABM.Bind("ui/textures", GameUtility.GetChestIcon(_chestData.mQuality, true), bigChestIcon);
		smallChestIcon.spriteName = GameUtility.GetChestIcon(_chestData.mQuality, false);
		
		//	宝箱名字
		chestName.text = Localization2.GetBold("chest_quality_" + _chestData.mQuality);
		
		// All chestBg sprites share the single background chosen above.
		for(int i = 0; i < chestBg.Length; ++i){
			chestBg[i].spriteName = bgColor;
		}
	}

	//	登陆
	void RefreshLogin()
	{
		// 重置滚动列表的高度
		mLoginScrollHeight = loginScrollview.panel.height;
		
		// 删除旧条目
		int nIndex;
		// DestroyImmediate removes the old rows at once, before new rows are created at the same
		// positions.
		for (nIndex = 0; nIndex < mLoginRewards.Count; ++nIndex)
		{
			GameObject.DestroyImmediate(mLoginRewards[nIndex].gameObject);
		}
		mLoginRewards.Clear();
		
		Reward _3DaysReward = null, _7DaysReward = null, _10DaysReward = null;
		
		//	生成新条目
		List<RewardTable.LoginRewardInfo> _loginRewardDataList = RewardTable.FullLoginRewards();
		for (int i=0; i<_loginRewardDataList.Count; ++i)
		{
			WelfareLoginRewardItem item = WelfareLoginRewardItem.GetNew();
			item.transform.SetParent (loginScrollview.transform, false);
			// Rows stack down from the panel's top edge. With a panel height of 1000 and a row
			// height of 220, row 0 sits at y 390 and row 1 at y 170.
			item.transform.localPosition = new Vector3 (0f, mLoginScrollHeight * 0.5f - mLoginItemSize.y * i - 0.5f * mLoginItemSize.y, 0f);
			item.SetData(i);
			mLoginRewards.Add (item);
			
			if( _loginRewardDataList[i].mDays == 3 ){
				_3DaysReward = _loginRewardDataList[i].mReward;
			}else if( _loginRewardDataList[i].mDays == 7 ){
				_7DaysReward = _loginRewardDataList[i].mReward;
			}else if( _loginRewardDataList[i].mDays == mRow /*10*/ ){
				_10DaysReward = _loginRewardDataList[i].mReward;
			}
		}
		
		// A preview gets null when no entry has that day count.
		previewRewards[0].SetMailReward(_3DaysReward);
		previewRewards[1].SetMailReward(_7DaysReward);
		previewRewards[2].SetMailReward(_10DaysReward);
	}

	//	冲级
	void RefreshLevelup()
	{
		//	当前等级
		curLevel.text = LocalAccount.Data.mLevel.ToString();

		// 冲级奖励
		List<UserUpgradeTable.Data> _levelUpgradeData = new List<UserUpgradeTable.Data>(UserUpgradeTable.GetAll());
		// Sorted by level, but only the count of this list is used below.
		_levelUpgradeData.Sort((UserUpgradeTable.Data x, UserUpgradeTable.Data y) => {return x.mLevel.CompareTo(y.mLevel);});

		// Grows or shrinks the proxy list to one proxy per entry, releasing surplus proxies from
		// the front.
		int diff = _levelUpgradeData.Count - mTargets.Count;
		for (int i=0; i<diff; ++i)
		{
			ScrollItemProxy<WelfareLevelupRewardItem> _target = mTargetPool.Allocate();
			_target.Parent = levelupScrollview.transform;
			mTargets.Add(_target);
		}
		
		if (diff < 0)
		{
			for (int i=0; i<-diff; ++i)
			{
				mTargets[0].Reset();
				mTargetPool.Release(mTargets[0]);
				mTargets.RemoveAt(0);
			}
		}
		
		for (int i=0; i<mTargets.Count; ++i)
		{
			// Each proxy receives its 1-based position as the table key, so row 0 shows
			// UserUpgradeTable.Get(1).
			mTargets[i].Data = (short)(i+1);
		}
		
		updateHelper.Update(mTargets, mLevelupItemSize, mRow, mCol, true, true, true);
	}

	void OnScrollViewMomentumMove()
	{
		// Scroll steps use the short overload; the full refresh with flags happens only in
		// RefreshLevelup.
		updateHelper.Update(mTargets, mLevelupItemSize, mRow, mCol);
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
		// The panel is hidden at once, then destroyed after 0.2 seconds.
		gameObject.SetActive(false);
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		Destroy(this.gameObject, 0.2f);
	}

	public void OnBackClick()
	{
		Remove();
	}
	
	public void OnSigninClick()
	{
	}

	public void OnRedeemSigninRewardClick()
	{
		ServerUtils.CheckInRewardRedeem();
	}

	// 事件
	void OnMsgCheckIn()
	{
		// A check-in and a check-in reward redeem both refresh only the sign-in page.
		RefreshSignin();
	}
		
	void OnMsgRedeemCheckinReward()
	{
		RefreshSignin();
	}
	
	void OnMsgLoginRewardsRedeem()
	{
		RefreshLogin();
	}
	
	void OnMsgLevelupRewardsRedeem()
	{
		RefreshLevelup();
	}
}
