/*
 * Queues server announcements and shows them one at a time through Announcement. Server messages
 * add, cancel, update or fully resync the static list of pronouncements. About once a second,
 * Update moves due messages from that list into a static wait queue and shows the next one if
 * nothing is playing. One-shot pronouncements leave the list after queuing. Looping ones are
 * queued again every interval until their end time, tracked by ID in a per-instance status map.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public class LocalAnnouncement : MonoBehaviour
{
    private const float mInterval = 1f; //检查间隔
    private float ticks;

    private static List<DataStructure.Pronouncement> mAllPronounces = new List<DataStructure.Pronouncement>();
    private static Queue<string> mWaitMsgs = new Queue<string>();
    private Dictionary<uint, PronounceStatu> mLoopPronouncements = new Dictionary<uint, PronounceStatu>();

    private static bool mSynced = false;
    public static bool Synced { get { return mSynced; } }

    #region Start
    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.AnnouncementAdd, OnMsgAnnouncementAdd);
        Servers.Forward.Subscribe(UserMessage.AnnouncementCancel, OnMsgAnnouncementCancel);
        Servers.Forward.Subscribe(UserMessage.AnnouncementUpdate, OnMsgAnnouncementUpdate);
        Servers.Forward.Subscribe(UserMessage.AnnouncementSync, OnMsgAnnouncementSync);
    }
    #endregion

    #region Update
    void Update()
    {
        ticks += Time.deltaTime;
        if (ticks > mInterval)
        {
            // Subtracting instead of zeroing keeps the leftover time, so checks stay about one
            // interval apart even when frame times vary.
            ticks -= mInterval;

            //update waitmsgs by allpronounces
            UpdateWaitList();
            //pop msg from waitlist
            TryDisplay();
        }
    }

    void UpdateWaitList()
    {
        lock (mAllPronounces)
        {
            DataStructure.Pronouncement pronouncement = null;
            // The index advances only when the current item stays; after RemoveAt, the next item
            // slides into slot i.
            for (int i = 0; i < mAllPronounces.Count;)
            {
                pronouncement = mAllPronounces[i];

                if (pronouncement.mLoop)
                {
                    // A looping pronouncement seen for the first time is queued at once and its
                    // play time is recorded.
                    if (!mLoopPronouncements.ContainsKey(pronouncement.mID))
                    {
                        mWaitMsgs.Enqueue(GetPronounceMsg(pronouncement));
                        mLoopPronouncements.Add(pronouncement.mID, new PronounceStatu(pronouncement, Timer.sysTime));
                        ++i;
                    }
                    else
                    {
                        if (pronouncement.mEndTime > Timer.sysTime)
                        {
                            // Queued again only when strictly more than mInterval has passed: with
                            // interval 30 and last play at 1000, it is queued at 1031, not at
                            // 1030.
                            if (Timer.sysTime >
                                (pronouncement.mInterval + mLoopPronouncements[pronouncement.mID].mLastPlayTime))
                            {
                                mWaitMsgs.Enqueue(GetPronounceMsg(pronouncement));
                                mLoopPronouncements[pronouncement.mID].mLastPlayTime = Timer.sysTime;
                            }
                            ++i;
                        }
                        else
                        {
                            // Once the end time is reached, the item and its status entry are
                            // dropped together.
                            mAllPronounces.RemoveAt(i);
                            mLoopPronouncements.Remove(pronouncement.mID);
                        }

                    }
                }
                else
                {
                    mWaitMsgs.Enqueue(GetPronounceMsg(pronouncement));
                    mAllPronounces.RemoveAt(i);
                }

            }
        }
    }

    void TryDisplay()
    {
        // Dequeues at most one message per check, and only while no announcement is playing, so
        // the queue drains one message at a time.
        if (Announcement.IsPlaying) return; //正在轮播
        if (mWaitMsgs.Count <= 0) return;
        Announcement.Show(mWaitMsgs.Dequeue());
    }

    string GetPronounceMsg(DataStructure.Pronouncement pronouncement)
    {
        return pronouncement.mContent;
    }

    public class PronounceStatu
    {
        public DataStructure.Pronouncement mContent;
        /// <summary>
        /// sysTime when this looping pronouncement was last queued.
        /// </summary>
        public long mLastPlayTime;
        public PronounceStatu(DataStructure.Pronouncement content, long lastTime)
        {
            mContent = content;
            mLastPlayTime = lastTime;
        }
    }
    #endregion

    void OnMsgAnnouncementAdd(BinaryReader br)
    {
        DataStructure.Pronouncement pronouncement = new DataStructure.Pronouncement();
        pronouncement.Read(br);
        mAllPronounces.Add(pronouncement);
    }

    void OnMsgAnnouncementCancel(BinaryReader br)
    {
        uint announcementId = br.ReadUInt32();
        // Removes every pronouncement with that ID from the list; text already in the wait queue
        // still shows.
        mAllPronounces.RemoveAll(x => x.mID == announcementId);
    }

    void OnMsgAnnouncementUpdate(BinaryReader br)
    {

        DataStructure.Pronouncement src = new DataStructure.Pronouncement();
        src.Read(br);
        // Updates apply in place to the item found by ID, so the loop status keyed by that ID
        // keeps its last play time. Unknown IDs are ignored.
        var dst = mAllPronounces.Find(x => x.mID == src.mID);
        if (dst == null)
            return;
        dst.mContent = src.mContent;
        dst.mTrigger = src.mTrigger;
        dst.mTriggerName = src.mTriggerName;
        dst.mType = src.mType;
        dst.mParamS = src.mParamS;
        dst.mParamL = src.mParamL;
        dst.mLoop = src.mLoop;
        dst.mInterval = src.mInterval;
        dst.mStartTime = src.mStartTime;
        dst.mEndTime = src.mEndTime;
        dst.mContent = src.mContent;
    }

    void OnMsgAnnouncementSync(BinaryReader br)
    {
        // A sync replaces everything, including loop play times, so looping items are queued again
        // on the next check.
        mAllPronounces.Clear();
        mLoopPronouncements.Clear();

        int count = br.ReadInt16();
        for (int i = 0; i < count; i++)
        {
            DataStructure.Pronouncement pronouncement = new DataStructure.Pronouncement();
            pronouncement.Read(br);
            mAllPronounces.Add(pronouncement);
        }
        // Stays true afterwards; nothing in this class resets it.
        mSynced = true;
    }
}
