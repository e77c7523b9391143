/*
 * Loads a list of bot display names and picks one for each player from the current server
 * timestamp.
 */
using System.Collections.Generic;
using System.IO;
public class BotName : Table
{
	public BotName()
	{}

	protected override string assetname
	{
		get { return "Robot"; }
	}

	/// <summary>
	/// Reading stops at the first empty line, so names after a blank line are never loaded.
	/// </summary>
	public override void Load(string text)
	{
		mBotNames.Clear();

		StringReader sr = new StringReader(text);
		while (true)
		{
			string line = sr.ReadLine();
			if (string.IsNullOrEmpty(line)) break;

			mBotNames.Add(line);
		}

		sr.Close();
	}

	private static List<string> mBotNames = new List<string>();

	/// <summary>
	/// Exact, case-sensitive match against every loaded name.
	/// </summary>
	public static bool Overlap(string text)
	{
		foreach (string word in mBotNames)
		{
			if (text == word)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The step spreads players apart. For example, offset 100 gives step 100 % 23 + 1 = 9, so
	/// player 3 maps to (100 + 27) % 10 = 7 in a ten-name list.
	/// </summary>
	public static string Get(short playerId)
	{
		int offset = (int)Timer.gameServerTimeStamp;

		int step = offset % 23 + 1;
		int index = (offset + playerId * step) % mBotNames.Count;
		return mBotNames[index];
	}
}
