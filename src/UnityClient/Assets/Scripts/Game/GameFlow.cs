/*
 * Runs the client side of a match: it subscribes to server messages and steps a static state
 * machine from Load through Picking and Countdown to Playing, timed against the server clock.
 * Until the server answers, GameLoad is resent every few seconds once loading is done. The
 * GameLoad reply sets the entrance, kickoff and deadline times. Escape or the back button opens a
 * forfeit dialog that turns the camera off until it is dismissed. A forfeit or game-end message
 * moves to Ended and leaves for the lobby or an additive Endgame scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameFlow : MonoBehaviour {
    public static bool BlockAllInput = false;

    public enum ServerState {
        Load = 0,
        Picking,
        Countdown,
        Playing,
        Ended,
    }

    public GameObject buttonBack;

    const float ResendInteral = 3.0f;
    
    static bool mMemoryAllocated = false;
    /// <summary>
    /// Starts at 0, so the first GameLoad goes out on the first frame after loading finishes.
    /// </summary>
    float mResendTimer;

    /// <summary>
    /// Static, so it survives scene loads; OnDestroy puts it back to Load.
    /// </summary>
    public static ServerState serverState = ServerState.Load;
    public static bool bInBattle = false;
    public static float deadline;
    public static float kickoffTime;
    public static float entranceTime;

    private bool mGameStarted;
    private bool mForfeitPending;

    void Start() {
        bInBattle = true;
        BlockAllInput = false;
        Servers.Forward.Subscribe(UserMessage.GameLoad, OnMsgGameLoad);
        Servers.Forward.Subscribe(UserMessage.GameEntrance, OnMsgGameEntrance);
        Servers.Forward.Subscribe(UserMessage.Forfeit, OnMsgForfeit);
        Servers.Forward.Subscribe(UserMessage.GameEnd, OnMsgGameEnd);
        Servers.Forward.Subscribe(UserMessage.GameStats, OnMsgGameStats);

        GameHandles.HideAll();

        // Allocates 4096 arrays of 1024 bytes (4 MB) and drops them at once. The static flag means
        // this happens only on the first Start in the process.
        if (!mMemoryAllocated) {
            object[] prealloc = new object[4096];
            for (int i = 0; i < 4096; ++i) {
                prealloc[i] = new byte[1024];
            }
            prealloc = null;
            mMemoryAllocated = true;
        }

        // A state already at Playing when the scene starts means a match in progress, so a
        // mid-game sync is requested.
        switch (serverState) {
        case ServerState.Playing: {
            var pk = NetPacket.Create(UserMessage.MidGameSync);
            Servers.Forward.Send(pk);
            break;
        }
        }

        if (!Defines.TouchControl) {
            buttonBack.SetActive(false);
        }
	}

    void OnDestroy() {
        bInBattle = false;
        serverState = ServerState.Load;
    }

    void Update() {
        // Ticks only until mGameStarted is set, after which the state machine stops advancing
        // here.
        if (GameLoader.loaded && !mGameStarted) {
            switch (serverState) {
            case ServerState.Load: {
                mResendTimer -= Time.deltaTime;
                if (mResendTimer < 0.0f) {
                    var pk = NetPacket.Create(UserMessage.GameLoad);
                    Servers.Forward.Send(pk);
                    mResendTimer = ResendInteral;
                }
                break;
            }

            case ServerState.Picking: {
                // Entrance and kickoff times come from OnMsgGameLoad and are compared against the
                // server clock.
                if (Timer.gameServerTime > entranceTime) {
                    serverState = ServerState.Countdown;
                    Events.Invoke(EventEnum.GameEntrance);
                }
                break;
            }

            case ServerState.Countdown:
                if (Timer.gameServerTime > kickoffTime) {
                    serverState = ServerState.Playing;
                    Events.Invoke(EventEnum.Kickoff);
                    mGameStarted = true;
                }
                break;
    
            // Reached when Start found a match already running. It repeats the load steps that
            // OnMsgGameLoad would do, and fires Kickoff only if kickoff time has already passed.
            case ServerState.Playing: {
                Pregame.Remove();
                Events.Invoke(EventEnum.GameLoaded);
                Servers.Forward.ActivateUdp();

                if (Timer.gameServerTime > kickoffTime) {
                    Events.Invoke(EventEnum.Kickoff);
                }
                mGameStarted = true;
                break;
            }}
        }

        if (!Defines.TouchControl && Input.GetKeyDown(KeyCode.Escape)) {
            // Before tutorial step 201, Escape only shows a tip and never opens the forfeit
            // dialog.
            if(LocalGuide.Instance.CurGuide < 201)
            {
                Popup.Show(Localization2.Get("guide_escap_tips"));
                return;
            }

            if (mForfeitPending) {
                Notification.Hide();
                OnCancelForfeit(null);
            } else {
                OnButtonBack();
            }
        }
	}

    /// <summary>
    /// Disabling the camera stops it turning and shows and unlocks the cursor through its
    /// OnDisable. Cancelling turns it back on. Confirming leaves it off and waits for the server's
    /// Forfeit message.
    /// </summary>
    public void OnButtonBack() {
        string info = string.Empty;
        if (Matchup.mode == GameMode.Competitive) {
            info = Localization2.GetBold("game_forfeit_1");
        } else {
            info = Localization2.GetBold("game_forfeit_0");
        }

        CameraController.main.enabled = false;
        Notification.Show(info, 2);
        Notification.SetCallbackOK(OnConfirmForfeit);
        Notification.SetCallbackClose(OnCancelForfeit);

        mForfeitPending = true;
    }

    private void OnConfirmForfeit(object data) {
        var pk = NetPacket.Create(UserMessage.Forfeit);
        Servers.Forward.Send(pk);
        mForfeitPending = false;
    }

    private void OnCancelForfeit(object data) {
        CameraController.main.enabled = true;
        mForfeitPending = false;
    }

    public void OnButtonOptimizationOptions() {
        OptimizationPanel.Show();
    }

    void OnMsgGameLoad(BinaryReader br) {
        // Reads three floats in this order, then chains the times: at server time 100 with
        // entrance 5, kickoff 3 and duration 180, entrance is 105, kickoff 108 and the deadline
        // 288.
        float dur = br.ReadSingle();
        float kickoff = br.ReadSingle();
        float entrance = br.ReadSingle();
        entranceTime = (float)Timer.gameServerTime + entrance;
        kickoffTime = entranceTime + kickoff;
        deadline = kickoffTime + dur;

        serverState = ServerState.Picking;

		Pregame.Remove();
		Events.Invoke(EventEnum.GameLoaded);
		Servers.Forward.ActivateUdp();
    }

    void OnMsgGameEntrance(BinaryReader br) {
        Events.Invoke(EventEnum.GameEntrance);
    }

    void OnMsgForfeit(BinaryReader br) {
        serverState = ServerState.Ended;
        Matchup.End();

        GameUtility.LoadLobbyLevelGameEnd(false);
    }

    void OnMsgGameStats(BinaryReader br) {
        GameReport.Add(br);
    }

    /// <summary>
    /// Stores the Int16 winner in the latest game report, if there is one. Clearing zoomed makes
    /// the camera leave the scope on its next Update.
    /// </summary>
    void OnMsgGameEnd(BinaryReader br) {
        GrayscaleImage.mEffective = false;
        
        Matchup.End();

        short winner = br.ReadInt16();
        if (GameReport.Peek() != null) {
            GameReport.Peek().mWinner = winner;
        }

        serverState = ServerState.Ended;
        Events.Invoke(EventEnum.GameEnd);
        CameraController.zoomed = false;
        SceneManager.LoadScene("Endgame", LoadSceneMode.Additive);
    }
}
