/*
 * Keeps battle reports on a static stack. Add pushes a Spreadsheet read from a stats message, and
 * a later GameResult message fills in the rewards and ladder points of the report on top. When
 * that message arrives, the component clears the account's battle server id, fills the report, and
 * may queue lobby panels for it. It then raises the GameReport event. The panels queued depend on
 * the game mode, and the last queued event pops the report.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text;

public class GameReport : MonoBehaviour {

    /// <summary>
    /// One battle's report, filled in two steps: ReadGameStats reads the stats message, then
    /// ReadGameResult reads the result message.
    /// </summary>
    public class Spreadsheet
    {
        public class Player
        {
            public short mPlayerID;
            public int mAccountID;
            public string mName;
            public short mTeam;
            public short mAvatar;
            public short mEliminations;
            public short mKills;
            public int mOutput;
            public short mHits;
            public short mShots;
            public int mTaken;
            public short mAlive;
            public short mUltimateKills;
        }

        public GameMode mMode;
        public short mMvp;
        public Player[] mPlayers;

        //这段对战的掉落
        public long mExperience;
        public DataStructure.Reward[] mRewards;

        public short mOldLadderPoint;
        public bool mOldLadderRounddown;
        public short mNewLadderPoint;
        public bool mNewLadderRounddown;

	    public bool mGameResultReceived;

        /// <summary>
        /// 胜负的方，红蓝代表
        /// </summary>
	    public short mWinner;

        /// <summary>
        /// Reads the mode, the MVP and a player count, then that many fixed-layout player records.
        /// The stream has no field tags, so the reads must stay in this order.
        /// </summary>
        public void ReadGameStats(BinaryReader br)
        {
            mMode = (GameMode)br.ReadInt16();
            mMvp = br.ReadInt16();
            short len = br.ReadInt16();
            mPlayers = new Player[len];
            for (short i = 0; i < len; i++)
            {
                mPlayers[i] = new Player();
                mPlayers[i].mPlayerID = br.ReadInt16();
                mPlayers[i].mAccountID = br.ReadInt32();
                // The name is a fixed 34-byte UTF-16 field with room for 17 characters, trimmed
                // afterwards by GameUtility.TrimString.
                mPlayers[i].mName = System.Text.Encoding.Unicode.GetString(br.ReadBytes(34));
                mPlayers[i].mName = GameUtility.TrimString(mPlayers[i].mName);
                mPlayers[i].mTeam = br.ReadInt16();
                mPlayers[i].mAvatar = br.ReadInt16();
                mPlayers[i].mEliminations = br.ReadInt16();
                mPlayers[i].mKills = br.ReadInt16();
                mPlayers[i].mOutput = br.ReadInt32();
                mPlayers[i].mHits = br.ReadInt16();
                mPlayers[i].mShots = br.ReadInt16();
                mPlayers[i].mTaken = br.ReadInt32();
                mPlayers[i].mAlive = br.ReadInt16();
                mPlayers[i].mUltimateKills = br.ReadInt16();
            }
        }

        public void ReadGameResult(BinaryReader br)
        {
            // A flag read before the reward list. The ladder fields after the rewards are read
            // only when it equals 1.
            ushort tempEnum = br.ReadUInt16();
            short count = br.ReadInt16();

            mRewards = new DataStructure.Reward[count];

            for (short i = 0; i < count; i++)
            {
                mRewards[i] = new DataStructure.Reward();
                mRewards[i].Read(br);
            }

            if (tempEnum == 1)
            {
                mOldLadderPoint = br.ReadInt16();
                mOldLadderRounddown = br.ReadBoolean();
                mNewLadderPoint = br.ReadInt16();
                mNewLadderRounddown = br.ReadBoolean();
            }

            // Set even when the ladder block is absent.
            mGameResultReceived = true;
        }
    }	
    /// <summary>
    /// When false, results still fill the report and raise the event, but no panels are queued.
    /// </summary>
    public static bool allowPopup = true;
	private static Stack<Spreadsheet> mReports = new Stack<Spreadsheet>();

	void Start () {
        Servers.Forward.Subscribe( UserMessage.GameResult, OnMsgGameResult );
	}

    void OnMsgGameResult(BinaryReader br)
    {
        LocalAccount.Data.mBattleServerID = 0;
        FillGameResult(br);
        if (allowPopup) PopupGameReports();
        Events.Invoke( EventEnum.GameReport );
    }

    /// <summary>
    /// Peek and Pop return null on an empty stack.
    /// </summary>
    public static Spreadsheet Peek()
    {
        if (mReports.Count > 0)
        {
            return mReports.Peek();
        }
        return null;
    }

    public static Spreadsheet Pop()
    {
        if (mReports.Count > 0)
        {
            return mReports.Pop();
        }
        return null;
    }

    public static void Add(BinaryReader br)
    {
        Spreadsheet ss = new Spreadsheet();
        ss.ReadGameStats(br);
        mReports.Push(ss);
    }

    public static void FillGameResult(BinaryReader br)
    {
        // A result that arrives with no report on the stack is ignored, and its bytes are not
        // read.
        Spreadsheet ss = Peek();
        if (ss != null)
        {
            ss.ReadGameResult(br);
        }
    }

    void PopupGameReports()
    {
        if( null != Peek() )
        {
            Spreadsheet report = Peek();
            // Competitive queues the ladder settlement first and then the same report panel as
            // DeathMatch.
            if( report.mMode == GameMode.DeathMatch )
            {
                LobbyFlow.QueueEvent( ShowGameReport, LobbyStartupEvent.DeathMatchReport );
            }
            
            if( report.mMode == GameMode.Competitive)
            {
                LobbyFlow.QueueEvent( ShowLadderSettlement, LobbyStartupEvent.CompetitiveReport );
                LobbyFlow.QueueEvent( ShowGameReport, LobbyStartupEvent.DeathMatchReport );
            }

            // Queued after the panels, so the report stays on top of the stack until this event
            // runs.
            LobbyFlow.QueueEvent( PopReportAfterAll, LobbyStartupEvent.GameReport );
        }
    }

    private void ShowGameReport()
    {
		ReportPanel3.Show();
    }
	
    private void ShowLadderSettlement()
    {
        LadderSettlement.Show();
    }

    void PopReportAfterAll()
    {
        Pop();
    }
}
