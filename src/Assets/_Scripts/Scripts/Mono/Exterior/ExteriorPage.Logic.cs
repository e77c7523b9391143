/*
 * A page for browsing, previewing, equipping and buying exteriors for one vehicle. TrasitionIn
 * initializes once, creates a 3D exhibition scene, rebuilds the list with a default entry first,
 * and selects the equipped exterior. Cells raise ExteriorSelected, and the page then updates the
 * preview, action buttons and bonus label. Equip and purchase requests go to the server, and the
 * ExteriorEquip event refreshes buttons and cell badges. TrasitionOut destroys the exhibition
 * scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExteriorPage : MonoBehaviour
{
	public GameObject template;
	public UIScrollView scrollview;
	public Transform buttonEquip;
	public Transform buttonPurchase;
	public Transform buttonActivity;
	public Transform unablePurchase;
	public UILabel purchasePrice;
    public UILabel bonus;
	private ScrollItemHelper<ExteriorItem> scrollHelper;


	/// <summary>
	/// The pool recycles cell proxies, and mTargets holds them in display order.
	/// </summary>
	private ObjectPool<ScrollItemProxy<ExteriorItem>> mTargetPool = new ObjectPool<ScrollItemProxy<ExteriorItem>>();
	private List<ScrollItemProxy<ExteriorItem>> mTargets = new List<ScrollItemProxy<ExteriorItem>>();

	/// <summary>
	/// The cell size and the 1-column, 8-row grid are passed on every scrollHelper.Update call.
	/// </summary>
	Vector2 mItemSize = new Vector2(426, 200);
	const int mCol = 1;
	const int mRow = 8;


	bool mInitialized;
	float exhibitionCameraDistance = -16.43f;
	float exhibitionCameraSpring = 0.0f;

	ExhibitionScene mExhibition2;

	private Instance.Vehicle mVehicle;
	private short mSelectedExteriorKind;

	/// <summary>
	/// Guarded by mInitialized so that event handlers are subscribed only once across repeated
	/// transitions.
	/// </summary>
	private void Intialize()
	{
		Events.Subscribe<short>(EventEnum.ExteriorSelected, OnExteriorSelected);
        Events.Subscribe<Instance.Vehicle>(EventEnum.ExteriorEquip, OnExteriorEquip);
        
        ExteriorItem.SetTemplate(template);
        scrollHelper = new ScrollItemHelper<ExteriorItem>(scrollview);
        scrollview.onMomentumMove = OnScroll;
		
		mInitialized = true;
	}

    void OnScroll()
	{
        scrollHelper.Update(mTargets, mItemSize, mRow, mCol);
	}
    
    public void TrasitionIn(Instance.Vehicle vehicle)
	{
		if (!mInitialized) Intialize();
		
		if (mExhibition2 == null) mExhibition2 = ExhibitionScene.Create();
		Int16 curExteriorKind = 0;
		// -1 means no exterior is equipped, which is shown as the default kind 0.
		if (vehicle.mExterior != -1)
		{
		    var curExterior = LocalInventory.Get<Instance.Exterior>(vehicle.mExterior);
		    if (curExterior != null)
		    {
		        curExteriorKind = curExterior.mKind;
		    }
		}
		mExhibition2.SetVehicle(vehicle.mKind, curExteriorKind, false);
		mExhibition2.TurnOn();
		//Hard Code for UI Rotation
		mExhibition2.SetCameraRotation(1.0f * 180, -22);

		mExhibition2.ResetCameraRotation();
		mExhibition2.SetCameraDistance(exhibitionCameraDistance, false, exhibitionCameraSpring);

        // mVehicle must be set before Refresh and OnExteriorSelected, which both read it.
        mVehicle = vehicle;
        Refresh();
        
        OnExteriorSelected(curExteriorKind);
    }

	public void TrasitionOut()
	{
		if (mExhibition2 != null)
		{
			mExhibition2.Remove();
			mExhibition2 = null;
		}
	}
    
    void Refresh()
    {
        var exteriors = ExteriorTable.GetByTank(mVehicle.mKind);

        // One extra row holds the default look, so 3 table exteriors give 4 rows.
        var scrollCount = exteriors.Count + 1;
        var change = scrollCount - mTargets.Count;
		for (int i = 0; i < change; i++)
		{
			var t = mTargetPool.Allocate();
            t.Parent = scrollview.transform;
			mTargets.Add(t);
		}

		// Surplus proxies are released from the front. Every remaining proxy is reassigned data
		// below, so which ones go does not matter.
		if (change < 0)
		{
			for (int i = 0; i < -change; i++)
			{
				mTargets[0].Reset();
				mTargetPool.Release(mTargets[0]);
				mTargets.RemoveAt(0);
			}
		}

		for (int i = 0; i < mTargets.Count; i++)
		{
		    if (i == 0)
		    {
                mTargets[i].Data = new Pair<short, short>(mVehicle.mKind, 0);
		    }
		    else
			{
                mTargets[i].Data = new Pair<short, short>(mVehicle.mKind, exteriors[i-1].mKind);
			}
		}

        scrollHelper.Update(mTargets, mItemSize, mRow, mCol, true, true, true);
    }
    
    /// <summary>
    /// Matches by kind. If no cell has the kind, every cell is deselected and the preview, buttons
    /// and bonus stay as they were.
    /// </summary>
    void OnExteriorSelected(short exteriorKind)
	{
		foreach (var target in mTargets)
		{
			ExteriorItem item = target.Instance;
			if (item.ExteriorKind == exteriorKind)
			{
                item.Selected = true;
                mExhibition2.SetVehicle(mVehicle.mKind, exteriorKind, false);
                mSelectedExteriorKind = exteriorKind;
                RefreshButtonSatus();
                RefreshBonus();
			}
			else
			{
				item.Selected = false;
			}
		}
	}

	/// <summary>
	/// With the selection already equipped, no button shows. With the default or an owned exterior
	/// selected, Equip shows. Otherwise kinds below 200 show Purchase, or the unable notice when
	/// the vehicle is not owned, and kinds of 200 and up show the activity button.
	/// </summary>
	private void RefreshButtonSatus()
	{
        Int16 curExteriorKind = 0;
        if (mVehicle.mExterior != -1)
        {
            var curExterior = LocalInventory.Get<Instance.Exterior>(mVehicle.mExterior);
            if (curExterior != null)
            {
                curExteriorKind = curExterior.mKind;
            }
        }

        if (curExteriorKind == mSelectedExteriorKind)
        {
            buttonEquip.gameObject.SetActive(false);
            buttonPurchase.gameObject.SetActive(false);
            unablePurchase.gameObject.SetActive(false);
            buttonActivity.gameObject.SetActive(false);
        }
        else
        {
            var exterior = LocalInventory.GetExteriorByKind(mSelectedExteriorKind);
            if (mSelectedExteriorKind == 0 || exterior != null)
            {
                buttonEquip.gameObject.SetActive(true);
                buttonPurchase.gameObject.SetActive(false);
                unablePurchase.gameObject.SetActive(false);
                buttonActivity.gameObject.SetActive(false);
            }
            else
            {
                buttonEquip.gameObject.SetActive(false);
                
                if (mVehicle.mOwned)
                {
                    unablePurchase.gameObject.SetActive(false);
                    buttonPurchase.gameObject.SetActive(mSelectedExteriorKind < 200);
					buttonActivity.gameObject.SetActive(mSelectedExteriorKind >= 200);
                }
                else
                {
                    unablePurchase.gameObject.SetActive(mSelectedExteriorKind < 200);
                    buttonPurchase.gameObject.SetActive(false);
					buttonActivity.gameObject.SetActive(mSelectedExteriorKind >= 200);
				}


                var data = ExteriorTable.Get(mSelectedExteriorKind);
                purchasePrice.text = data.mTicket.ToString();
            }
        }

	}

    void RefreshBonus()
    {
        var data = ExteriorTable.Get(mSelectedExteriorKind);
        if (data != null)
        {
            // Shows the magnitude as a rounded percent, so 0.05 and -0.05 both read "+5%". With no
            // table entry, the label is cleared.
            bonus.text = GameUtility.AugmentTypeToString(data.mAugmentType) + "+" + Mathf.Abs(Mathf.Round(data.mAugmentData * 100)) + "%";
        }
        else
        {
            bonus.text = string.Empty;
        }
    }

	public void OnButtonEquip()
	{
	    // The default look is equipped by sending -1, meaning no exterior.
	    if (mSelectedExteriorKind == 0)
	    {
	        ServerUtils.ExteriorEquip(mVehicle.mID, -1);
	    }
	    else
	    {
            var exterior = LocalInventory.GetExteriorByKind(mSelectedExteriorKind);
            ServerUtils.ExteriorEquip(mVehicle.mID, exterior.mID);
	    }
	}

	public void OnButtonPurchaseEquip()
	{
        var exterior = ExteriorTable.Get(mSelectedExteriorKind);
		// The ticket balance is checked locally first, and a shortage prompt replaces the server
		// request.
		if (LocalAccount.Data.mTicket < exterior.mTicket)
		{
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
			return;
		}
		
		ServerUtils.ExteriorPurchase(mSelectedExteriorKind);
	}

    void OnExteriorEquip(Instance.Vehicle vehicle)
    {
        RefreshButtonSatus();
        
		foreach (var target in mTargets)
		{
            ExteriorItem item = target.Instance;
            item.RefreshStatus();
		}
    }
	
	public void OnButtonActivity()
	{
		WPStorePanel.Show(false);
	}

}
