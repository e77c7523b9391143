/*
 * Keeps a client-side copy of the player's contacts, pending contact requests in both directions,
 * and suggested contacts, each in a static dictionary keyed by account ID. Start subscribes
 * handlers to server messages on Servers.Forward, and each handler reads its payload from a
 * BinaryReader, stores any account briefs in AccountCache, updates a dictionary and, in most
 * cases, raises an event so listeners can refresh. Static properties and lookups read the same
 * dictionaries, while RejectRequest and RetractRequest send a server call and update local state
 * at once. OnDestroy empties all four dictionaries, because static state outlives the component.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalContacts : MonoBehaviour
{
    /// <summary>
    /// Only OnMsgContactLoad copies a head icon, so a contact created by OnMsgContactAdd keeps
    /// mHeadIcon at 0.
    /// </summary>
    public class Contact
    {
        public int mAccountID = 0;
        public UserStatus mStatus;
        public short mHeadIcon = 0;
    }

    public class Suggestion
    {
        public int mAccountID = 0;
    }

    /// <summary>
    /// Used for requests in both directions; which dictionary holds an entry is what tells the
    /// direction.
    /// </summary>
    public class ContactRequest
    {
        public int mAccountID = 0;
    }

    static Dictionary<int, Contact> mContacts = new Dictionary<int, Contact>();
    /// <summary>
    /// mRequested holds requests sent to this player, which RejectRequest refuses; mRequesting
    /// holds requests this player sent, which RetractRequest withdraws.
    /// </summary>
    static Dictionary<int, ContactRequest> mRequested = new Dictionary<int, ContactRequest>();
    static Dictionary<int, ContactRequest> mRequesting = new Dictionary<int, ContactRequest>();
    static Dictionary<int, Suggestion> mSuggestions = new Dictionary<int, Suggestion>();
    public static IEnumerable<int> list { get { return mContacts.Keys; } }
    public static IEnumerable<int> requested { get { return mRequested.Keys; } }
    public static IEnumerable<int> requesting { get { return mRequesting.Keys; } }
    public static IEnumerable<int> suggestions { get { return mSuggestions.Keys; } }
    public static int numFriends { get { return mContacts.Count; } }
    public static int numRequested { get { return mRequested.Count; } }
    public static int numRequesting { get { return mRequesting.Count; } }
    public static int numSuggestions { get { return mSuggestions.Count; } }
    /// <summary>
    /// True only for incoming requests; outgoing ones in mRequesting do not count.
    /// </summary>
    public static bool hasRequest { get { return mRequested.Count > 0; } }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.ContactLoad, OnMsgContactLoad);
        Servers.Forward.Subscribe(UserMessage.ContactAdd, OnMsgContactAdd);
        Servers.Forward.Subscribe(UserMessage.ContactRemove, OnMsgContactRemove);
        Servers.Forward.Subscribe(UserMessage.ContactStatusUpdate, OnMsgContactStatusUpdate);
        Servers.Forward.Subscribe(UserMessage.ContactSuggestion, OnMsgContactSuggestion);
        Servers.Forward.Subscribe(UserMessage.ContactRequestLoad, OnMsgContactRequestLoad);
        Servers.Forward.Subscribe(UserMessage.ContactRequestByName, OnMsgContactRequestByName);
        Servers.Forward.Subscribe(UserMessage.ContactRequestByID, OnMsgContactRequestByID);
        Servers.Forward.Subscribe(UserMessage.ContactRequested, OnMsgContactRequested);
        Servers.Forward.Subscribe(UserMessage.ContactRequestRetrieve, OnMsgContactRequestRetrieve);
    }

    /// <summary>
    /// The dictionaries are static, so without clearing them a later instance would start with the
    /// previous contacts and requests.
    /// </summary>
    void OnDestroy()
    {
        mContacts.Clear();
        mRequested.Clear();
        mRequesting.Clear();
        mSuggestions.Clear();
    }

    /// <summary>
    /// Payload is an Int16 count followed by that many AccountBrief records. Entries already
    /// present are not cleared first, so an ID repeated in the message or left over from an earlier
    /// load makes Dictionary.Add throw. Status starts as Offline until a status update arrives, and
    /// no event is raised.
    /// </summary>
    void OnMsgContactLoad(BinaryReader br)
    {
        short num = br.ReadInt16();
        for (int i = 0; i < num; ++i)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.Read( br );
            AccountCache.StoreBrief( brief );

            Contact contact = new Contact();
            contact.mAccountID = brief.mAccountID;
            contact.mStatus = UserStatus.Offline;
            contact.mHeadIcon = brief.mHeadIcon;
            mContacts.Add(contact.mAccountID, contact);
        }
    }

    /// <summary>
    /// A new contact resolves any pending request with that account, so the ID is dropped from both
    /// request dictionaries. An existing contact is left unchanged, and the event fires even when
    /// nothing changed.
    /// </summary>
    void OnMsgContactAdd(BinaryReader br)
    {
        int account = br.ReadInt32();
        if (!mContacts.ContainsKey(account))
        {
            Contact contact = new Contact();
            contact.mAccountID = account;
            contact.mStatus = UserStatus.Offline;
            mContacts.Add(account, contact);
        }

        mRequesting.Remove(account);
        mRequested.Remove(account);
        Events.Invoke(EventEnum.ContactUpdate);
    }

    void OnMsgContactRemove(BinaryReader br)
    {
        int account = br.ReadInt32();
        // The event fires only when an entry was actually removed.
        if (mContacts.Remove(account))
        {
            Events.Invoke(EventEnum.ContactUpdate);
        }
    }

    /// <summary>
    /// The Int16 status is read only for a known contact, so for an unknown account the rest of the
    /// payload stays unread.
    /// </summary>
    void OnMsgContactStatusUpdate(BinaryReader br)
    {
        int account = br.ReadInt32();
        Contact contact = Get(account);
        if (contact != null)
        {
            contact.mStatus = (UserStatus)br.ReadInt16();
            DataStructure.AccountBrief brief = AccountCache.RetrieveBrief(account);
            // The brief's mLastLogoutTime is stamped with Timer.sysTime on every status change,
            // not only when going offline.
            if (brief != null) brief.mLastLogoutTime = Timer.sysTime;
            Events.Invoke<int>(EventEnum.ContactUpdateIndividual, account);
        }
    }

    /// <summary>
    /// Indexer assignment lets a repeated ID overwrite instead of throwing, and earlier suggestions
    /// are kept rather than replaced.
    /// </summary>
    void OnMsgContactSuggestion(BinaryReader br)
    {
        short num = br.ReadInt16();
        for (int i = 0; i < num; ++i)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.Read( br );
            AccountCache.StoreBrief( brief );

            Suggestion suggestion = new Suggestion();
            suggestion.mAccountID = brief.mAccountID;
            mSuggestions[brief.mAccountID] = suggestion;
        }
        Events.Invoke(EventEnum.ContactSuggestion);
    }

    /// <summary>
    /// The payload holds two count-prefixed blocks of briefs: first outgoing requests for
    /// mRequesting, then incoming ones for mRequested. Both use Add, so a duplicate ID throws.
    /// </summary>
    void OnMsgContactRequestLoad(BinaryReader br)
    {
        short num1 = br.ReadInt16();
        for (int i = 0; i < num1; ++i)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.Read( br );
            AccountCache.StoreBrief( brief );

            ContactRequest contact = new ContactRequest();
            contact.mAccountID = brief.mAccountID;
            mRequesting.Add(contact.mAccountID, contact);
        }

        short num2 = br.ReadInt16();
        for (int i = 0; i < num2; ++i)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.Read( br );
            AccountCache.StoreBrief( brief );
            
            ContactRequest contact = new ContactRequest();
            contact.mAccountID = brief.mAccountID;
            mRequested.Add(contact.mAccountID, contact);
        }
    }

    /// <summary>
    /// The reply starts with a UInt16 error code. Only 0 means a brief follows; otherwise listeners
    /// receive account ID 0.
    /// </summary>
    void OnMsgContactRequestByName(BinaryReader br)
    {
        ErrorCode result = (ErrorCode)br.ReadUInt16();
        if ((int)result == 0)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.Read( br );
            AccountCache.StoreBrief( brief );

            Events.Invoke<ErrorCode, int>(EventEnum.ContactQuery, result, brief.mAccountID);
        }
        else
        {
            Events.Invoke<ErrorCode, int>(EventEnum.ContactQuery, result, 0);
        }
    }

    /// <summary>
    /// The event fires only when the outgoing request is new.
    /// </summary>
    void OnMsgContactRequestByID(BinaryReader br)
    {
        int account = br.ReadInt32();
        if (!mRequesting.ContainsKey(account))
        {
            ContactRequest requesting = new ContactRequest();
            requesting.mAccountID = account;
            mRequesting.Add(account, requesting);
            Events.Invoke(EventEnum.ContactUpdate);
        }
    }

    /// <summary>
    /// An incoming request carries a full brief. A duplicate is not added again, but the event
    /// still fires.
    /// </summary>
    void OnMsgContactRequested(BinaryReader br)
    {
        DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
        brief.Read(br);
        AccountCache.StoreBrief(brief);

        ContactRequest request = new ContactRequest();
        request.mAccountID = brief.mAccountID;
        if (!mRequested.ContainsKey(request.mAccountID))
        {
            mRequested.Add(request.mAccountID, request);
        }
        Events.Invoke(EventEnum.ContactUpdate);
    }

    /// <summary>
    /// The sender withdrew their request, so it leaves the incoming set. The event fires whether or
    /// not it was present.
    /// </summary>
    void OnMsgContactRequestRetrieve(BinaryReader br)
    {
        int account = br.ReadInt32();
        if (mRequested.ContainsKey(account))
        {
            mRequested.Remove(account);
        }
        Events.Invoke(EventEnum.ContactUpdate);
    }

    /// <summary>
    /// Returns null when the ID is not a contact, because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    public static Contact Get(int contactID)
    {
        Contact ret = null;
        mContacts.TryGetValue(contactID, out ret);
        return ret;
    }

    public static ContactRequest GetRequested(int requesterID)
    {
        ContactRequest request = null;
        mRequested.TryGetValue(requesterID, out request);
        return request;
    }

    public static ContactRequest GetRequesting(int requesteeID)
    {
        ContactRequest request = null;
        mRequesting.TryGetValue(requesteeID, out request);
        return request;
    }

    /// <summary>
    /// Nothing happens unless the request exists. Local removal and the event follow the server
    /// call immediately, without waiting for a reply.
    /// </summary>
    public static void RejectRequest(int requester)
    {
        ContactRequest request = null;
        if (mRequested.TryGetValue(requester, out request))
        {
            ServerUtils.ContactRequestReject(requester);
            mRequested.Remove(requester);
            Events.Invoke(EventEnum.ContactUpdate);
        }
    }

    /// <summary>
    /// Mirrors RejectRequest for outgoing requests: it sends a retrieve call for the requestee and
    /// drops the entry locally.
    /// </summary>
    public static void RetractRequest(int requestee)
    {
        ContactRequest request = null;
        if (mRequesting.TryGetValue(requestee, out request))
        {
            ServerUtils.ContactRequestRetrieve(requestee);
            mRequesting.Remove(requestee);
            Events.Invoke(EventEnum.ContactUpdate);
        }
    }

    /// <summary>
    /// Linear scan with an exact, case-sensitive name match taken from AccountCache. Contacts
    /// without a cached brief are skipped, and the first match in dictionary enumeration order
    /// wins.
    /// </summary>
    public static Contact GetByName(string contactName)
    {
        foreach (Contact contact in mContacts.Values)
        {
            DataStructure.AccountBrief brief = AccountCache.RetrieveBrief(contact.mAccountID);
            if (brief != null && brief.mName == contactName)
            {
                return contact;
            }
        }

        return null;
    }

    /// <summary>
    /// With includeUnvalued false, only Lobby contacts are kept, in unsorted order. With true,
    /// every contact is kept and sorted by descending UserStatus underlying value. For example, if
    /// Lobby's value exceeds Offline's, Lobby contacts come first.
    /// </summary>
    public static List<Contact> ObtainContactListByStatus(bool includeUnvalued)
    {
        List<Contact> sortedList = new List<Contact>(mContacts.Values);

        if (!includeUnvalued)
        {
            sortedList.RemoveAll(x => x.mStatus != UserStatus.Lobby);
        }
        else
        {
            sortedList.Sort((x, y) =>
            {
                if (x == null && y == null) { return 0; }
                if (x == null) { return -1; }
                if (y == null) { return 1; }

                // Swapping y and x gives the descending order. List.Sort is unstable, so contacts
                // with equal status may change order between calls.
                return y.mStatus.CompareTo(x.mStatus);
            });
        }

        return sortedList;
    }

    /// <summary>
    /// Same name scan as GetByName, run over incoming requests.
    /// </summary>
    public static ContactRequest GetRequestedByName(string contactName)
    {
        foreach (ContactRequest request in mRequested.Values)
        {
            DataStructure.AccountBrief brief = AccountCache.RetrieveBrief(request.mAccountID);
            if (brief != null && brief.mName == contactName)
            {
                return request;
            }
        }

        return null;
    }
    /// <summary>
    /// Same name scan, run over outgoing requests.
    /// </summary>
    public static ContactRequest GetRequestingByName(string contactName)
    {
        foreach (ContactRequest request in mRequesting.Values)
        {
            DataStructure.AccountBrief brief = AccountCache.RetrieveBrief(request.mAccountID);
            if (brief != null && brief.mName == contactName)
            {
                return request;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the same entry as GetRequesting, because every insertion keys an entry by its own
    /// mAccountID, but it finds it by a linear scan.
    /// </summary>
    public static ContactRequest GetRequestingByID(int contactID)
    {
        foreach (ContactRequest request in mRequesting.Values)
        {
            if (request.mAccountID==contactID)
            {
                return request;
            }
        }
        
        return null;
    }
}
