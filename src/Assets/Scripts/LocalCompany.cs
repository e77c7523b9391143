/*
 * Keeps the client's copy of the player's company (its brief, member list, pending join requests
 * and event log) and updates it from server messages. Each handler subscribed in Start parses its
 * message from a BinaryReader in wire order. It changes the cached lists through the Add and
 * Remove helpers, then raises an Events notification or shows a Popup, so UI reacts only after the
 * cache is updated. A full load or create goes through ReadCompany, which builds a fresh brief
 * before adding any member, because AddMember writes the member count into that brief.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class LocalCompany : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds whichever instance awoke most recently.
    /// </summary>
    static LocalCompany mInstance;
    /// <summary>
    /// Null until a load or create arrives and again after the local player leaves; HasCompany also
    /// treats an mID of zero or less as no company.
    /// </summary>
    DataStructure.CompanyBrief mBrief;

    List<DataStructure.CompanyMember> mMembers = new List<DataStructure.CompanyMember>();
    List<DataStructure.CompanyEvent> mEvents = new List<DataStructure.CompanyEvent>();
    List<DataStructure.CompanyRequest> mRequests = new List<DataStructure.CompanyRequest>();

    public static LocalCompany Instance { get { return mInstance; } }
    public DataStructure.CompanyBrief Brief { get { return mBrief; } }
    /// <summary>
    /// These getters hand out the live lists, so callers see every later change and any change they
    /// make goes straight into the cache.
    /// </summary>
    public List<DataStructure.CompanyMember> Members { get { return mMembers; } }
    public List<DataStructure.CompanyEvent> CompanyEvents { get { return mEvents; } }
    public List<DataStructure.CompanyRequest> Requests { get { return mRequests; } }

    void Awake() { mInstance = this; }
    void Start()
    {
        // Each handler reads its message body in the exact field order the server writes, so
        // reordering any Read call shifts every field after it.
        Servers.Forward.Subscribe(UserMessage.CompanyLoad, OnMsgCompanyLoad);
        Servers.Forward.Subscribe(UserMessage.CompanyCreate, OnMsgCompanyCreate);
        Servers.Forward.Subscribe(UserMessage.CompanyRequestJoin, OnMsgCompanyRequestJoin);
        Servers.Forward.Subscribe(UserMessage.CompanyUpdateMemberStatu, OnMsgCompanyMemberStatuChnage);
        Servers.Forward.Subscribe(UserMessage.CompanyRequestReply, OnMsgCompanyRequestReply);
        Servers.Forward.Subscribe(UserMessage.CompanyMemberJoin, OnMsgCompanyMemberJoin);
        Servers.Forward.Subscribe(UserMessage.CompanyMemberLeave, OnMsgCompanyMemberLeave);
        Servers.Forward.Subscribe(UserMessage.CompanyMemberChangePosition, OnMsgCompanyMemberChangePosition);
        Servers.Forward.Subscribe(UserMessage.CompanySetting, OnMsgCompanySetting);
        Servers.Forward.Subscribe(UserMessage.CompanyModifyNotice, OnMsgCompanyModifyNotice);
        Servers.Forward.Subscribe(UserMessage.CompanyUpgrade, OnMsgCompanyUpgrade);
    }
    void OnDestroy() { }

    /// <summary>
    /// Resets to the no-company state, after which HasCompany returns false.
    /// </summary>
    void Clear()
    {
        mBrief = null;
        mMembers.Clear();
        mRequests.Clear();
        mEvents.Clear();
    }

    void ReadCompany(BinaryReader br)
    {
        // The brief must exist before members are read because AddMember writes mMembers.Count
        // into mBrief.mNumber.
        mBrief = new DataStructure.CompanyBrief();
        mBrief.Read(br);

        // Each section is an Int16 count followed by that many records; a member count of 3, for
        // example, reads three CompanyMember records before the request count.
        short num = br.ReadInt16();
        mMembers.Clear();
        for (int i = 0; i < num; ++i)
        {
            DataStructure.CompanyMember member = new DataStructure.CompanyMember();
            member.Read(br);
            AddMember(member);
        }
        // Sorting happens only here; members added later by join messages are appended unsorted.
        mMembers.Sort(Compare_Member);

        short requests = br.ReadInt16();
        for (int i = 0; i < requests; ++i)
        {
            DataStructure.CompanyRequest request = new DataStructure.CompanyRequest();
            request.Read(br);
            AddReq(request);
        }

        // events
        mEvents.Clear();
        short evnt = br.ReadInt16();
        for (int i = 0; i < evnt; ++i)
        {
            DataStructure.CompanyEvent comapnyEvent = new DataStructure.CompanyEvent();
            comapnyEvent.Read(br);
            AddEvent(comapnyEvent);
        }
        // After a load, events run oldest first by mTime; later events are appended in arrival
        // order.
        mEvents.Sort(Compare_Event);
    }

    /// <summary>
    /// Orders by mStatu, then mPosition, then mLevel, each ascending; a null member sorts before
    /// any non-null one.
    /// </summary>
    int Compare_Member(DataStructure.CompanyMember a, DataStructure.CompanyMember b)
    {
        if (a == null && b == null) { return 0; }
        if (a == null) { return -1; }
        if (b == null) { return 1; }

        int r = a.mStatu.CompareTo(b.mStatu);
        if (r == 0) { r = a.mPosition.CompareTo(b.mPosition); }
        if (r == 0) { r = a.mLevel.CompareTo(b.mLevel); }

        return r;
    }

    /// <summary>
    /// Orders events by mTime ascending, with nulls first.
    /// </summary>
    int Compare_Event(DataStructure.CompanyEvent a, DataStructure.CompanyEvent b)
    {
        if (a == null && b == null) { return 0; }
        if (a == null) { return -1; }
        if (b == null) { return 1; }

        return a.mTime.CompareTo(b.mTime);
    }

    // ===========================================
    // Srv Messages
    // ===========================================
    void OnMsgCompanyLoad(BinaryReader br)
    {
        ReadCompany(br);
        Events.Invoke(EventEnum.OnCompanyLoad);
    }

    void OnMsgCompanyCreate(BinaryReader br)
    {
        // A result of 0 is followed by the full company data; any other value is shown as an
        // ErrorCode popup and nothing more is read.
        short result = br.ReadInt16();
        if (result == 0)
        {
            ReadCompany(br);
            Events.Invoke(EventEnum.OnCompanyCreate);
            Popup.Show(Localization2.Get("company_create_success"));
        }
        else
        {
            Popup.Show(GameUtility.GetErrorCodeStr((ErrorCode)result));
        }
    }

    void OnMsgCompanyRequestJoin(BinaryReader br)
    {
        // The company id is read to move past it to the result.
        int company = br.ReadInt32();
        short result = br.ReadInt16();
        if (result == 0)
        {
            DataStructure.CompanyRequest request = new DataStructure.CompanyRequest();
            request.Read(br);
            // When the request is the local player's own, only a confirmation is shown; a request
            // from another player is added to the pending list.
            if (request.mPlayer == LocalAccount.Data.mAccountID)
            {
                Popup.Show(Localization2.Get("company_request_success"));
            }
            else
            {
                AddReq(request);
            }
        }
        else if (result == (short)ErrorCode.CompanyRequestExits)
        {
            Popup.Show(Localization2.Get("company_request_exist"));
        }
        else if (result == (short)ErrorCode.CompanyRequestTooMuch)
        {
            Popup.Show(Localization2.Get("company_reqeuest_toomuch"));
        }
    }

    void OnMsgCompanyMemberStatuChnage(BinaryReader br)
    {
        int member = br.ReadInt32();
        short stat = br.ReadInt16();

        // An unknown member id leaves the cache unchanged, but listeners are still notified.
        DataStructure.CompanyMember target = GetMember(member);
        if (target != null)
        {
            target.mStatu = stat;
        }

        Events.Invoke(EventEnum.OnCompanyMemberStatuChange);
    }

    void OnMsgCompanyRequestReply(BinaryReader br)
    {
        int company = br.ReadInt32();
        short result = br.ReadInt16();

        // Any cached request whose mPlayer equals the read id is dropped before listeners receive
        // the Int16 result code.
        RemoveReq(company);
        Events.Invoke<short>(EventEnum.OnCompanyRequestReply, result);
    }

    void OnMsgCompanyMemberJoin(BinaryReader br)
    {
        // Both records are read before the membership check, so the whole message is consumed even
        // when it is ignored.
        DataStructure.CompanyMember member = new DataStructure.CompanyMember();
        member.Read(br);
        DataStructure.CompanyEvent companyEvent = new DataStructure.CompanyEvent();
        companyEvent.Read(br);

        if (mBrief == null || mBrief.mID <= 0)
        {
            // ignore since we havent joined
            return;
        }

        // The join event is logged before the member is added; AddMember also refreshes
        // mBrief.mNumber.
        AddEvent(companyEvent);
        AddMember(member);
        Events.Invoke<long>(EventEnum.OnCompanyMemberJoin, member.mPlayer);
    }

    void OnMsgCompanyMemberLeave(BinaryReader br)
    {
        // An event record is read after the id only when another member left.
        int id = br.ReadInt32();
        if (id != LocalAccount.Data.mAccountID)
        {
            DataStructure.CompanyEvent companyEvent = new DataStructure.CompanyEvent();
            companyEvent.Read(br);
            
            // The member is looked up before removal so OnCompanyMemberLeave listeners still get
            // its data; it is null if the id was not cached.
            DataStructure.CompanyMember member = GetMember(id);
            AddEvent(companyEvent);
            RemoveMember(id);
            Events.Invoke(EventEnum.OnCompanyNewEvent);
            Events.Invoke<DataStructure.CompanyMember>(EventEnum.OnCompanyMemberLeave, member);
        }
        else
        {
            // The local player left, so the whole company cache is dropped.
            Clear();
            Events.Invoke(EventEnum.OnCompanyLeave);
            Popup.Show(Localization2.Get("company_leave_success"));
        }
    }

    void OnMsgCompanyMemberChangePosition(BinaryReader br)
    {
        int member = br.ReadInt32();
        short position = br.ReadInt16();

        // The event record follows the id and position and is logged before any member changes.
        DataStructure.CompanyEvent companyEvent = new DataStructure.CompanyEvent();
        companyEvent.Read(br);
        AddEvent(companyEvent);

        DataStructure.CompanyMember target = GetMember(member);
        if (target != null)
        {
            target.mPosition = position;
        }

        // Promotion to Header also demotes whoever mBrief.mHeader named to Common, then records
        // the new header id and the current Timer.sysTime in mLastResign.
        if (position == (short)ECompanyPosition.Header)
        {
            DataStructure.CompanyMember oldHeader = GetMember(mBrief.mHeader);
            if (oldHeader != null)
            {
                oldHeader.mPosition = (short)ECompanyPosition.Common;
            }
            mBrief.mHeader = member;

            // The popup is shown only when the new header is in the cached member list, since it
            // needs the name.
            DataStructure.CompanyMember memberT = GetMember(member);
            if (memberT != null)
            {
                Popup.Show(string.Format(Localization2.Get("company_header_change"), memberT.mName));
            }
            mBrief.mLastResign = Timer.sysTime; 
        }

        Events.Invoke(EventEnum.OnCompanyChangePosition);
    }

    void OnMsgCompanySetting(BinaryReader br)
    {
        // Fields arrive as need-check flag, member limit, then the intro as a fixed 102-byte
        // UTF-16 field (51 characters), which is passed through TrimString.
        mBrief.mNeedCheck = br.ReadBoolean();
        mBrief.mLimit = br.ReadUInt16();
        mBrief.mIntro = Encoding.Unicode.GetString(br.ReadBytes(102));
        mBrief.mIntro = GameUtility.TrimString(mBrief.mIntro);
        Events.Invoke(EventEnum.OnCompanySetting);
    }

    void OnMsgCompanyModifyNotice(BinaryReader br)
    {
        // The notice uses the same fixed 102-byte UTF-16 layout as the intro.
        mBrief.mNotice = Encoding.Unicode.GetString(br.ReadBytes(102));
        mBrief.mNotice = GameUtility.TrimString(mBrief.mNotice);
        Events.Invoke(EventEnum.OnCompanyModifyNotice);
    }

    void OnMsgCompanyUpgrade(BinaryReader br)
    {
        // The level comes first, then the upgrade event, which is appended directly to mEvents.
        mBrief.mLevel = br.ReadUInt16();
        DataStructure.CompanyEvent companyEvent = new DataStructure.CompanyEvent();
        companyEvent.Read(br);
        mEvents.Add( companyEvent );
        Events.Invoke(EventEnum.OnCompanyUpgrade);
    }

    /// <summary>
    /// True only when a brief is loaded and carries a positive id.
    /// </summary>
    public bool HasCompany() { return (mBrief != null && mBrief.mID > 0); }

    public DataStructure.CompanyMember GetMember(long id)
    {
        // Linear search by player id; returns the first match, or null when none matches.
        return mMembers.Find(delegate(DataStructure.CompanyMember x) { return (x.mPlayer == id); });
    }

    public DataStructure.CompanyRequest GetReq(long id)
    {
        return mRequests.Find(delegate(DataStructure.CompanyRequest x) { return (x.mPlayer == id); });
    }

    // ==========================================
    // Cache operation. CANNOT invole callbacks
    // ==========================================
    public void AddReq(DataStructure.CompanyRequest req)
    {
        // No duplicate check is made: adding the same player twice keeps two entries, and
        // RemoveReq then removes both.
        mRequests.Add(req);
    }

    public void RemoveReq(long id)
    {
        mRequests.RemoveAll(delegate(DataStructure.CompanyRequest x) { return (x.mPlayer == id); });
    }

    public void AddMember(DataStructure.CompanyMember member)
    {
        mMembers.Add( member );
        // Keeps mBrief.mNumber equal to the list size, so mBrief must already exist.
        mBrief.mNumber = (ushort)mMembers.Count;
    }

    public void RemoveMember(long id)
    {
        // Removes every entry with that id and recounts.
        mMembers.RemoveAll(delegate(DataStructure.CompanyMember x) { return (x.mPlayer == id); });
        mBrief.mNumber = (ushort)mMembers.Count;
    }

    public void AddEvent(DataStructure.CompanyEvent evnt)
    {
        mEvents.Add( evnt );
    }
}
