/*
 * One diamond store entry. Index 0 is the week card and index 1 the month card; both show
 * remaining days. The other indexes are plain diamond packs. A purchase click refuses to extend a
 * card past its cap and otherwise hands the index to StoreDiamond.
 */
using UnityEngine;
using Event = EventEnum;
public class StoreDiamondItem : MonoBehaviour
{
	public UILabel pPrice;
	public UILabel pName;
	public UILabel leftDay;
	
	private short  mIndex;
	private StoreDiamond mMgr;
		
	public void Setup(StoreDiamond mgr,short index,long price,long amount){
		mMgr = mgr;
		mIndex = index;
		pPrice.text = string.Format("[b]:tickets {0}",price.ToString());
		pName.text = string.Format("[b]{0} "+Localization2.Get("shop_diamond"),amount);
		if(leftDay != null){
			int day = (index == 0 ? LocalAccount.GetLeftWeekDay() : LocalAccount.GetLeftMonthDay());
			leftDay.text = string.Format(Localization2.Get("store_left_day"),day);
		}
	}
	
	public void Refresh(){
		if(leftDay != null){
			int day = (mIndex == 0 ? LocalAccount.GetLeftWeekDay() : LocalAccount.GetLeftMonthDay());
			leftDay.text = string.Format(Localization2.Get("store_left_day"),day);
		}
	}
	
	public void OnButtonPurchaseGold(){
		if(mIndex == 0){
			int day = LocalAccount.GetLeftWeekDay();
			// Example: 25 days left plus 7 is 32 > 30, so the week card is refused; month cards
			// cap at 90 days.
			if((day + 7) > 30){
				Notification.Show(Localization2.GetBold("store_max_week_day"),1);
				return;
			}
		}else if(mIndex == 1){
			int day = LocalAccount.GetLeftMonthDay();
			if((day + 30) > 90){
				Notification.Show(Localization2.GetBold("store_max_month_day"),1);
				return;
			}
		}
		mMgr.OnButtonPurchaseGold(mIndex);
	}
}
