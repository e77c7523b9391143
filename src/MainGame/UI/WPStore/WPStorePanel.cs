/*
 * Runs the additively loaded WPStore scene, which has two tabs. The chest tab opens one or five
 * chests for tickets, and the store tab lists every WPStoreTable entry as pooled WPStoreItem rows.
 * Show records which tab to open in a static flag that Start reads. Awake subscribes to purchase
 * and chest-open events, whose handlers rebuild the list or recolour the chest prices. Closing
 * destroys the panel, and OnDestroy then unloads the scene.
 */
using UnityEngine;
using System.Collections.Generic;

// 威望商店
public class WPStorePanel : UISystem
{
	public UITab mTab;
	public ResourceBar mResource;

	public GameObject mChestRoot;
    public GameObject mStoreRoot;
    public UILabel mPrice1;
    public UILabel mPrice5;
    
	public UIScrollView mListingScroll;
	public UIWidget mListingFitter;
	public GameObject mListingTemplate;
	public Transform mListGrid;
	
	ScrollItemHelper<WPStoreItem> scrollHelper;
	/// <summary>
	/// Proxies are recycled here when the list shrinks, so rows are reused rather than recreated
	/// between refreshes.
	/// </summary>
	ObjectPool<ScrollItemProxy<WPStoreItem>> mTargetPool = new ObjectPool<ScrollItemProxy<WPStoreItem>>(0);
	List<ScrollItemProxy<WPStoreItem>> mTargets = new List<ScrollItemProxy<WPStoreItem>>();
    
	Vector2 mScrollSize;
	/// <summary>
	/// Grid layout passed to the scroll helper: four columns and three rows, with each cell
	/// WPStoreItem.Size.
	/// </summary>
	const int column = 4;
	const int rowNum = 3;

    public enum Tab : int
    {
        Chest,
        Store,
    }
    
	/// <summary>
	/// Static so the value survives from Show into the new scene's Start. Show defaults it to the
	/// chest tab.
	/// </summary>
	static bool jumpToChest;

    void Awake()
	{
		Events.Subscribe(EventEnum.WPStorePurchase, OnWPStorePurchase);
		Events.Subscribe(EventEnum.WPChestOpen, OnWPChestOpen);
		
		mListingScroll.gameObject.SetActive(true);
		mScrollSize = new Vector2(mListingScroll.panel.width, mListingScroll.panel.height);
		// Each momentum step re-runs the helper so the rows track the scroll position.
		mListingScroll.onMomentumMove = OnScroll;
		scrollHelper = new ScrollItemHelper<WPStoreItem>(mListingScroll);
		
		// Must run before any store row is created, because WPStoreItem.GetNew clones this
		// template.
		WPStoreItem.SetTemplate(mListingTemplate);
		
		RefreshPrice();
    }

    void Start()
    {
        TransitionIn();
		
		Tab tab = jumpToChest ? Tab.Chest : Tab.Store;
		mTab.SetTab((int)tab);
		OnChangeTab((int)tab);
    }

	public static void Show(bool jump2chest = true)
	{
		jumpToChest = jump2chest;
		UnityEngine.SceneManagement.SceneManager.LoadScene("WPStore", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
		
		UIHider.Show(mChestRoot.transform, false);
		UIHider.Show(mStoreRoot.transform, false);
	}
	
	protected override void TransitionOut()
	{
		UIHider.Hide(transform);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		// Destroying the object triggers OnDestroy, which unloads the scene.
		Destroy(this.gameObject);
	}
	
	void OnDestroy()
	{
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("WPStore");
	}

	public void OnButtonBack()
	{
		Remove();
	}
	
	void OnScroll()
	{
		scrollHelper.Update(mTargets, WPStoreItem.Size, rowNum, column);
	}

	void UpdateList()
	{
		List<WPStoreTable.Data> _storeData = WPStoreTable.AllData;
		// diff is positive when there are more entries than proxies and negative when there are
		// fewer. For example, 10 entries and 12 proxies give -2, so the two front proxies are
		// reset and returned to the pool.
		int diff = _storeData.Count - mTargets.Count;
		
		ScrollItemProxy<WPStoreItem> _target = null;
		for (int i=0; i<diff; ++i)
		{
			_target = mTargetPool.Allocate();
			_target.Parent = mListGrid;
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
		
		// Owned entries sort after unowned ones. List.Sort is unstable, so the order within each
		// group may change between refreshes.
		_storeData.Sort(CompareStoreItem_Owned);
		
		for (int i=0; i<mTargets.Count; ++i)
		{
			mTargets[i].Data = _storeData[i];
		}

		// Full refresh after the data is reassigned; OnScroll uses the shorter overload.
		scrollHelper.Update(mTargets, WPStoreItem.Size, rowNum, column, true, true, true);
	}
	
	/* 抽奖 */
	void RefreshPrice()
	{
		string colorTankFlag = "D52728FF", colorNumWhite = "FFFFFFFF";
		// Each price is wrapped in NGUI colour markup: the first colour when the ticket balance is
		// below that price, white otherwise. With 40 tickets and a single-open price of 50, the
		// single price gets the first colour.
		mPrice1.text = string.Format("[{0}]{1}[-]", LocalAccount.Data.mTicket < Defines.WPChestPrice[(int)ChestCount.Once] ? colorTankFlag : colorNumWhite, Defines.WPChestPrice[(int)ChestCount.Once]);
		mPrice5.text = string.Format("[{0}]{1}[-]", LocalAccount.Data.mTicket < Defines.WPChestPrice[(int)ChestCount.Five] ? colorTankFlag : colorNumWhite, Defines.WPChestPrice[(int)ChestCount.Five]);
	}
	

	void RefreshResource(Tab tab)
	{
		// The chest tab shows gold, diamond and ticket balances; the store tab shows only WP
		// tickets.
		mResource.ShowGold = (tab == Tab.Chest);
		mResource.ShowDiamond = (tab == Tab.Chest);
		mResource.ShowTicket = (tab == Tab.Chest);
		mResource.ShowWPTicket = (tab == Tab.Store);
	}

    public void OnChangeTab(int index)
    {
        mChestRoot.gameObject.SetActive(index == (int)Tab.Chest);
        mStoreRoot.gameObject.SetActive(index == (int)Tab.Store);
        RefreshResource((Tab)index);
        
        if (index == (int)Tab.Chest)
        {
        	UIHider.Show(mChestRoot.transform, false);
        }
        else if (index == (int)Tab.Store)
        {
        	UIHider.Show(mStoreRoot.transform, false);
        	// Switching to the store rebuilds the list so that ownership and sort order are
        	// current.
        	UpdateList();
        }
    }
    
	public void OnOpenChestClick()
	{
		// The balance is checked locally first. A shortfall opens the shortage popup instead of
		// making a server call.
		if (LocalAccount.Data.mTicket < Defines.WPChestPrice[(int)ChestCount.Once])
		{
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
		}
		else
		{
			ServerUtils.WPChestOpen(0);//次数
		}
	}
	
	public void OnOpenChestFiveClick()
	{
		if (LocalAccount.Data.mTicket < Defines.WPChestPrice[(int)ChestCount.Five])
		{
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
		}
		else
		{
			// 1 requests the five-chest open, where 0 above requests a single one.
			ServerUtils.WPChestOpen(1);
		}
	}
	
	/* 事件 */
	void OnWPStorePurchase()
	{
		UpdateList();
	}

	void OnWPChestOpen()
	{
		RefreshPrice();
	}

	/// <summary>
	/// Returns 1 when only l is owned and -1 when only r is owned, which moves owned entries to the
	/// end. Equal ownership returns 0.
	/// </summary>
	int CompareStoreItem_Owned(WPStoreTable.Data l, WPStoreTable.Data r)
	{
		bool lOwned = GameUtility.HasWPStoreItem(l);
		bool rOwned = GameUtility.HasWPStoreItem(r);

		if (lOwned && rOwned)
		{
		    return 0;
		}
		if (lOwned)
		{
			return 1;
		}
		if (rOwned)
	    {
	        return -1;
	    }
		return 0;
	}
}
