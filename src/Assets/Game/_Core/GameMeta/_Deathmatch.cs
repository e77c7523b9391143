/*
 * Two-team match setup. On start it registers itself as the current game meta, clears the bounty
 * table and sets both team scores to the player count per team. It also subscribes to kickoff and
 * respawn events to show action handles. Synchronize later overwrites the scores from the network.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Deathmatch : GameMetaBase
{
    public const int numTeams = 2;
    public static int[] score = new int[2];
    public static short maxScore = 0;

    private const float respawnDuration = 10;
    private static Dictionary<short, short> mBountyList = new Dictionary<short, short>();

    void Start()
    {
        GameMetaBase.current = this;
        PlayerTag.visible = true;
        Endgame.blocked = false;
        mBountyList.Clear();
        // Integer division, so 7 players give 3.
        maxScore = (short)(Matchup.players.Count / numTeams);
        score[0] = score[1] = maxScore;
        Events.Subscribe(EventEnum.Kickoff, OnKickoff);
        Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);
        VehicleSwitch.Add();
    }

    void Update()
    {
        UpdateScoreboardDisplay();
    }

    void OnKickoff()
    {
        GameHandles.Show((int)HandleIcon.HandleAction.Respawn); // global, either you are dead and can respawn, or you are hidden and respawn will be irrevant anyway

        if (Player.controlled.hasSubstance && Player.controlled.alive)
            GameHandles.Show((int)HandleIcon.HandleAction.Switch);

        SoundEffect.Play(SfxLibrary.Get("kickoff"));
    }

    void OnRespawn(Player player)
    {
        // The switch handle is shown only for the local player's respawn while the server is
        // playing.
        if (player.isLocalPlayer && GameFlow.serverState == GameFlow.ServerState.Playing)
            GameHandles.Show((int)HandleIcon.HandleAction.Switch);
    }

    /// <summary>
    /// Reads three 16-bit values in this order, which must match the order the sender wrote them.
    /// </summary>
    public override void Synchronize(BinaryReader br)
    {
        maxScore = br.ReadInt16();
        score[0] = br.ReadInt16();
        score[1] = br.ReadInt16();
    }
}
