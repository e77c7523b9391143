/*
 * Holds static match state read from server messages: mode, derived meta, map, the player table,
 * start and end times, and the local account's statistics as they were when the match was loaded.
 * Load clears the player table and fills it, Join adds one late player, and End marks the match
 * over.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

// Game start, ongoing and end in the dedicated frame.
public class Matchup
{
	// Accessors
	public static int							pregameRank { get { return mPregameRank; } }
	public static int							pregameLadderPoint { get { return mPregameLadderPoint; } }
	public static short							pregameLevel { get { return mPregameLevel; } }
	public static long							pregameExperience { get { return mPregameExperience; } }
	public static bool							inGame { get { return mInGame; } set { mInGame = value; } }
	public static Dictionary<short, DataStructure.GamePlayer>	players { get { return mPlayers; } }
	public static GameMode						mode { get { return mGameMode; } }
	public static GameMeta						meta { get { return mGameMeta; } }
	public static short							map { get { return mMapKind; } }
	public static long							startTime { get { return mLastStartTime; } }
	public static long							endTime { get { return mLastEndTime; } }

	// Functions

	public static void	Load(BinaryReader br)
	{
		// The local rank, ladder points, level and experience are copied before the mode is read,
		// and the pregame accessors return these copies.
		mInGame = true;
		mLastStartTime = Timer.sysTime;

		mPregameRank = LocalStatistics.rank;
		mPregameLadderPoint = LocalLadder.Data.mPoint;
		mPregameLevel = LocalAccount.Data.mLevel;
		mPregameExperience = LocalAccount.Data.mExperience;

		mGameMode = (GameMode) br.ReadInt16();
		// Deathmatch and AI map to the Deathmatch meta, Competitive maps to KingOfTheHill, and
		// every other mode maps to Undefined.
		switch (mGameMode)
        {
            case GameMode.Deathmatch:
            case GameMode.AI:
                mGameMeta = GameMeta.Deathmatch;
                break;
            case GameMode.Competitive:
                mGameMeta = GameMeta.KingOfTheHill;
                break;
            default:
                mGameMeta = GameMeta.Undefined;
                break;
        }

		mMapKind = br.ReadInt16();

		mPlayers.Clear();
		short	count = br.ReadInt16();
		for (int i = 0; i < count; ++i)
		{
			short						playerID = br.ReadInt16();
			DataStructure.GamePlayer	playerData = new DataStructure.GamePlayer();
			playerData.Read(br);
			// An account id of 0 marks a bot, which is named from its player id. Dictionary.Add
			// throws if the message repeats a player id.
			if (playerData.mAccountID == 0)
				playerData.mName = BotName.Get(playerID);
			mPlayers.Add(playerID, playerData);
		}
	}

	public static DataStructure.GamePlayer	Join(BinaryReader br)
	{
		short						playerID = br.ReadInt16();
		DataStructure.GamePlayer	playerData = new DataStructure.GamePlayer();
		playerData.Read(br);

		// A short above zero means a preset attribute block follows. Otherwise mPreset is left as
		// the new GamePlayer initializes it.
		bool	preset = br.ReadInt16() > 0;
		if (preset)
		{
			playerData.mPreset = new DataStructure.PlayerAttributes();
			playerData.mPreset.Read(br);
		}

		if (playerData.mAccountID == 0)
			playerData.mName = BotName.Get(playerID);
		// Throws if the id is already in the table.
		mPlayers.Add(playerID, playerData);

		return playerData;
	}

	public static void	End()
	{
		mInGame = false;
		mLastEndTime = Timer.sysTime;
	}

	//! Members

	private static bool			mInGame = false;
	private static GameMode		mGameMode = GameMode.Deathmatch;
	private static GameMeta		mGameMeta = GameMeta.Undefined;
	private static short		mMapKind = 0;
	private static Dictionary<short, DataStructure.GamePlayer>	mPlayers = new Dictionary<short, DataStructure.GamePlayer>();

	private static long			mLastStartTime = 0;
	private static long			mLastEndTime = 0;

	private static int	mPregameRank = 0;
	private static int	mPregameLadderPoint = 0;
	private static int	mPregameLadderLevel = 0;
	private static short	mPregameLevel = 0;
	private static long	mPregameExperience = 0;
}
