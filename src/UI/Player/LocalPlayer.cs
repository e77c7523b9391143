/*
 * Keeps the crew in four battle slots as static inventory objects. RefreshCrew fills the slots
 * from the account's stored crew ids. SetCrew and CrewAssignment edit and look up slots locally,
 * and SyncCrew writes the slots back to the account and tells the server only when an id changed.
 */
using UnityEngine;

public class LocalPlayer : MonoBehaviour
{
    private const int CrewCount = 4;
    /// <summary>
    /// Indexed by the int value of CrewPosition. A null slot is empty.
    /// </summary>
    private static Instance.Crew[] mCrew = new Instance.Crew[CrewCount];

    public static Instance.Crew[] crew
    {
        get { return mCrew; }
    }

    void OnDestroy()
    {
        for (int i = 0; i < CrewCount; ++i)
        {
            mCrew[i] = null;
        }
    }

    public static void Refresh()
    {
        RefreshCrew();
    }

    public static void RefreshCrew()
    {
        for (int i = 0; i < CrewCount; ++i)
        {
            // Each slot is the inventory crew whose id is stored in the account's battle crew
            // entry at the same index.
            mCrew[i] = LocalInventory.Get<Instance.Crew>(LocalAccount.Data.mBattleCrews[i]);
        }
    }

    public static void SetCrew(CrewPosition position, Instance.Crew crewMember)
    {
        mCrew[(int)position] = crewMember;
    }

    public static CrewPosition CrewAssignment(Instance.Crew crewMember)
    {
        // The match is by reference, not by id. CrewPosition.Count is returned when the object is
        // in no slot.
        for (CrewPosition position = CrewPosition.Commander; (int)position < CrewCount; ++position)
        {
            if (object.ReferenceEquals(crewMember, crew[(int)position]))
                return position;
        }
        return CrewPosition.Count;
    }

    public static void SyncCrew()
    {
        bool changed = false;
        short[] crewIDs = new short[CrewCount];
        for (int i = 0; i < CrewCount; ++i)
        {
            // An empty slot is written as -1. For example, slots holding ids 3, 7, empty and 9
            // sync as {3, 7, -1, 9}.
            short id = mCrew[i] == null ? (short)-1 : mCrew[i].mID;
            short current = LocalAccount.Data.mBattleCrews[i];
            if (id != current)
            {
                changed = true;
                LocalAccount.Data.mBattleCrews[i] = id;
            }
            crewIDs[i] = id;
        }
        // The server gets the whole array only if at least one slot differs from the account data,
        // which was already updated above.
        if (changed)
            ServerUtils.CrewSync(crewIDs);
    }
}
