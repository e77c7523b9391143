/*
 * Lays out scroll-list proxies in a grid and shows only those near the visible part of a
 * UIScrollView. Update stores the list and grid shape, reads the panel's clip region, and can
 * reset the scroll view. RefreshTargetsVisible then sets each proxy's position and visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollItemHelper<T> where T : ScrollItem {
	private UIScrollView mTargetScrollView;
	private List<ScrollItemProxy<T>> mTargets;
	private int mCol;
	private int mRow;
	private Vector2 mItemSize;
	private Vector2 mOffset;
	private Vector2 mScrollSize;

	public ScrollItemHelper(UIScrollView scrollView) {
		mTargetScrollView = scrollView;
	}

	public void Update(List<ScrollItemProxy<T>> items, Vector2 itemSize, int row, int col, bool reset = false, bool locate = false, bool dirty = false) {
		mTargets = items;
		mItemSize = itemSize;
		mCol = col;
		mRow = row;
		
		// With no panel there is no clip data, so nothing is placed, though the new list and sizes
		// are still stored.
		if (null == mTargetScrollView.panel) {
			return;
		}
		
		mOffset = new Vector2(mTargetScrollView.panel.baseClipRegion.x + mTargetScrollView.transform.localPosition.x + mTargetScrollView.panel.clipOffset.x, mTargetScrollView.panel.baseClipRegion.y + mTargetScrollView.transform.localPosition.y + mTargetScrollView.panel.clipOffset.y);
		mScrollSize = new Vector2((float)mTargetScrollView.panel.width, (float)mTargetScrollView.panel.height);

		if (reset) {
			//	重置位置、Clip 等操作首
			//	重置了 ScrollView 之后，其中的 ScrollProxy 均位于初始位置，把它们都 LocateTo() 回正确的位置
			mTargetScrollView.MoveRelative(Vector3.zero);
			mTargetScrollView.ResetPosition();
		}

		RefreshTargetsVisible(locate, dirty);
	}

	private void RefreshTargetsVisible(bool locate, bool dirty) {
		int x = 0;
		int y = 0;
		
		// 确定那些 ScrollItemProxy 要显示那些不显示
		if (dirty) {
			// m and n put item 0 at the top-left of the clip area. With 100x50 items, a 400x300
			// area and 4 columns, m is -150 and n is 125, so item 5 (column 1, row 1) lands at
			// (-50, 75).
			float m = (mItemSize.x * 0.5f - mScrollSize.x * 0.5f);
			float n = (mScrollSize.y * 0.5f - mItemSize.y * 0.5f);

			//	刷新 Target 应该显示的位置
			for (int i = 0; i < mTargets.Count; i++) {
				x = i % mCol;
				y = i / mCol;
				mTargets[i].Pos = new Vector2(mItemSize.x * x + m, n - mItemSize.y * y);
			}
		}

		Vector2 currentOffset = mTargetScrollView.panel.clipOffset + mOffset - new Vector2(mScrollSize.x * 0.5f, 0);
		// Estimates the index near the middle of the view from the vertical scroll. Items within
		// row times column indices of it either side are shown; a negative estimate leaves every
		// proxy unchanged.
		int atIndex = (int)(((-currentOffset.y / mItemSize.y) + mRow * 0.5f) * mCol + mCol * 0.5f);
		
		if (atIndex < 0) {
			return;
		}


		int realShowCount = mRow * mCol;
		for (int i = 0; i < mTargets.Count; i++) {
			if (i > atIndex - realShowCount && i < atIndex + realShowCount) {
				mTargets[i].Visible = true;
				// Only shown items may tween; hidden ones jump so they are already in place when
				// shown again.
				mTargets[i].LocateTo(mTargets[i].Pos, locate);
			}
			else {
				mTargets[i].Visible = false;
				mTargets[i].LocateTo(mTargets[i].Pos, false);
			}
		}
	}

	private int BinarySearch(int begin, int end) {
		if (begin > end) {
			return -1;
		}
		int half = (begin + end) / 2;
		int ret = Occluded(mTargets[half]);
		if (ret == 0) {
			return half;
		}
		else if (ret < 0) {
			return BinarySearch(begin, half - 1);
		}
		else {
			return BinarySearch(half + 1, end);
		}
	}

	private int Occluded(ScrollItemProxy<T> mip) {
		return Occluded(mip.Pos);
	}

	/// <summary>
	/// Returns -1 when the item is wholly left of or below the clip rect, 1 when wholly right or
	/// above, and 0 when they overlap.
	/// </summary>
	private int Occluded(Vector2 pos) {
		Rect scrollRect = new Rect(mTargetScrollView.panel.clipOffset + mOffset - new Vector2(mScrollSize.x * 0.5f, 0), mScrollSize);
		Rect itemRect = new Rect(pos, mItemSize);
		
		if ((itemRect.xMax < scrollRect.xMin) || (itemRect.yMax < scrollRect.yMin)) {
			return -1;
		}
		else if ((itemRect.xMin > scrollRect.xMax) || (itemRect.yMin > scrollRect.yMax)) {
			return 1;
		}
		else {
			return 0;
		}
	}
}
