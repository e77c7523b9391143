/*
 * Takes the lobby into a match. Start subscribes to two server messages and three local events. A
 * game assignment reads the match data, raises MatchupBegin and arms a 2-second timer. Update
 * counts that timer down, then replaces the current scenes with "Game" plus an additive "PreGame",
 * but only once QueuePanel.instance exists. A resume message either loads those scenes at once
 * with restored game-flow state, or clears mResumable. Refresh picks the play-button label from
 * that flag.
 */
using UnityEngine;
using System.IO;

public class Queueing : MonoBehaviour
{
    const long maxBattleDuration = 20L * 60L;
    const float gameLaunchDelay = 2f;

    public UILabel mapLabel;
    public UILabel buttonText;

    bool mResumable = false;
    /// <summary>
    /// Negative means idle; any positive value is seconds left before the scene change.
    /// </summary>
    float mGameLaunchTimer = -1f;

    void Start ()
    {
        Servers.Forward.Subscribe(UserMessage.GameAssigned, OnMsgGameAssigned);
        Servers.Forward.Subscribe(UserMessage.ResumeSession, OnMsgResumeSession);
        Events.Subscribe(EventEnum.GameReport, OnGameReport);
        Events.Subscribe(EventEnum.OnButtonQueueUp, OnButtonQueueUp);
        Events.Subscribe(EventEnum.OnChangeLanguage, Refresh);

        mResumable = false;
        Refresh();
    }    

    void Update()
    {
        if (mGameLaunchTimer > 0f)
        {
            mGameLaunchTimer -= Time.deltaTime;
            // The 0.05 margin fires the launch slightly before the timer reaches zero.
            if (mGameLaunchTimer <= 0.05f)
            {
                Debug.Log("Should Change Scene");
                if (QueuePanel.instance != null)
                {
                    mGameLaunchTimer = -1f;
                    Debug.Log("Game Loading Started");
                    // Single mode unloads every open scene first; PreGame is then added on top of
                    // Game, so this order matters.
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Game", UnityEngine.SceneManagement.LoadSceneMode.Single);
                    UnityEngine.SceneManagement.SceneManager.LoadScene("PreGame", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }
                else
                {
                    // Without a QueuePanel the launch waits another full delay and checks again,
                    // rather than giving up.
                    mGameLaunchTimer = gameLaunchDelay;
                }
            }
        }
    }

    public void OnButtonQueueUp()
    {
        ModeSelection.Show();
    }

    void OnMsgGameAssigned(BinaryReader br)
    {
        Debug.Log("OnMsgGameAssigned");
        // The UTC tick count is a long, so it is stored as a string, which PlayerPrefs can hold
        // without losing precision.
        PlayerPrefs.SetString("last_battle_start_time", System.DateTime.UtcNow.Ticks.ToString());

        // These reads must follow the message's field order: Int16 server ID, float deadline,
        // float server time, then the matchup payload.
        LocalAccount.Data.mBattleServerID = br.ReadInt16();
        Pregame.deadline = br.ReadSingle();

        Timer.SetGameServerTime(br.ReadSingle());

        Matchup.Load(br);

        Events.Invoke(EventEnum.MatchupBegin);

        mGameLaunchTimer = gameLaunchDelay;
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDisable()
    {
        Debug.Log("Disabled Queueing");
    }

    void OnMsgResumeSession(BinaryReader br)
    {
        // The server time, state, kickoff, deadline and matchup are read only when this Int16 flag
        // is positive.
        bool resumable = br.ReadInt16() > 0;
        if (resumable)
        {
            Debug.Log("resuming");
            Timer.SetGameServerTime(br.ReadSingle());

            GameFlow.serverState = (GameFlow.ServerState)br.ReadInt16();
            GameFlow.kickoffTime = br.ReadSingle();
            GameFlow.deadline = br.ReadSingle();

            Matchup.Load(br);

            UnityEngine.SceneManagement.SceneManager.LoadScene("Game", UnityEngine.SceneManagement.LoadSceneMode.Single);
            UnityEngine.SceneManagement.SceneManager.LoadScene("PreGame", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            mResumable = false;
            Refresh();
        }
    }

    void OnGameReport()
    {
        mResumable = false;
        Refresh();
    }

    public static void QueueUp(GameMode mode)
    {
        NetPacket p = NetPacket.Create(UserMessage.QueueUp);
        // The mode travels as a 16-bit value.
        p.Push((short)mode);
        Servers.Forward.Send(p);
    }

    void Refresh()
    {
        if (mResumable)
        {
            buttonText.text = Localization2.GetBold("lobby_resume");
        }
        else
        {
            buttonText.text = Localization2.GetBold("lobby_play");
        }
    }
}
