/*
 * Builds one reward row per ladder level inside a scroll view, once Start has stored the template
 * and the panel height.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Dark;
using Parameters;

public class LadderSeasonRankBonusPage : LadderPage
{
	public GameObject mTemplate;
	
	public UIScrollView scrollview;
	
	float mScrollHeight;
	
	List<LadderSeasonRankBonusItem> bonusList = new List<LadderSeasonRankBonusItem> ();

	Vector2 mItemSize = new Vector2 (1578f, 186f);
	
	protected override void Start()
	{
		base.Start();

		LadderSeasonRankBonusItem.SetTemplate (mTemplate);
		
		mScrollHeight = scrollview.panel.height;
		
		Refresh ();
	}
	
	void Refresh(){
		
		for(int i = 0; i < bonusList.Count; ++i)
		{
			GameObject.Destroy(bonusList[i].gameObject);
		}
		bonusList.Clear();
		
		for(int lv = 0, totalLv = LadderTable.TotalLv; lv < totalLv; ++lv)
		{
			LadderTable.Data data = LadderTable.Get(lv);

			LadderSeasonRankBonusItem tabItem = LadderSeasonRankBonusItem.GetNew();
			// Passing false keeps the prefab's local transform values under the new parent.
			tabItem.transform.SetParent(scrollview.transform, false);
			// Rows stack down from the panel's top edge. With a height of 1000, level 0 sits at
			// 500 - 0 - 93 = 407 and level 1 at 221.
			tabItem.transform.localPosition = new Vector3(0, mScrollHeight * 0.5f - mItemSize.y * lv - 0.5f * mItemSize.y, 0);

			tabItem.SetData(data);
		}
	}
	
	void OnButtonCloseClick()
	{
		gameObject.SetActive(false);
	}
}
