/*
 * Keeps the client's view of the player's platoon in static fields: its id, mode, leader, members,
 * who is ready, and recent invites that have not been answered. Start subscribes a handler to each
 * platoon and queue message, and the handlers rewrite that state and then raise events or open
 * panels. Clear resets everything. It runs on create, on successful join, on cancel, on being
 * kicked and on destroy, so the state from one platoon never carries into the next. Invite entries
 * are dropped after 25 seconds in Update, when a reply arrives, and whenever membership changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DataStructure;
using UnityEngine;

public class LocalPlatoon : MonoBehaviour
{
    /// <summary>
    /// Zero means "not in a platoon"; InPlatoon tests only this field.
    /// </summary>
    private static int mPlatoonID = 0;                            // 公司信息
    private static short mMode = 0;
    private static int mLeaderID = 0;
    private static float mLastPublishTime = 0;
    private static List<PlatoonMember> mMembers = new List<PlatoonMember>();                // 公司成员位置

    /// <summary>
    /// Invites sent from this client, stamped with Time.time. mLastInviteTime is kept equal to the
    /// newest stamp still cached, or 0 when the list is empty.
    /// </summary>
    private static List<InviteeCache> mInviteeCaches = new List<InviteeCache>();
    private static float mLastInviteTime;

    /// <summary>
    /// Accounts that are ready. The leader is counted as ready by IsPrepared whether or not it is
    /// in this list.
    /// </summary>
    private static List<int> mPrepared = new List<int>();

    private class InviteeCache
    {
        public int mAccountID;
        public float mInviteTime;
    }

    public static List<PlatoonMember> Members
    {
        get { return mMembers; }
    }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.PlatoonCreate, OnMsgPlatoonCreate);
        Servers.Forward.Subscribe(UserMessage.PlatoonJoin, OnMsgPlatoonJoin);                   // 加入公司
        Servers.Forward.Subscribe(UserMessage.PlatoonOtherJoin, OnMsgPlatoonOtherJoin);         // 有他人加入公司
        Servers.Forward.Subscribe(UserMessage.PlatoonLeave, OnMsgPlatoonLeave);                 // 自己离开
        Servers.Forward.Subscribe(UserMessage.PlatoonOtherLeave, OnMsgPlatoonOtherLeave);       // 他人离开
        Servers.Forward.Subscribe(UserMessage.PlatoonMemberChange, OnMsgPlatoonMemberChange);

        Servers.Forward.Subscribe(UserMessage.PlatoonInvite, OnMsgPlatoonInvite);               // 其他人邀请你加入公司
        Servers.Forward.Subscribe(UserMessage.PlatoonInviteReply, OnMsgPlatoonInviteReply);     // 其他人对你的邀请进行回复
        Servers.Forward.Subscribe(UserMessage.PlatoonReady, OnMsgPlatoonReady);
        Servers.Forward.Subscribe(UserMessage.PlatoonQueue, OnMsgPlatoonQueue);
        Servers.Forward.Subscribe(UserMessage.PlatoonCancel, OnMsgPlatoonCancel);

        Servers.Forward.Subscribe(UserMessage.QueueUp, OnMsgQueueUp);
        Servers.Forward.Subscribe(UserMessage.LeaveQueue, OnMsgLeaveQueue);

        Events.Subscribe(EventEnum.Lobby, OnLobby);
    }

    void OnDestroy()
    {
        Clear();
    }

    public static int LeaderID
    {
        get { return mLeaderID; }
    }

    public static short Mode
    {
        get { return mMode; }
    }

    public static int MembersCount
    {
        get { return mMembers.Count; }
    }

    public static float LastPublishTime
    {
        get { return mLastPublishTime; }
        set { mLastPublishTime = value; }
    }

    /// <summary>
    /// Expired entries are first gathered into a separate list and removed afterwards, because the
    /// list being enumerated cannot be changed inside foreach.
    /// </summary>
    void Update()
    {
        if (mInviteeCaches.Count > 0)
        {
            List<InviteeCache> expireCaches = new List<InviteeCache>();

            foreach (InviteeCache cache in mInviteeCaches)
            {
                // An invite expires once more than 25 seconds of Time.time have passed. For
                // example, an invite stamped at 100.0 is still cached at 125.0 and is removed at
                // 125.1.
                if (Time.time - cache.mInviteTime > 25f)
                    expireCaches.Add(cache);
            }
            if (expireCaches.Count > 0)
            {
                foreach (InviteeCache cache in expireCaches)
                {
                    mInviteeCaches.Remove(cache);
                }
                // The newest stamp is recomputed from the entries that remain. If every entry
                // expired, it stays 0.
                mLastInviteTime = 0;
                foreach (InviteeCache cache in mInviteeCaches)
                {
                    if (cache.mInviteTime > mLastInviteTime)
                        mLastInviteTime = cache.mInviteTime;
                }
            }
        }
    }

    public static bool InPlatoon()
    {
        return mPlatoonID != 0;
    }

    public static PlatoonMember GetMember(int accountID)
    {
        foreach (PlatoonMember member in mMembers)
        {
            if (member.mAccountID == accountID)
                return member;
        }
        return null;
    }

    /// <summary>
    /// Returns null for an index at or past the end of the member list.
    /// </summary>
    public static PlatoonMember GetMemberAt(int index)
    {
        if (index >= mMembers.Count)
            return null;
        return mMembers[index];
    }

    /// <summary>
    /// Also empties the invite cache and the ready list, so one call leaves no state from the old
    /// platoon.
    /// </summary>
    public static void Clear()
    {
        mPlatoonID = 0;
        mLeaderID = 0;
        mMembers.Clear();
        ClearInviteCaches();
        ClearPrepared();
    }

    private static void ClearInviteCaches()
    {
        mInviteeCaches.Clear();
        mLastInviteTime = 0;
    }

    public static void RefreshLoacalData()
    {

    }

    /// <summary>
    /// Removing first keeps at most one entry per invitee, so inviting the same account again only
    /// refreshes its stamp. The new stamp is the newest, so it becomes mLastInviteTime.
    /// </summary>
    public static void CacheInvitee(int inviteeID)
    {
        RemoveInviteeCache(inviteeID);
        InviteeCache cache = new InviteeCache();
        cache.mAccountID = inviteeID;
        cache.mInviteTime = Time.time;
        mInviteeCaches.Add(cache);
        mLastInviteTime = cache.mInviteTime;
    }

    /// <summary>
    /// Only the first match is removed; CacheInvitee keeps one entry per account. After a removal,
    /// mLastInviteTime is recomputed from the entries that remain.
    /// </summary>
    public static void RemoveInviteeCache(int inviteeID)
    {
        InviteeCache target = null;
        foreach (InviteeCache cache in mInviteeCaches)
        {
            if(cache.mAccountID == inviteeID)
            {
                target = cache;
                break;
            }
        }
        if(target != null)
        {
            mInviteeCaches.Remove(target);
            mLastInviteTime = 0;
            foreach (InviteeCache cache in mInviteeCaches)
            {
                if (cache.mInviteTime > mLastInviteTime)
                    mLastInviteTime = cache.mInviteTime;
            }
        }
    }

    public static int GetCacheCount()
    {
        return mInviteeCaches.Count;
    }

    public static float GetLastInviteTime()
    {
        return mLastInviteTime;
    }

    public static bool HasInviteeCache(int inviteeID)
    {
        foreach (InviteeCache cache in mInviteeCaches)
        {
            if (cache.mAccountID == inviteeID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A nonzero ready adds the account once, with no duplicates. Zero removes it, and removing an
    /// absent id does nothing.
    /// </summary>
    public static void MemberReady(int accountID, short ready)
    {
        if (ready != 0)
        {
            if (!mPrepared.Contains(accountID))
                mPrepared.Add(accountID);
        }
        else
            mPrepared.Remove(accountID);
    }

    public static bool IsPrepared(int accountID)
    {
        if (accountID == mLeaderID)
            return true;
        return mPrepared.Contains(accountID);
    }

    /// <summary>
    /// Returns true for an empty member list, and the leader never blocks it because IsPrepared
    /// treats the leader as ready.
    /// </summary>
    public static bool AllPrepared()
    {
        foreach (PlatoonMember member in mMembers)
        {
            if (IsPrepared(member.mAccountID) == false)
                return false;
        }
        return true;
    }

    public static bool IsLeader(PlatoonMember member)
    {
        if (member == null)
            return false;
        return IsLeader(member.mAccountID);
    }

    public static bool IsLeader(int user)
    {
        return user == LeaderID;
    }

    public static void ClearPrepared()
    {
        mPrepared.Clear();
    }

    #region Messages


    /// <summary>
    /// Clear runs first so that no members or ready flags from before remain. The creator read here
    /// becomes both the leader and the only member.
    /// </summary>
    private void OnMsgPlatoonCreate(BinaryReader br)
    {
        Clear();
        PlatoonMember member = new PlatoonMember();

        // Reads the platoon id (Int32), the mode (Int16) and then the member record, in that
        // order.
        mPlatoonID = br.ReadInt32();
        mMode = br.ReadInt16();
        member.Read(br);
        mLeaderID = member.mAccountID;
        mMembers.Add(member);

        Events.Invoke(EventEnum.PlatoonCreate);
    }

    private void OnMsgPlatoonCancel(BinaryReader br)
    {
        foreach (PlatoonMember pm in mMembers)
        {
            LocalContacts.Contact contact = LocalContacts.Get(pm.mAccountID);
            if (contact != null)
                contact.mStatus = UserStatus.Lobby;
        }

        // The event argument and the contact updates both need mLeaderID and mMembers, so they run
        // before Clear zeroes them.
        Events.Invoke<bool>(EventEnum.PlatoonCancel, mLeaderID == LocalAccount.Data.mAccountID);
        Clear();
    }

    /// <summary>
    /// Reads the leaving account and the new leader. The local player's own departure is ignored
    /// here.
    /// </summary>
    private void OnMsgPlatoonOtherLeave(BinaryReader br)
    {
        int accountID = br.ReadInt32();
        int leaderID = br.ReadInt32();

        if (accountID == LocalAccount.Data.mAccountID)   //自己离开
            return;

        PlatoonMember targetMember = null;
        foreach (PlatoonMember member in mMembers)
        {
            if (member.mAccountID == accountID)
            {
                targetMember = member;
                break;
            }
        }
        // The account that left is dropped from both the members and the ready list. If it is not
        // a known member, nothing is removed, but the leader is still updated.
        if (targetMember != null)
        {
            mMembers.Remove(targetMember);
            mPrepared.Remove(accountID);
        }
        mLeaderID = leaderID;
        // The new leader is taken out of the ready list, since IsPrepared already counts the
        // leader as ready.
        mPrepared.Remove(mLeaderID);

        LocalContacts.Contact contact = LocalContacts.Get(accountID);
        if(contact != null)
            contact.mStatus = UserStatus.Lobby;

        // Any change in membership drops all pending invite entries.
        ClearInviteCaches();
        Events.Invoke(EventEnum.PlatoonRoomRefresh);
    }

    /// <summary>
    /// Acts only when the id is the local account: it shows the kicked message and resets all
    /// platoon state. Ids of other accounts are ignored.
    /// </summary>
    private void OnMsgPlatoonLeave(BinaryReader br)
    {
        int id = br.ReadInt32();
        if (id != LocalAccount.Data.mAccountID)
            return;
        Popup.Show(Localization2.Get("platoon_kicked"));
        Clear();
    }

    /// <summary>
    /// A reply code of 0 means the join worked and a platoon snapshot follows. The two error codes
    /// each show their own popup.
    /// </summary>
    private void OnMsgPlatoonJoin(BinaryReader br)
    {
        short replyCode = br.ReadInt16();
        if(replyCode == 0)
        {
            PlatoonMember member;
            AccountBrief brief;
            Clear();

            mPlatoonID = br.ReadInt32();
            mMode = br.ReadInt16();
            // The platoon's mode also becomes the mode selected in the mode selection screen.
            ModeSelection.CurrentMode = (GameMode)mMode;
            mLeaderID = br.ReadInt32();
            short count = br.ReadInt16();

            for (int i = 0; i < count; ++i)
            {
                member = new PlatoonMember();
                brief = new AccountBrief();

                brief.Read(br);
                // Briefs of other players go into AccountCache; the local account's own brief is
                // skipped.
                if (LocalAccount.Data.mAccountID != brief.mAccountID)
                    AccountCache.StoreBrief(brief);

                member.mAccountID = brief.mAccountID;
                member.mJoinTime = Timer.sysTime;
                member.mName = brief.mName;
                member.mVehicleKind = 0;                            //默认玩家的坦克还没个

                mMembers.Add(member);
                // Every member in the snapshot starts out ready, the local player included.
                mPrepared.Add(member.mAccountID);
            }
            BattlePreparation.Show();
        }
        if(replyCode == (short)PlatoonErrorCode.DisbandedOrNotExist)
        {
            Popup.Show(Localization2.Get("platoon_error_not_exist"));
        }
        else if(replyCode == (short)PlatoonErrorCode.Full)
        {
            Popup.Show(Localization2.Get("platoon_error_full"));
        }
    }

    /// <summary>
    /// For each brief in the message: store it, and if that account is not yet a member, add it as
    /// ready and set its contact status to Queue. An account that is already a member is only
    /// stored again.
    /// </summary>
    private void OnMsgPlatoonOtherJoin(BinaryReader br)
    {
        short countBriefs = br.ReadInt16();
        for (int i = 0; i < countBriefs; ++i)
        {
            AccountBrief brief = new AccountBrief();
            brief.Read(br);
            
            AccountCache.StoreBrief(brief);

            bool bExist = false;

            // The scan does not stop at a match; it only sets the flag.
            for (int j = 0; j < mMembers.Count; j++)
            {
                if (mMembers[j].mAccountID == brief.mAccountID)
                {
                    bExist = true;
                }
            }

            if (!bExist)
            {
                PlatoonMember member = new PlatoonMember();
     
                member.mAccountID = brief.mAccountID;
                member.mJoinTime = Timer.sysTime;
                member.mName = brief.mName;
                member.mVehicleKind = 0;

                mMembers.Add(member);
                mPrepared.Add(member.mAccountID);

                LocalContacts.Contact contact = LocalContacts.Get(member.mAccountID);
                if (contact != null)
                    contact.mStatus = UserStatus.Queue;
            }
        }
        ClearInviteCaches();
        Events.Invoke(EventEnum.PlatoonOtherJoin);
    }

    private void OnMsgPlatoonMemberChange(BinaryReader br)
    {
    }

    private void OnMsgPlatoonInvite(BinaryReader br)
    {
        int inviterID = br.ReadInt32();
        // Both fields are read before any early return. If the invite notification screen is
        // already showing, the new invite is dropped with no reply. During the guide, the handbook
        // or a battle, a busy reply is sent instead.
        short inviterKind = br.ReadInt16();
        // 暂时在新手引导和界面返回中关闭邀请队伍功能
        if(UISystem.CurrentUIName == "IniviteNotification")
        {
            return;
        }
        else if (LocalGuide.DuringGuide || LocalHandbook.DuringHandbook || GameFlow.bInBattle)
        {
            ServerUtils.PlatoonInviteReply((short)PlatoonInvitationResponses.ResponseInBusy);
            return;
        }

        InviteNotification.Show(inviterID, inviterKind);
    }

    /// <summary>
    /// Listeners get the id and the choice first, then that invitee's cache entry is removed
    /// whatever the choice.
    /// </summary>
    private void OnMsgPlatoonInviteReply(BinaryReader br)
    {
        int id = br.ReadInt32();
        short choice = br.ReadInt16();

        Events.Invoke<int, short>(EventEnum.PlatoonInviteReply, id, choice);

        RemoveInviteeCache(id);
    }

    /// <summary>
    /// Updates one member's ready flag and then shows the preparation panel.
    /// </summary>
    private void OnMsgPlatoonReady(BinaryReader br)
    {
        int target = br.ReadInt32();
        short ready = br.ReadInt16();
        MemberReady(target, ready);

        BattlePreparation.Show();
    }

    /// <summary>
    /// Ready flags are cleared when the platoon enters the queue, so members must ready up again
    /// after it leaves the queue.
    /// </summary>
    private void OnMsgPlatoonQueue(BinaryReader br)
    {
        ClearPrepared();
        QueuePanel.Show();
    }

    /// <summary>
    /// On leaving the queue, or on returning to the lobby while still in a platoon, showing the
    /// preparation panel is queued through LobbyFlow under the Platoon startup event.
    /// </summary>
    private void OnMsgLeaveQueue(BinaryReader br)
    {
        Events.Invoke(EventEnum.LeaveQueue);
        if (InPlatoon())
            LobbyFlow.QueueEvent(ShowBattlePreparationPanel, LobbyStartupEvent.Platoon);
    }
    private void OnMsgQueueUp(BinaryReader br)
    {
        QueuePanel.Show();
    }

    private void OnLobby()
    {
        if (InPlatoon())
            LobbyFlow.QueueEvent(ShowBattlePreparationPanel, LobbyStartupEvent.Platoon);
    }
    #endregion

    private void ShowBattlePreparationPanel()
    {
    }
}
