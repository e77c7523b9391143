/*
 * Keeps the tabs of one group and which of them is on. Start turns on the first tab marked
 * default, or the first tab if none is, and turns every other tab off. SetFocus turns the previous
 * tab off before turning the new one on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISimpleTabGroup : MonoBehaviour
{
	private UISimpleTab mLastFocus = null;
	private List<UISimpleTab> mTabs = new List<UISimpleTab>();

	private void Start()
	{
		mLastFocus = null;
		foreach(var iter in mTabs)
		{
			if(null == mLastFocus && iter.IsDefault)
			{
				iter.OnTabChange(true);
				mLastFocus = iter;
			}
			else 
			{
				iter.OnTabChange(false);
			}
		}

		if(null == mLastFocus && mTabs.Count > 0)
		{
			mTabs[0].OnTabChange(true);
			mLastFocus = mTabs[0];
		}
	}

	private void OnDestory()
	{
		mTabs.Clear();
		mLastFocus = null;
	}

	public void AddTab(UISimpleTab tab)
	{
		if(null != tab && !mTabs.Exists((x)=>{return object.Equals(tab, x);}))
		{
			mTabs.Add(tab);
			tab.OnTabChange(false);
		}
	}

	public void RemoveTab(UISimpleTab tab)
	{
		if(null != tab)
		{
			mTabs.Remove(tab);
		}
	}

	public void SetFocus(UISimpleTab tab)
	{
		// Tabs not registered through AddTab are ignored.
		if(!mTabs.Exists((x)=>{return x == tab;})) return;
		if(null != mLastFocus)
		{
			mLastFocus.OnTabChange(false);
		}

		tab.OnTabChange(true);
		mLastFocus = tab;
	}
}
