/*
 * Runs the client side of a capture-point mode. Start creates a marker object and shows a HUD icon
 * for each capture point on the map. Update redraws the countdown label once a second. Synchronize
 * decodes the server's state snapshot into capture owners, team scores, and per-point counts and
 * rates, then updates the progress bars, capture rings, markers and sounds. Synchronize depends on
 * the marker positions and HUD arrays that Start fills. It also needs the local team index, which
 * it resolves from the controlled player the first time one exists.
 */
using System;
using System.IO;
using UnityEngine;

public class KingOfTheHill : GameMetaBase
{
    const float respawnDuration = 10.0f;
    /// <summary>
    /// Scores run from 0 to 100 on the bars. A team's cue plays when its score crosses 88 from
    /// below, so it sounds once per crossing, not every update.
    /// </summary>
    const float pointsToWin = 100.0f;
    const float pointsToWarn = 88.0f;
    const int numTeams = 2;
    /// <summary>
    /// Synchronize always reads 3 points and 2 teams from the stream, however many points the map
    /// defines.
    /// </summary>
    const int maxCapturePoints = 3;

    /// <summary>
    /// Color 0 marks the local team's captures and progress, color 1 marks the other team's.
    /// </summary>
    private static readonly Color captureColor0 = new Color32(9, 255, 90, 255);
    private static readonly Color captureColor1 = new Color32(255, 55, 9, 255);

    public UILabel countdown;
    public UISprite ownProgress;
    public UISprite foeProgress;
    public UILabel ownNumber;
    public UILabel foeNumber;
    public UIGrid captureGrid;
    public UISprite[] captureRings;
    public UISprite[] captureCircles;
    public GameObject capturePointTemplate0;
    public GameObject capturePointTemplate1;
    public GameObject capturePointTemplate2;
    Scoreboard mScoreboard;
    bool mScoreboardHold;

    /// <summary>
    /// -1 until the server reports an owner. Entries hold the server's team value and are compared
    /// directly against mOwnTeam.
    /// </summary>
    int[] mCapturedBy = new int[maxCapturePoints] { -1, -1, -1 };
    /// <summary>
    /// Both arrays are indexed [point, team].
    /// </summary>
    int[,] mNumOnPoint = new int[maxCapturePoints, numTeams];
    float[,] mCaptureRate = new float[maxCapturePoints, numTeams];
    float[] mScore = new float[numTeams];

    /// <summary>
    /// Stays -1 until Synchronize sees a controlled player.
    /// </summary>
    int mOwnTeam = -1;
    /// <summary>
    /// The seconds value last written to the label, so the string is rebuilt only when it changes.
    /// </summary>
    int mCountdownSeconds = -1;

    GameObject[] mCapturePointGO = new GameObject[maxCapturePoints];
    Vector3[] mCapturePointPos = new Vector3[maxCapturePoints];

    void Start()
    {
        current = this;

        var mapData = MapTable.Get(Matchup.map);

        if (mapData != null)
        {
            var captureTransformList = captureGrid.GetChildList();
            int count = mapData.mCapturePoint.Count;

            int index = 0;

            // Bounded by both the map's points and the grid's children. The index carries over, so
            // the next loop hides only the slots past the last used one.
            for (; index < Mathf.Min(count, captureTransformList.Count); ++index)
            {
                captureTransformList[index].gameObject.SetActive(true);

                captureRings[index].fillAmount = 0f;
                captureCircles[index].color = Color.white;

                mCapturePointPos[index] = mapData.mCapturePoint[index];
                // The marker sits 0.1 above the stored map point.
                mCapturePointPos[index].y += 0.1f;

                // This starting marker is replaced with template1 or template2 once Synchronize
                // sees the owner change.
                mCapturePointGO[index] = UnityEngine.Object.Instantiate(capturePointTemplate0);
                mCapturePointGO[index].transform.localPosition = mCapturePointPos[index];
            }

            for (; index < captureTransformList.Count; ++index)
            {
                captureTransformList[index].gameObject.SetActive(false);
            }

            captureGrid.Reposition();
        }

        PlayerTag.visible = true;
        Endgame.blocked = false;

        Events.Subscribe(EventEnum.Kickoff, OnKickoff);
        Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);

        VehicleSwitch.Add();
    }

    void OnDestroy()
    {
        current = null;
    }

    void Update()
    {
        // The float difference is truncated to whole seconds. For example, 125.7 s left becomes
        // 125 s, which shows as "02:05".
        TimeSpan timeLeft = new TimeSpan((long)(GameFlow.deadline - Timer.gameServerTime) * TimeSpan.TicksPerSecond);

        // Negative time after the deadline leaves the label unchanged.
        if (timeLeft.Seconds != mCountdownSeconds && timeLeft >= TimeSpan.Zero)
        {
            mCountdownSeconds = timeLeft.Seconds;

            countdown.text = GameUtility.Bold(String.Format("{0}:{1}", timeLeft.Minutes.ToString("00"), timeLeft.Seconds.ToString("00")));
        }

        UpdateScoreboardDisplay();
    }
    
    public void OnButtonScoreboard()
    {
        if ( Defines.TouchControl )
        {
            Scoreboard.Show(false);
        }
    }

    void OnKickoff()
    {
        GameHandles.Show(GameHandlesState.Own);

        if (Player.controlled.hasSubstance)
        {
            GameHandles.Show(GameHandlesState.Default);
        }

        SoundEffect.Play(SfxLibrary.Get("kickoff"));
    }

    void OnRespawn(Player player)
    {
        if (player.isLocalPlayer && GameFlow.serverState == GameFlow.ServerState.Playing)
        {
            GameHandles.Show(GameHandlesState.Default);
        }
    }

    /// <summary>
    /// The stream order is fixed: three Int16 owners, then for each team one Single score followed
    /// by an Int16 count and a Single rate per point.
    /// </summary>
    public override void Synchronize(BinaryReader br)
    {
        bool[] changed = new bool[maxCapturePoints];

        for (int i = 0; i < maxCapturePoints; ++i)
        {
            short capturedBy = br.ReadInt16();

            changed[i] = false;

            if (capturedBy != mCapturedBy[i])
            {
                mCapturedBy[i] = capturedBy;
                changed[i] = true;
            }
        }

        // The previous scores are kept so the 88-point cue fires only on the update that crosses
        // it.
        float[] scoreLast = new float[numTeams];

        for (int i = 0; i < numTeams; ++i)
        {
            scoreLast[i] = mScore[i];
            mScore[i] = br.ReadSingle();

            for (int j = 0; j < maxCapturePoints; ++j)
            {
                mNumOnPoint[j, i] = br.ReadInt16();
                mCaptureRate[j, i] = br.ReadSingle();
            }
        }

        if (mOwnTeam == -1 && Player.controlled != null)
        {
            // mTeam minus one turns the player's team into the 0-based array index. While it is
            // -1, both teams fall into the foe branch.
            mOwnTeam = Player.controlled.generalInfo.mTeam - 1;
        }

        for (int i = 0; i < numTeams; ++i)
        {
            bool isOwn = i == mOwnTeam;

            if (isOwn)
            {
                // Score 45.6 gives fill 0.456, and the label shows 0.456 × 100 formatted with N0,
                // i.e. "46".
                float fill = mScore[i] / pointsToWin;
                ownProgress.fillAmount = fill;
                ownNumber.text = (fill * pointsToWin).ToString("N0");

                if (mScore[i] >= pointsToWarn && scoreLast[i] < pointsToWarn)
                {
                    SoundEffect.Play(SfxLibrary.Get("winning"));
                }
            }
            else
            {
                float fill = mScore[i] / pointsToWin;
                foeProgress.fillAmount = fill;
                foeNumber.text = (fill * pointsToWin).ToString("N0");

                if (mScore[i] >= pointsToWarn && scoreLast[i] < pointsToWarn)
                {
                    SoundEffect.Play(SfxLibrary.Get("losing"));
                }
            }
        }

        for (int i = 0; i < maxCapturePoints; ++i)
        {
            // Starting at -1 lets any non-negative rate win. The strict > means a tie keeps team
            // 0, so the ring takes team 0's color.
            float captureMaxRate = -1;
            bool captureBeingByYou = false;

            for (int j = 0; j < numTeams; ++j)
            {
                if (mCaptureRate[i, j] > captureMaxRate)
                {
                    captureMaxRate = mCaptureRate[i, j];
                    captureBeingByYou = j == mOwnTeam;
                }
            }

            captureRings[i].fillAmount = captureMaxRate;
            captureRings[i].color = captureBeingByYou ? captureColor0 : captureColor1;
        }

        for (int i = 0; i < maxCapturePoints; ++i)
        {
            // Runs only on updates where the owner differs from the stored one. The old marker is
            // destroyed immediately before the new one is made, so each point keeps one marker.
            if (changed[i])
            {
                if (mCapturedBy[i] == mOwnTeam)
                {
                    if (mCapturePointGO[i])
                    {
                        UnityEngine.Object.DestroyImmediate(mCapturePointGO[i]);
                    }

                    mCapturePointGO[i] = UnityEngine.Object.Instantiate(capturePointTemplate1);
                    mCapturePointGO[i].transform.localPosition = mCapturePointPos[i];
                    captureCircles[i].color = captureColor0;

                    SoundEffect.Play(SfxLibrary.Get("control"));
                }
                else
                {
                    if (mCapturePointGO[i])
                    {
                        UnityEngine.Object.DestroyImmediate(mCapturePointGO[i]);
                    }

                    mCapturePointGO[i] = UnityEngine.Object.Instantiate(capturePointTemplate2);
                    mCapturePointGO[i].transform.localPosition = mCapturePointPos[i];
                    captureCircles[i].color = captureColor1;

                    SoundEffect.Play(SfxLibrary.Get("enemy_control"));
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 for an out-of-range index, the same value an unreported point holds.
    /// </summary>
    public int GetCapturedBy(int index)
    {
        if (index >= 0 && index < maxCapturePoints)
        {
            return mCapturedBy[index];
        }

        return -1;
    }
}
