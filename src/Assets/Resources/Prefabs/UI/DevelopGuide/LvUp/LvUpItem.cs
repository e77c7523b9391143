/*
 * Shows one level card: lock state, arrows, link, a redeem button and the rewards for that level.
 * Setup compares the account level with the card level and checks whether the level is already
 * marked. Refresh switches the card to its redeemed look when its own level is marked. Clicking
 * the button records the mark.
 */
using UnityEngine;

public class LvUpItem : MonoBehaviour
{
    public GameObject pItem;
    public UISprite pHint;
    public UISprite pLvUnlock;
    public UISprite pLvCurrent;
    public UISprite pLvLock;
    
    public UILabel pLv;

    public UISprite pGrayArrow;
    public UISprite pYellowArrow;
    public UISprite pLink;
    public UIButton2 pRedeemBtn;
    public UILabel pRedeemBtnLabel;

    public UIGrid pGrid;
    short mLv;
    public void Setup(short lv, UserUpgradeTable.Data data, bool isLast)
    {
        mLv = lv;
        pLv.text = string.Format("LV.{0}", lv);
        short curLv  = LocalAccount.Data.mLevel;
        bool isMark = LocalLvRewardMark.Marks.Contains(lv);
        // Exactly one of current, lock and unlock is active. For example, with curLv 5, card 3
        // shows unlock, card 5 shows current and card 7 shows lock.
        pLvCurrent.gameObject.SetActive(curLv == lv);
        pLvLock .gameObject.SetActive(curLv < lv);
        pLvUnlock.gameObject.SetActive(curLv > lv);
        pGrayArrow.gameObject.SetActive(curLv !=lv);
        pYellowArrow.gameObject.SetActive(curLv == lv);
        pLink.gameObject.SetActive(!isLast);

        // The hint and an enabled button appear only when the level is reached and not yet marked.
        pHint.gameObject.SetActive(curLv >= lv && !isMark);
        
        pRedeemBtn.gameObject.SetActive(curLv >= lv);
        pRedeemBtn.isEnabled = !isMark && curLv >= lv;

        // The "already redeemed" text appears only when the level is both reached and marked.
        string btnLabel = (!isMark || curLv < lv) ? "developguide_redeem" : "developguide_redeem_already";
        pRedeemBtnLabel.text = Localization2.Get(btnLabel);

        // Each reward gets its own LvUpRewardItem, and all of them share the same localized title.
        foreach (DataStructure.Reward reward in data.mRewards)
        {
            GameObject temp = Instantiate(pItem) as GameObject;
            LvUpRewardItem lvUpItem = temp.GetComponent<LvUpRewardItem>();
            lvUpItem.Setup(Localization2.Get("developguide_lvreward"), reward);
            temp.transform.SetParent(pGrid.transform, false);
        }
        pGrid.Reposition();
    }

	public void Refresh(short lv)
	{
		// Refresh is called with every marked level, so a card changes only for its own.
		if (lv != mLv)
		{
			return;
		}
		pHint.gameObject.SetActive(false);
		pRedeemBtn.isEnabled = false;
		pRedeemBtnLabel.text = Localization2.Get("developguide_redeem_already");
	}

	public void OnButtonRedeemClicked()
	{
        // This does not change the card itself. The card updates only when Refresh is later called
        // with this level.
        LocalLvRewardMark.AddLvRewardMark(mLv);
	}

}
