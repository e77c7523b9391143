/*
 * Holds the tank ids the server reports as free, replaces them on each FreeTankLoad message, and
 * answers membership checks through the static HasTank.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class LocalFreeTank : MonoBehaviour
{
    public LocalFreeTank()
    {

    }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.FreeTankLoad, OnMsgFreeTankLoad);
    }

    void OnMsgFreeTankLoad(BinaryReader br)
    {
        // Cleared first so each message replaces the earlier set.
        mTanks.Clear();
        short num = br.ReadInt16();

        for (int i = 0; i < num; ++i)
        {
            short tank = br.ReadInt16();
            mTanks.Add(tank);
        }
    }

    public static bool HasTank(short tank)
    {
        return mTanks.Contains(tank);
    }

    static List<short> mTanks = new List<short>();

}
