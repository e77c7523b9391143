/*
 * Drives the company page for a member: a header with company info and role-dependent action
 * buttons, a sorted member list, and an event history grouped by calendar day, all read from
 * LocalCompany.Instance. Both lists reuse pooled ScrollItemProxy objects: the proxy list is
 * resized to match the data, Data is assigned by index, and the list is handed to a
 * ScrollItemHelper for layout, with momentum callbacks updating the helper while scrolling. Awake
 * wires up the tabs and company events, and most event handlers rerun some mix of RefreshInfo,
 * RefreshMemberListing and RefreshEventListing. Header buttons open the setting, requests and
 * manager panels or send ServerUtils requests.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class CompanyMember : MonoBehaviour
{
    /// <summary>
    /// RefreshMemberListing keeps mTargets the same length as the member list, and surplus proxies
    /// go back to mTargetPool instead of being destroyed.
    /// </summary>
    ObjectPool<ScrollItemProxy<CompanyMemberItem>> mTargetPool = new ObjectPool<ScrollItemProxy<CompanyMemberItem>>();
    List<ScrollItemProxy<CompanyMemberItem>> mTargets = new List<ScrollItemProxy<CompanyMemberItem>>();

    [Header("member list")]
    [SerializeField]
    UIScrollView mMemberScroll;
    [SerializeField]
    GameObject mMemberRoot;
    [SerializeField]
    GameObject mMemberTemplate;
    [SerializeField]
    UISimpleTab mMemberTab;
    ScrollItemHelper<CompanyMemberItem> mScrollHelper;
    Vector2 mScrollSize;

    const int column = 1;
    const int rowNum = 20;
    #region info
    [Header("info")]
    [SerializeField]
    UISprite mIcon;
    [SerializeField]
    UILabel mName;
    [SerializeField]
    UILabel mLevel;
    [SerializeField]
    UILabel mCount;
    [SerializeField]
    UILabel mNotice;
    [SerializeField]
    UIInput mNoticeInput;
    [SerializeField]
    UIButton mBtnEdit;
    [SerializeField]
    UIButton mBtnSave;
    [SerializeField]
    UIGrid buttonGrid;
    [SerializeField]
    UIButton2 btnRequestList;
    [SerializeField]
    UIButton2 btnInvite;
    [SerializeField]
    UIButton2 btnExpand;
    [SerializeField]
    UIButton2 btnSetting;
    [SerializeField]
    UIButton2 btnQuit;
    #endregion

    #region history
    [Header("history")]
    [SerializeField]
    UIScrollView mEventScroll;
    [SerializeField]
    GameObject mEventRoot;
    [SerializeField]
    GameObject mEventTemplate;
    [SerializeField]
    UISimpleTab mEventTab;    
    ScrollItemHelper<CompanyEventItem> mEventScrollHelper;
    Vector2 mEventScrollSize;

    /// <summary>
    /// Day groups for the history list: each key is the mTime of the newest event on that day, and
    /// each value holds that day's events newest first. Every RefreshEventListing rebuilds it from
    /// scratch.
    /// </summary>
    Dictionary<long, List<DataStructure.CompanyEvent>> mEvents = new Dictionary<long, List<DataStructure.CompanyEvent>>();
    ObjectPool<ScrollItemProxy<CompanyEventItem>> mEventsPool = new ObjectPool<ScrollItemProxy<CompanyEventItem>>();
    /// <summary>
    /// Holds one proxy per day header plus one per event, in display order. A header proxy's Data
    /// is the long day key; an event proxy's Data is the CompanyEvent.
    /// </summary>
    List<ScrollItemProxy<CompanyEventItem>> mEventItems = new List<ScrollItemProxy<CompanyEventItem>>();

    const int eventColumn = 1;
    const int eventRowNum = 5;
    #endregion

    [SerializeField]
    CompanySetting mSettingPanel;

    [SerializeField]
    CompanyRequests mRequestsPanel;

    [SerializeField]
    CompanyManager mManager;

    #region unity
    /// <summary>
    /// Templates are stored on static fields of the item classes, so every row of that type created
    /// later clones these objects. The scroll views are activated before the helpers are built
    /// around them. Company events are subscribed once here, and each handler refreshes the parts
    /// of the page that the event affects.
    /// </summary>
    void Awake()
    {
        mMemberScroll.gameObject.SetActive(true);
        mMemberScroll.onMomentumMove = OnScroll;
        mScrollHelper = new ScrollItemHelper<CompanyMemberItem>(mMemberScroll);
        CompanyMemberItem.SetTemplate(mMemberTemplate);

        mEventScroll.gameObject.SetActive(true);
        mEventScroll.onMomentumMove = OnEventScroll;
        mEventScrollHelper = new ScrollItemHelper<CompanyEventItem>(mEventScroll);
        CompanyEventItem.SetTemplate(mEventTemplate);
        
        mMemberTab.onTabChange = OnMemberTabChange;
        mEventTab.onTabChange = OnEventTabChange;
        
        Events.Subscribe(EventEnum.OnCompanyNewEvent, OnNewEvent);
        Events.Subscribe<long>(EventEnum.OnCompanyMemberJoin, OnMemberJoin);
        Events.Subscribe<DataStructure.CompanyMember>(EventEnum.OnCompanyMemberLeave, OnMemberLeave);
        Events.Subscribe(EventEnum.OnCompanyUpgrade, OnCompanyUpgrade);
        Events.Subscribe(EventEnum.OnCompanySetting, OnCompanySetting);
        Events.Subscribe(EventEnum.OnCompanyModifyNotice, OnCompanyModifyNotice);
        Events.Subscribe(EventEnum.OnCompanyChangePosition, OnCompanyChangePosition);
        Events.Subscribe(EventEnum.OnCompanyMemberStatuChange, OnCompanyMemberStatuChange);
    }

    void Start()
    {
        // The requests panel and the member manager popup start hidden. OnBtnRequestListClick and
        // OnManagerClick open them on demand.
        mRequestsPanel.gameObject.SetActive(false);
        mManager.Hide();
    }

    /// <summary>
    /// Fills the header from LocalCompany.Instance.Brief and picks which action buttons the local
    /// player sees. Does nothing if no brief is loaded.
    /// </summary>
    public void RefreshInfo()
    {
        DataStructure.CompanyBrief info = LocalCompany.Instance.Brief;

        if (info == null)
        {
            return;
        }

        mIcon.spriteName = info.mIcon.ToString();
        mName.text = info.mName;
        mLevel.text = string.Format(Localization2.Get("company_member_lv"), info.mLevel);
        // The member cap comes from the CompanyTable row for the current level. If no row exists,
        // the count label keeps its previous text.
        var data = CompanyTable.Get(info.mLevel);
        if (data != null)
        {
            mCount.text = string.Format(Localization2.Get("company_member_count"), info.mNumber, data.mMaxMember);
        }
        // Restores the non-editing state: the notice label is shown and the input hidden, so a
        // refresh after a save closes the editor.
        mNotice.text = info.mNotice;
        mNotice.gameObject.SetActive(true);
        mNoticeInput.gameObject.SetActive(false);

        // Only the company's header account may edit the notice.
        mBtnEdit.gameObject.SetActive(info.mHeader == LocalAccount.Data.mAccountID);
        mBtnSave.gameObject.SetActive(false);

        DataStructure.CompanyMember member = LocalCompany.Instance.GetMember(LocalAccount.Data.mAccountID);
        if (member != null)
        {
            // Button sets per position: 0 gets request list, invite, expand and setting but no
            // quit; 1 gets everything except setting; 3 gets only expand and quit. Any other
            // position leaves the buttons as they were.
            if (member.mPosition == 0)
            {
                btnRequestList.gameObject.SetActive(true);
                btnInvite.gameObject.SetActive(true);
                btnExpand.gameObject.SetActive(true);
                btnQuit.gameObject.SetActive(false);
                btnSetting.gameObject.SetActive(true);
            }
            else if (member.mPosition == 1)
            {
                btnRequestList.gameObject.SetActive(true);
                btnInvite.gameObject.SetActive(true);
                btnExpand.gameObject.SetActive(true);
                btnQuit.gameObject.SetActive(true);
                btnSetting.gameObject.SetActive(false);
            }
            else if (member.mPosition == 3)
            {
                btnRequestList.gameObject.SetActive(false);
                btnInvite.gameObject.SetActive(false);
                btnExpand.gameObject.SetActive(true);
                btnQuit.gameObject.SetActive(true);
                btnSetting.gameObject.SetActive(false);
            }
            // Re-lays out the button row after visibility changes; this only runs when the local
            // player is found among the members.
            buttonGrid.Reposition();
        }
    }

    /// <summary>
    /// Sorts the members, resizes the proxy list to match, binds member i to proxy i, rebuilds the
    /// scroll layout and then selects the first row.
    /// </summary>
    public void RefreshMemberListing()
    {
        mScrollSize = new Vector2(mMemberScroll.panel.width, mMemberScroll.panel.height);

        List<DataStructure.CompanyMember> mMembers = LocalCompany.Instance.Members;
        // Compare_Member orders by ascending mStatu, then by higher mPosition first.
        mMembers.Sort(Compare_Member);

        // A positive difference allocates proxies from the pool; a negative one releases them from
        // the front. Example: 5 members and 8 proxies give -3, so the first three proxies are
        // reset and released, leaving 5. Data is reassigned below, so it does not matter which
        // proxies go.
        int countRequire = mMembers.Count - mTargets.Count;
        ScrollItemProxy<CompanyMemberItem> newProxy = null;
        for (int i = 0; i < countRequire; ++i)
        {
            newProxy = mTargetPool.Allocate();
            newProxy.Parent = mMemberRoot.transform;
            newProxy.onItemClick = OnMemberClick;
            mTargets.Add(newProxy);
        }
        if (countRequire < 0)
        {
            for (int i = 0; i < -countRequire; ++i)
            {
                mTargets[0].Reset();
                mTargetPool.Release(mTargets[0]);
                mTargets.RemoveAt(0);
            }
        }

        for (int i = 0; i < mTargets.Count; i++)
        {
            mTargets[i].Data = mMembers[i];
        }
        // The full refresh passes true for the three flags, while OnScroll passes false.
        mScrollHelper.Update(mTargets, CompanyMemberItem.Size, rowNum, column, true, true, true);

        // The manager callback is set on each proxy's Instance after the helper update. OnScroll
        // sets it again on any instance found without one.
        for (int i = 0; i < mTargets.Count; i++)
        {
            mTargets[i].Instance.onMangerClick = OnManagerClick;
        }

        if (mTargets.Count>0)
        {
            mTargets[0].Instance.OnItemClick(null);
        }
    }

    /// <summary>
    /// Rebuilds the day-grouped history: events sorted newest first are split into runs that share
    /// a calendar date, and each run is shown as a header row followed by its events. Returns early
    /// when the scroll view has no panel.
    /// </summary>
    public void RefreshEventListing()
    {
        if (null == mEventScroll.panel)
        {
            return;
        }

        mEventScrollSize = new Vector2(mEventScroll.panel.width, mEventScroll.panel.height);

        mEvents.Clear();
        var evnts = LocalCompany.Instance.CompanyEvents;
        evnts.Sort(Compare_Event);

        // MinValue stands for "no previous day", so the first event opens a group.
        System.DateTime lastTime = System.DateTime.MinValue;
        long lastKey = 0;
        foreach (DataStructure.CompanyEvent evnt in evnts)
        {
            var time = GameUtility.GetDateTime(evnt.mTime);
            // Events arrive newest first, so same-day events are adjacent. An event joins the
            // current group when its year and day-of-year match the group's first event; otherwise
            // it starts a group keyed by its own mTime. Example: events at 18:00 and 09:00 on one
            // day and at 20:00 the day before yield two keys, the 18:00 and the 20:00 timestamps.
            if (time.Year == lastTime.Year && time.DayOfYear== lastTime.DayOfYear)
            {
                mEvents[lastKey].Add(evnt);
            }
            else
            {
                mEvents[evnt.mTime] = new List<DataStructure.CompanyEvent> { evnt };
                lastKey = evnt.mTime;
                lastTime = GameUtility.GetDateTime(lastKey);
            }
        }

        // One proxy per event plus one per day header. Example: 3 events on one day and 2 on
        // another need 5 + 2 = 7 proxies.
        int countRequire = evnts.Count + mEvents.Count - mEventItems.Count;
        ScrollItemProxy<CompanyEventItem> newProxy = null;
        for (int i = 0; i < countRequire; ++i)
        {
            newProxy = mEventsPool.Allocate();
            newProxy.Parent = mEventRoot.transform;
            mEventItems.Add(newProxy);
        }
        if (countRequire < 0)
        {
            for (int i = 0; i < -countRequire; ++i)
            {
                mEventItems[0].Reset();
                mEventsPool.Release(mEventItems[0]);
                mEventItems.RemoveAt(0);
            }
        }
          
        // Each group writes its key first, so that row's Data is a long (the header), then one row
        // per event; index ends equal to mEventItems.Count.
        int index = 0;
        foreach (var item in mEvents)
        {
            mEventItems[index++].Data = item.Key;
            foreach (var evnt in item.Value)
            {
                mEventItems[index++].Data = evnt;
            }
        }
        mEventScrollHelper.Update(mEventItems, CompanyEventItem.Size, rowNum, column, true, true, true);
    }
    #endregion

    /// <summary>
    /// Null members sort first; otherwise members are ordered by ascending mStatu, with ties broken
    /// by descending mPosition. Example: with equal mStatu, a left member at position 0 and a right
    /// member at position 3 give 3.CompareTo(0) = 1, so the position-3 member is listed first.
    /// </summary>
    int Compare_Member(DataStructure.CompanyMember left, DataStructure.CompanyMember right)
    {
        if (left == null && right == null)
        {
            return 0;
        }
        if (left == null)
        {
            return -1;
        }
        if (right == null)
        {
            return 1;
        }

        int result = left.mStatu.CompareTo(right.mStatu);
        if (result == 0)
        {
            result = right.mPosition.CompareTo(left.mPosition);
        }
        return result;
    }

    /// <summary>
    /// Null events sort first, then by descending mTime so the newest comes first.
    /// RefreshEventListing relies on this order to find same-day runs.
    /// </summary>
    int Compare_Event(DataStructure.CompanyEvent left, DataStructure.CompanyEvent right)
    {
        if (left == null && right == null)
        {
            return 0;
        }
        if (left == null)
        {
            return -1;
        }
        if (right == null)
        {
            return 1;
        }

        int result = right.mTime.CompareTo(left.mTime);
        return result;
    }

    #region callbacks
    /// <summary>
    /// Runs during momentum scrolling: updates the layout with all flags false and sets the manager
    /// callback on any instance that has none.
    /// </summary>
    void OnScroll()
    {
        mScrollHelper.Update(mTargets, CompanyMemberItem.Size, rowNum, column, false, false, false);
        for (int i = 0; i < mTargets.Count; i++)
        {
            if (null == mTargets[i].Instance.onMangerClick)
            {
                mTargets[i].Instance.onMangerClick = OnManagerClick;
            }
        }
    }

    void OnEventScroll()
    {
        mEventScrollHelper.Update(mEventItems, CompanyEventItem.Size, eventRowNum, eventColumn, false, false, false); 
    }

    void OnMemberClick(object data)
    {
        DataStructure.CompanyMember member = data as DataStructure.CompanyMember;
    }

    /// <summary>
    /// The tab callbacks refresh only when their tab turns on; turning a tab off does nothing.
    /// </summary>
    void OnMemberTabChange(bool isOn)
    {
        if (isOn)
        {
            RefreshInfo();
            RefreshMemberListing();
        }
    }

    void OnEventTabChange(bool isOn)
    {
        if (isOn)
        {
            RefreshInfo();
            RefreshEventListing();
        }
    }

    public void OnBtnRequestListClick()
    {
        mRequestsPanel.Show();
    }

    public void OnBtnInviteClick()
    {
        Popup.Show(Localization2.Get("work_in_progress"));
    }

    /// <summary>
    /// Checks that there is a next level and enough tickets before sending. The maximum level is
    /// detected by CompanyTable.GetNext returning null. On a shortfall, the cost is shown and the
    /// currency shortage prompt opens. Otherwise, text formatted with the cost, new level and new
    /// member cap is passed to ServerUtils.CompanyUpgrade.
    /// </summary>
    public void OnBtnUpgradeClick()
    {
        var dataNext = CompanyTable.GetNext(LocalCompany.Instance.Brief.mLevel);

        if (null == dataNext)
        {
            Popup.Show(Localization2.Get("company_upgrade_max"));
            return;
        }

        if (LocalAccount.Data.mTicket < dataNext.mUpgradeCost)
        {
            Popup.Show(string.Format(Localization2.Get("company_ticket_not_enough"), dataNext.mUpgradeCost));
            CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
            return;
        }

        string str = string.Format(Localization2.Get("company_upgrade_confirm"), dataNext.mUpgradeCost,
                    dataNext.mLevel, dataNext.mMaxMember);
        ServerUtils.CompanyUpgrade(str);
    }

    public void OnBtnSettingClick()
    {
        mSettingPanel.Show();
    }

    /// <summary>
    /// A player not found in the member list, or one at position 0, returns without any feedback.
    /// </summary>
    public void OnBtnQuitClick()
    {
        DataStructure.CompanyMember member = LocalCompany.Instance.GetMember(LocalAccount.Data.mAccountID);
        if (null == member)
        {
            return;
        }
        if (member.mPosition == 0)
        {
            return;
        }
        ServerUtils.CompanyRequestLeave();
    }
    
    /// <summary>
    /// Rejects text that contains a censored word or matches Defines.InvalidStringPattern.
    /// Unchanged text reports success without a server call. The editor is closed by RefreshInfo
    /// when OnCompanyModifyNotice arrives, not here.
    /// </summary>
    public void OnBtnSaveNotice()
    {
        if (Censorship.ContainsCensoredWord(mNoticeInput.value)
            || Regex.IsMatch(mNoticeInput.value, Defines.InvalidStringPattern))
        {
            Popup.Show(Localization2.GetBold("company_notice_censored"));
            return;
        }
        if (mNoticeInput.value == LocalCompany.Instance.Brief.mNotice)
        {
            Popup.Show(Localization2.Get("company_editor_notice_success"));
            return;
        }
        ServerUtils.CompanyModifyNotice(mNoticeInput.value);
    }

    /// <summary>
    /// Switches the header into edit mode; OnBtnSaveNotice sends the edited text.
    /// </summary>
    public void OnBtnModifyNotice()
    {
        mBtnEdit.gameObject.SetActive(false);
        mBtnSave.gameObject.SetActive(true);
        mNotice.gameObject.SetActive(false);

        mNoticeInput.gameObject.SetActive(true);
    }

    void OnNewEvent()
    {
        RefreshEventListing();
    }

    /// <summary>
    /// member may be null; the refreshes still run and only the popup is skipped.
    /// </summary>
    void OnMemberLeave(DataStructure.CompanyMember member)
    {
        RefreshInfo();
        RefreshMemberListing();
        RefreshEventListing();

        if (member != null)
        {
            Popup.Show(string.Format(Localization2.Get("company_member_quit"), member.mName));
        }
    }

    /// <summary>
    /// CompanyPanel calls this when the local player leaves; it drops the cached day groups.
    /// </summary>
    public void OnCompanyLeave()
    {
        mEvents.Clear();
    }

    /// <summary>
    /// An ID not found in LocalCompany skips the popup, but the lists and header still refresh.
    /// </summary>
    void OnMemberJoin(long memberID)
    {
        var member = LocalCompany.Instance.GetMember(memberID);
        if (member != null)
        {
            Popup.Show(string.Format(Localization2.Get("company_member_join"), member.mName));
        }
        RefreshEventListing();
        RefreshMemberListing();
        RefreshInfo();
    }

    void OnCompanyUpgrade()
    {
        RefreshInfo();
        RefreshEventListing();
    }

    void OnCompanySetting()
    {
        RefreshInfo();
        Popup.Show(Localization2.Get("company_setting_success"));
        mSettingPanel.Hide();
    }

    void OnCompanyModifyNotice()
    {
        RefreshInfo();
        Popup.Show(Localization2.Get("company_editor_notice_success"));
    }

    void OnCompanyChangePosition()
    {
        RefreshInfo();
        RefreshMemberListing();
        RefreshEventListing();
    }

    void OnCompanyMemberStatuChange()
    {
        RefreshMemberListing();
    }

    /// <summary>
    /// Places the manager popup beside the clicked row. The row's manage button world position is
    /// converted into the local space of the popup's parent, shifted 350 units left, and used as
    /// the popup's localPosition before Show.
    /// </summary>
    void OnManagerClick(CompanyMemberItem sender, DataStructure.CompanyMember memberData)
    {
        if (null == sender || null == memberData)
        {
            return;
        }
        Vector3 pos = mManager.transform.parent.InverseTransformPoint(sender.mBtnManage.transform.position);
        pos.x -= 350;
        mManager.transform.localPosition = pos;
        mManager.Show(memberData);
    }
    #endregion
}
