/*
 * Tracks server-defined activity time windows by ID. Each ActivityLoad message replaces the whole
 * table with an Int16 count followed by ID, start and end records.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class LocalActivity : MonoBehaviour
{
    private class Activity
    {
        public short ID;
        public long startTime;
        public long endTime;
        public void Read(BinaryReader br)
        {
            ID = br.ReadInt16();
            startTime = br.ReadInt64();
            endTime = br.ReadInt64();
        }
    }

    Dictionary<short, Activity> mActivities = new Dictionary<short, Activity>();

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.ActivityLoad, OnMsgActivityLoad);
    }

    void OnMsgActivityLoad(BinaryReader br)
    {
        mActivities.Clear();
        var count = br.ReadInt16();

        for (var i = 0; i < count; i++)
        {
            var act = new Activity();
            act.Read(br);
            // Dictionary.Add throws if an ID repeats within one message.
            mActivities.Add(act.ID, act);
        }
    }

    /// <summary>
    /// Both ends are inclusive: with start 100 and end 200, the activity is active at 100 and at
    /// 200 but not at 201. Unknown IDs are inactive.
    /// </summary>
    bool IsActive(ActivityType type)
    {
        var id = (short)type;
        if (!mActivities.ContainsKey(id)) return false;
        if (Timer.sysTime < mActivities[id].startTime || Timer.sysTime > mActivities[id].endTime) return false;
        return true;
    }
}
