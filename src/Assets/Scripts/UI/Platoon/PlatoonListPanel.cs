/*
 * Shows a pageable, pull-to-refresh list of published platoons in an NGUI scroll view, and sends a
 * join request for the one the player picks. Show and Refresh reset the widgets and call
 * RequestList, which queues StateRequestOnList on the object's coroutine queue. That coroutine
 * sends a request carrying mLastPublishTime and waits while mWaitingList is set;
 * OnMsgPlatoonListRequest then adds rows, advances the cursor and clears the flag. Update and the
 * scroll-view callbacks watch the panel's y offset to turn the pull arrow, load the next page near
 * the bottom, reload after a long pull, and slide the refresh button in or out.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Calc = ProtoCalculateServer;

public class PlatoonListPanel : MonoBehaviour
{
    /// <summary>
    /// A pull past the top (y below 0) of more than this many units starts a reload when released;
    /// a shorter pull only springs back.
    /// </summary>
    static protected float resetDragThreshold = 150;
    /// <summary>
    /// Half the visible list height, used both by the next-page check in Update and when placing
    /// the load-more widget.
    /// </summary>
    static protected float halfScrollHeight = 411;

    public GameObject platoonItemTemplate;
    public UIScrollView scrollview;
    public UIGrid grid;
    public UISprite requestFirst;
    public UISprite requestAgain;
    public UIWidget requestMore;
    public UILabel nonOnList;
    public UIButton2 buttonRefresh;
    public UIButton2 buttonCreate;

    /// <summary>
    /// Paging cursor: the publish time of the last platoon received, sent with each request, where
    /// 0 asks for the first page.
    /// </summary>
    long mLastPublishTime;
    List<PlatoonItem> mPlatoonItems = new List<PlatoonItem>();
    /// <summary>
    /// Set when a request goes out and cleared by the reply handler; the request coroutine polls it
    /// every frame.
    /// </summary>
    bool mWaitingList;
    /// <summary>
    /// Panel y at the last direction check, used by Update to tell which way the list is scrolling.
    /// </summary>
    float mLastPos;

    Events.Handler mSelectPlatoonItemHandler;

    void Start()
    {
        scrollview.onDragFinished = OnScrollDragFinish;
        scrollview.onDragStarted = OnScrollDragStart;
        scrollview.onMomentumMove = OnScrollMomentumMove;

        // The handler is kept so that OnDestroy can remove this same subscription.
        mSelectPlatoonItemHandler = Events.Subscribe<int>(EventEnum.PlatoonItemSelect, OnSelectPlatoonItem);
    }

    void OnDestroy()
    {
        Events.Unsubscribe(EventEnum.PlatoonItemSelect, mSelectPlatoonItemHandler);
    }

    public void Show()
    {
        TransitionIn();
    }
    public void Hide()
    {
        TransitionOut();
    }

    void TransitionIn()
    {
        gameObject.SetActive(true);

        // The layer is snapped hidden first so that Show starts from the hidden state.
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent1);
        UIHider.Show(UIHider.Layer.SecondaryContent1);

        FallbackOriginalStatus();

        RequestList(true);
    }

    void TransitionOut()
    {
        // Stops any pending list request before the rows it would fill are destroyed.
        if (Coroutines.Busy(gameObject))
            Coroutines.Clear(gameObject);
        foreach (var item in mPlatoonItems)
            DestroyImmediate(item.gameObject);
        mPlatoonItems.Clear();

        gameObject.SetActive(false);
    }

    void Update()
    {
        float posY = scrollview.panel.cachedTransform.localPosition.y;

        // While the list is pulled below its top, the arrow's z angle follows the pull, so a pull
        // to y = -90 turns it to -90 degrees.
        if (scrollview.isDragging && posY < 0)
        {
            if (requestAgain.GetComponent<ConstantRotation>().enabled)
                requestAgain.GetComponent<ConstantRotation>().enabled = false;
            requestAgain.transform.localEulerAngles = new Vector3(requestAgain.transform.localEulerAngles.x, requestAgain.transform.localEulerAngles.y, posY);
        }

        // Near the end of the loaded rows the next page is fetched; with cellHeight 100 and 20
        // rows this fires once y passes 2000 - 822 = 1178, and RequestList drops repeats while a
        // request runs.
        if (requestMore.gameObject.activeSelf && posY > grid.cellHeight * mPlatoonItems.Count - halfScrollHeight * 2)
            RequestList(false);

        // Only a move of more than 30 units from mLastPos counts, so small jitter can't toggle the
        // refresh button.
        if (scrollview.isDragging && Mathf.Abs(posY - mLastPos) > 30)
        {
            // Scrolling back toward the top shows the refresh button, and scrolling further down
            // the list hides it.
            if (posY > 0 && mLastPos > posY && !buttonRefresh.gameObject.activeSelf)
                ButtonRefreshMoveIn();
            else if (mLastPos < posY && buttonRefresh.gameObject.activeSelf)
                ButtonRefreshMoveOut();

            mLastPos = posY;
        }
    }

    public void Refresh()
    {
        FallbackOriginalStatus();

        RequestList(true);
    }


    void ButtonRefreshMoveIn()
    {
        if (buttonRefresh.gameObject.activeSelf) return;

        UIHider.Show(UIHider.Layer.SecondaryContent);
    }
    void ButtonRefreshMoveOut()
    {
        if (!buttonRefresh.gameObject.activeSelf) return;

        UIHider.Hide(UIHider.Layer.SecondaryContent);
    }

    void OnScrollDragStart()
    {
        mLastPos = scrollview.panel.cachedTransform.localPosition.y;
    }

    void OnScrollDragFinish()
    {
        float posY = scrollview.panel.cachedTransform.localPosition.y;

        // With the threshold of 150, a release at y = -100 springs back to 0, while a release at y
        // = -200 holds at -150 with the arrow spinning and reloads from the first page.
        if (posY < 0 && posY > -resetDragThreshold)
            SpringPanel.Begin(scrollview.panel.gameObject, new Vector3(0, 0, 0), 8f);
        else if (posY < -resetDragThreshold)
        {
            requestAgain.GetComponent<ConstantRotation>().enabled = true;
            SpringPanel.Begin(scrollview.panel.gameObject, new Vector3(0, -resetDragThreshold, 0), 8f);
            RequestList(true);
        }
    }

    void OnScrollMomentumMove()
    {
        float posY = scrollview.panel.cachedTransform.localPosition.y;

        // Momentum must not leave the list above its top edge, so it springs back to 0.
        if (posY < 0)
            SpringPanel.Begin(scrollview.panel.gameObject, new Vector3(0, 0, 0), 8f);
    }

    /// <summary>
    /// Puts the list widgets back to their first-load state and rewinds the paging cursor.
    /// </summary>
    void FallbackOriginalStatus()
    {
        // Reset button create charge from server
        buttonCreate.isEnabled = true;

        // Request list fallback original
        requestFirst.gameObject.SetActive(true);
        requestAgain.gameObject.SetActive(false);
        requestMore.gameObject.SetActive(false);

        nonOnList.gameObject.SetActive(false);
        buttonRefresh.gameObject.SetActive(false);
        mLastPublishTime = 0;
    }

    void RequestList(bool reset)
    {
        // Only one request runs at a time; calls made meanwhile are dropped, including page loads
        // from Update.
        if (Coroutines.Busy(gameObject)) return;

        // A reset reloads from the first page, so the old rows are destroyed and the cursor is
        // rewound first.
        if (reset)
        {
            mLastPublishTime = 0;
            foreach (var item in mPlatoonItems)
                DestroyImmediate(item.gameObject);
            mPlatoonItems.Clear();
        }

        Coroutines.Append(gameObject, StateRequestOnList(reset), "RequestList", 0);
    }

    /// <summary>
    /// Runs on the object's coroutine queue: it sends the request, waits for the reply, then
    /// updates the empty label, the load-more widget and the pull arrow.
    /// </summary>
    IEnumerable StateRequestOnList(bool reset)
    {
        ServerUtils.PlatoonListRequest(mLastPublishTime);
        Servers.Forward.Subscribe(UserMessage.PlatoonListRequest, OnMsgPlatoonListRequest);
        mWaitingList = true;

        // OnMsgPlatoonListRequest clears mWaitingList once it has added the rows.
        while (mWaitingList)
            yield return CoroutineUtils.OnUpdate;

        if (requestFirst.gameObject.activeSelf)
            requestFirst.gameObject.SetActive(false);

        nonOnList.gameObject.SetActive(mPlatoonItems.Count == 0);
        // A count at or above Defines.MaxPlatoonsEachRequest means more platoons may exist, so the
        // load-more widget stays shown.
        requestMore.gameObject.SetActive(mPlatoonItems.Count >= Defines.MaxPlatoonsEachRequest);
        if(requestMore.gameObject.activeSelf)
        {
            // Places the widget below the last row: with cellHeight 100 and 20 rows, min(325 -
            // 2000, -497) = -1675, and with few rows it stays at -497.
            var posY = Mathf.Min(halfScrollHeight - 86 - grid.cellHeight * mPlatoonItems.Count, -halfScrollHeight - 86);
            requestMore.transform.localPosition = new Vector3(0, posY, 0);
            requestMore.gameObject.SetActive(true);
        }

        requestAgain.gameObject.SetActive(false);

        if (reset)
        {
            scrollview.RestrictWithinBounds(true);
            SpringPanel.Begin(scrollview.panel.gameObject, new Vector3(0, 0, 0), 8f);
            requestAgain.GetComponent<ConstantRotation>().enabled = false;
        }

        requestAgain.gameObject.SetActive(true);

        // Ends the reply subscription taken when this request started.
        Servers.UnsubForward(UserMessage.PlatoonListRequest);
    }

    void OnMsgPlatoonListRequest(BinaryReader br)
    {
        // The reply holds an Int16 count followed by that many PlatoonPublished records.
        short publishedCount = br.ReadInt16();

        for (short i = 0; i < publishedCount; i++)
        {
            var publishedData = new DataStructure.PlatoonPublished();
            publishedData.Read(br);
            // After the loop the cursor holds the last record's time, so the next page request
            // continues from there.
            mLastPublishTime = publishedData.mPublishTime;

            GameObject go = Instantiate(platoonItemTemplate);
            PlatoonItem item = go.GetComponent<PlatoonItem>();
            GameUtility.Parent(go.transform, grid.transform);

            item.Set(publishedData);

            mPlatoonItems.Add(item);
        }

        // All new rows are laid out in one pass once they have been added.
        grid.Reposition();

        mWaitingList = false;
    }

    public void OnButtonRefresh()
    {
        RequestList(true);

        // The refresh button hides once it is used and comes back on the next upward scroll.
        ButtonRefreshMoveOut();
    }

    void OnSelectPlatoonItem(int platoonID)
    {
        ServerUtils.PlatoonJoin(platoonID);
    }

    public void OnButtonQuickJoin()
    {
        ServerUtils.PlatoonQuickJoin();
    }
}
