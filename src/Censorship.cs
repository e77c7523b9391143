/*
 * Loads a list of banned words and tests text against it by substring.
 */
using System.Collections.Generic;
using System.IO;

public class Censorship : Table
{
	public Censorship()
	{}

	protected override string assetname
	{
		get { return "CensoredWords"; }
	}

	/// <summary>
	/// Stops at the first empty line, so entries after a blank line are never loaded.
	/// </summary>
	public override void Load(string text)
	{
		mCensoredWords.Clear();

		StringReader sr = new StringReader(text);
		while (true)
		{
			string line = sr.ReadLine();
			if (string.IsNullOrEmpty(line)) break;

			mCensoredWords.Add(line);
		}

		sr.Close();
	}

	private static List<string> mCensoredWords = new List<string>();

	/// <summary>
	/// Matches substrings with an ordinal, case-sensitive comparison, so a word inside a longer one
	/// also counts.
	/// </summary>
	public static bool ContainsCensoredWord(string text)
	{
		foreach (string word in mCensoredWords)
		{
			if (text.Contains(word))
			{
				return true;
			}
		}
		return false;
	}
}
