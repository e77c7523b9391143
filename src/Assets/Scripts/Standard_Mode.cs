/*
 * Tracks two team scores for a basic mode. Start subscribes handlers and zeroes both entries, each
 * ScoreUpdate message overwrites them with two floats read in team order, and kickoff shows the
 * own-team handles.
 */
using System;
using System.IO;
using UnityEngine;

public class StandardMode : MonoBehaviour
{
    public static Single[] score = new Single[2];
    public const Single maxScore = 1000.0f;

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.ScoreUpdate, OnMsgScoreUpdate);
        Events.Subscribe(EventEnum.Kickoff, OnKickoff);

        PlayerTag.visible = true;
        Endgame.blocked = false;

        score[0] = score[1] = 0.0f;

        Debug.Log("Standard Mode Start");
    }

    void OnMsgScoreUpdate(BinaryReader br)
    {
        score[0] = br.ReadSingle();
        score[1] = br.ReadSingle();
    }

    void OnKickoff()
    {
        GameHandles.Show(GameHandlesState.Own);
    }
}
