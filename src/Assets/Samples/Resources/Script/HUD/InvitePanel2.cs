/*
 * Shows a drop-in panel that lists contacts from LocalContacts as invite targets in a scroll view.
 * Rows are pooled proxies. Only rows near the visible band get real UI instances, and a binary
 * search over the rows' fixed vertical positions finds which rows those are. Init must run first:
 * it records the scroll view's original offset and height, sets the row template, and subscribes
 * contact and platoon events that each rebuild the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvitePanel2 : MonoBehaviour
{
    public UIWidget window;
    public UIButton2 btnFriendGroup;
    public UIButton2 btnCompanyGroup;
    public UIScrollView mTargetsScrollView;
    public GameObject mIniviteTargetTemplate;
    /// <summary>
    /// Half-width of the window of rows kept active around the row found in view: indices closest-7
    /// through closest+7, so at most 15 rows.
    /// </summary>
    const int mPageSize = 8;
    float mScrollOffset;     ///< Record the original position of the scroll view
    float mScrollHeight;     ///< Record the original height of the scroll view
    bool inited = false;	

	private ObjectPool<InviteTargetItemProxy> mTargetPool = new ObjectPool<InviteTargetItemProxy>();
    private List<InviteTargetItemProxy> mTargets = new List<InviteTargetItemProxy>();
    private readonly Vector2 mTargetItemSize = new Vector2(1578.0f, 180.0f);

    public delegate void Callback(int[] targets);
    private Callback mCallback;

    private int mMaxInvites;

    private void OnDisable()
    {
    }
    private void Init()
    {
        if (inited) return;
        // Combines the clip region centre, the scroll view's local y and its clip offset at that
        // moment into one baseline. Occluded later adds the live clipOffset.y on top of this
        // baseline.
        mScrollOffset = mTargetsScrollView.panel.baseClipRegion.y + mTargetsScrollView.transform.localPosition.y + mTargetsScrollView.panel.clipOffset.y;
        mScrollHeight = mTargetsScrollView.panel.height;
        mTargetsScrollView.onMomentumMove = OnScrollViewMomentumMove;


        InviteTargetItem.SetTemplate(mIniviteTargetTemplate);
        Events.Subscribe(EventEnum.ContactUpdateIndividual, OnContactUpdate);

        Events.Subscribe(EventEnum.PlatoonOtherJoin, OnOtherJoin);
        Events.Subscribe(EventEnum.PlatoonRoomRefresh, OnRoomRefresh);
        inited = true;
        RefreshFriendList();
    }

    void OnRoomRefresh()
    {
        RefreshFriendList();
    }
    public void Show(int maximum, Callback cb)
    {
        mMaxInvites = maximum;
        mCallback = cb;
        Coroutines.Clear(gameObject, false);
        gameObject.SetActive(true);

        window.transform.localPosition = Vector3.zero;
        UIAnimation.DropIn(window.gameObject);
        if (!inited)
        {
            Init();
        }
        RefreshFriendList();
    }

    // Refresh Friends
    public void RefreshFriendList()
    {
        List<LocalContacts.Contact> friends = LocalContacts.ObtainContactListByStatus(true);
        // A positive diff takes that many proxies from the pool. A negative diff returns the
        // surplus, removed from the front of the list, after Reset has hidden each one and dropped
        // its data.
        int diff = friends.Count - mTargets.Count;
        for (int i = 0; i < diff; ++i)
        {
            InviteTargetItemProxy mip = mTargetPool.Allocate();
            mip.Parent = mTargetsScrollView.transform;
            mTargets.Add(mip);
        }
        if (diff < 0)
        {
            for (int i = 0; i < -diff; ++i)
            {
                mTargets[0].Reset();
                mTargetPool.Release(mTargets[0]);
                mTargets.RemoveAt(0);
            }
        }
        for (int i = 0; i < mTargets.Count; ++i)
        {
            mTargets[i].Data = friends[i];
            // Rows stack downward from the top: with a scroll height of 1000, row 0 sits at 410
            // and row 1 at 230, so y falls as the index rises, which BinarySearch relies on.
            mTargets[i].Pos = new Vector2(0.0f, mScrollHeight * 0.5f - mTargetItemSize.y * i - mTargetItemSize.y * 0.5f);
        }
        RefreshTargetsVisible(true);
    }

    // Refresh Company Members
    public void RefreshCompanyMemberList()
    {
    }

    private void OnContactUpdate()
    {
        RefreshFriendList();
    }

    private void OnOtherJoin()
    {
        RefreshFriendList();
    }
    void OnScrollViewMomentumMove()
    {
        RefreshTargetsVisible(false);
    }

    public void RefreshTargetsVisible(bool reset)
    {
        if (reset)
        {
            mTargetsScrollView.MoveRelative(Vector3.zero);
            mTargetsScrollView.ResetPosition();
        }
        int closest = BinarySearch(0, mTargets.Count - 1);
        // When no row overlaps the view, as with an empty list, the visibility flags are left
        // unchanged.
        if (closest < 0) return;
        for (int i = 0; i < mTargets.Count; ++i)
        {
            mTargets[i].Visible = (i > closest - mPageSize && i < closest + mPageSize);
        }
    }

    /// <summary>
    /// Find the closest visible item index position.
    /// </summary>
    int BinarySearch(int begin, int end)
    {
        if (begin > end)
        {
            return -1;
        }
        int midIndex = (begin + end) / 2;
        // Occluded's sign steers the search: -1 means the row lies below the view, so the match is
        // at a lower index; 1 means the row lies above, so the match is at a higher index.
        int result = Occluded(mTargets[midIndex]);
        if (result == 0) return midIndex;
        if (result < 0) return BinarySearch(begin, midIndex - 1);
        else return BinarySearch(midIndex + 1, end);
    }
    int Occluded(InviteTargetItemProxy mip)
    {
        return Occluded(mip.Pos);
    }
    int Occluded(Vector2 pos)
    {
        float top, bottom;
        // Despite their names, top holds the lower y edge of the visible band and bottom the upper
        // edge, one scroll height above it.
        top = mTargetsScrollView.panel.clipOffset.y + mScrollOffset - mScrollHeight * 0.5f;
        float itemTop = pos.y + mTargetItemSize.y * 0.5f;
        if (itemTop < top)
            return -1;
        float itemBottom = pos.y - mTargetItemSize.y * 0.5f;
        bottom = top + mScrollHeight;
        if (bottom < itemBottom)
            return 1;

        return 0;
    }

    public void OnButtonInviteClick()
    {
        List<int> targets = new List<int>();
        if (mCallback != null)
        {
            mCallback(targets.ToArray());
        }
    }
}
