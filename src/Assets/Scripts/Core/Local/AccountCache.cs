/*
 * Static cache of account briefs keyed by account ID, keeping the latest brief for each ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccountCache : MonoBehaviour
{
    private static Dictionary<int, DataStructure.AccountBrief> mBriefCache =
        new Dictionary<int, DataStructure.AccountBrief>();

    public static void StoreBrief(DataStructure.AccountBrief brief)
    {
        // Overwrites any brief already stored under the same ID.
        mBriefCache[brief.mAccountID] = brief;
    }

    public static DataStructure.AccountBrief RetrieveBrief(int accountID)
    {
        // The local account is never read from the cache; a new brief is built on each call from
        // LocalAccount and LocalStatistics.
        if (accountID == LocalAccount.Data.mAccountID)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.mAccountID = LocalAccount.Data.mAccountID;
            brief.mName = LocalAccount.Data.mName;
            brief.mVictories = LocalStatistics.sheet.mVictories;
            return brief;
        }

        DataStructure.AccountBrief result = null;
        // Unknown IDs return null.
        mBriefCache.TryGetValue(accountID, out result);
        return result;
    }
}
