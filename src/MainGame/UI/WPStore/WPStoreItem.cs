/*
 * Shows one store listing in a scroll list. SetData looks up a tank or exterior entry, fills the
 * icon, name, frame and class sprite, and works out whether the player already owns the item. The
 * stored entry and the ownership flag then drive both click handlers: one opens the tank view, the
 * other starts a purchase after checking the WP ticket balance. Instances are cloned from a shared
 * static template, which must be set before GetNew is called.
 */
using UnityEngine;

public class WPStoreItem : ScrollItem
{
	/// <summary>
	/// Set to false for this item type. Clicks are handled by the two public handlers below.
	/// </summary>
	protected override bool DefaultClickEvent
	{
		get{return false;}
	}

    public static readonly Vector2 Size = new Vector2(500f, 310f);

	public GameObject mQuality;
	public UISprite mBorder;
	public UILabel mName;
	public UISprite mClass;
	public UITexture mIcon;
	public GameObject mOwned;
	public GameObject mBtnPurchase;
	public UISprite mPurchaseIcon;
	public UILabel mPurchaseLabel;
	public UILabel mPrice;

	/// <summary>
	/// One template is shared by every instance. GetNew clones it, so it stays null until
	/// SetTemplate runs.
	/// </summary>
	static GameObject mTemplate;
	
	WPStoreTable.Data mStoreData;
	bool mOwn;

	public static  void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	// call by object pool
	public static WPStoreItem GetNew()
	{
		GameObject _item = GameObject.Instantiate(mTemplate) as GameObject;
		return _item.GetComponent<WPStoreItem>();
	}

	/// <summary>
	/// Accepts either a table ID boxed as a short or an entry itself. Any other type is ignored,
	/// and the item keeps showing its previous data.
	/// </summary>
	public override void SetData( object data )
	{
		if (data is short) {
			SetData((short)data);
		} else if (data is WPStoreTable.Data) {
			SetData(data as WPStoreTable.Data);
		}
	}

	public void SetData( short itemID )
    {
		WPStoreTable.Data _data = WPStoreTable.Get(itemID);
		SetData(_data);
    }

    public void SetData(WPStoreTable.Data itemData)
    {
		mStoreData = itemData;
		
    	TankTable.Data _tank = null;
    	ExteriorTable.Data _ext = null;
    	// Reset before the type checks so a reused item never keeps an earlier ownership result.
    	// With null data, the widgets keep their last state.
    	mOwn = false;
		
		if (itemData != null) {
	    		
	    	if (itemData.mType == (int)ERewardType.TANK) {
	    		_tank = TankTable.Get(itemData.mKind);
    			ABM.Bind("ui/icon/tank", _tank.mNameKey, mIcon);
				mName.text = Localization2.GetBold(_tank.mNameKey);
				
				mQuality.gameObject.SetActive(false);
				mBorder.spriteName = "tank_item_frame";

				Instance.Vehicle _vehicle = LocalInventory.GetVehicleByKind(itemData.mKind);
				mOwn = null != _vehicle && _vehicle.mOwned;
			}
			else if (itemData.mType == (int)ERewardType.EXTERIOR) {
				_ext = ExteriorTable.Get(itemData.mKind);
	    		_tank = TankTable.Get(_ext.mTankKind);
    			ABM.Bind("ui/icon/tank", _ext.mNameKey, mIcon);
				mName.text = Localization2.GetBold(_ext.mNameKey);

				// Exterior kinds of 200 and above get the quality marker and the purple frame. For
				// example, kind 205 gets both, while kind 150 gets the plain frame.
				if (_ext.mKind >= 200)
				{
					mQuality.gameObject.SetActive(true);
					mBorder.spriteName = "tank_item_frame_purple";
				}
				else
				{
					mQuality.gameObject.SetActive(false);
					mBorder.spriteName = "tank_item_frame";
				}

				mOwn = (null != LocalInventory.GetExteriorByKind(itemData.mKind));
			}
			// Both branches set _tank; for an exterior it is the tank the exterior belongs to. A
			// tank class of 2 yields the sprite "class_2".
			mClass.spriteName = "class_" + ((int)(_tank.mClass)).ToString();

			// 更新按钮：购买/已拥有
    		mPrice.text = string.Format(":wp{0}", itemData.mPrice);
			// Owned items show the owned marker and hide both the purchase button and the price.
			// Unowned items show the reverse.
			mOwned.gameObject.SetActive(mOwn);
			mBtnPurchase.gameObject.SetActive(!mOwn);
			mPrice.gameObject.SetActive(!mOwn);
    	}
    }

    /* 事件 */
    public void OnContentClick()
    {
    	if (mStoreData != null)
    	{
	    	if (mStoreData.mType == (int)ERewardType.TANK)
	    	{
    			TankPanel.Show(mStoreData.mKind, -1, typeof(WPStorePanel));
			}
			else if (mStoreData.mType == (int)ERewardType.EXTERIOR)
			{
				// An exterior opens the tank view on its own tank with the exterior kind
				// preselected. A tank passes -1 instead.
				ExteriorTable.Data _data = ExteriorTable.Get(mStoreData.mKind);
				TankPanel.Show(_data.mTankKind, _data.mKind, typeof(WPStorePanel));
			}
		}
    }
    
    public void OnPurchaseClick()
    {
    	if (mOwn)
    	{
    		Popup.Show(Localization2.Get("wpstore_owned"));
    		return;
    	}
    	
    	if (mStoreData != null)
    	{
    		// A balance equal to the price is enough, so 100 tickets buy a 100-ticket item.
    		if (LocalAccount.Data.mWPTicket < mStoreData.mPrice)
	    	{
	    		CurrencyShortage.Show(CurrencyShortage.CurrencyType.WPTicket);
	    	}
	    	else
	    	{
	    		// The confirm text takes the price as {0} and the displayed name as {1}.
	    		ServerUtils.WPStorePurchase(mStoreData.mID, string.Format(Localization2.Get("wpstore_purchase_confirm"), mStoreData.mPrice, mName.text));
	    	}
    	}
    }
}
