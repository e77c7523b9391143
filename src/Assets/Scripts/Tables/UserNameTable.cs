/*
 * Sorts name parts from rows of type and text into first (1), middle (2) and last (3) lists.
 * GetRandomName draws from these lists and joins the parts into one random name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class UserNameTable : Table
{
	public class Data
	{
		public short mType;
		public string mName;
	}
	
	protected override string assetname { get { return "UserName"; } }
	public static List<Data> FirstNames = new List<Data>();
	public static List<Data> MiddleNames = new List<Data>();
	public static List<Data> LastNames = new List<Data>();
	
	public override void Load(string text)
	{
		// The three lists are not cleared here, so each call adds to whatever is already loaded.
		StringReader reader = new StringReader(text);
		string line = null;
		string[] tokens = null;
		while (true)
		{
			line = reader.ReadLine();
			if (line == null) break;
			
			int index = 0;
			
			// parse words
			tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			
			// Blank lines and any line whose first token starts with "//" are skipped.
			if (tokens.Length <= 0 || tokens[0].StartsWith("//"))
				continue;
			
			Data data = new Data();
			
			data.mType = short.Parse(tokens[index++]);
			data.mName = tokens[index++];
			
			// Rows with a type other than 1 to 3 are parsed and then dropped.
			if (data.mType == 1)
				FirstNames.Add(data);
			else if (data.mType == 2)
				MiddleNames.Add(data);
			else if (data.mType == 3)
				LastNames.Add(data);
		}
		
		reader.Close();
	}
	
	public static string GetRandomName()
	{
		// Seeded from Timer.sysTime cast to int, so calls that see the same truncated value return
		// the same name.
		System.Random random = new System.Random((int)Timer.sysTime);
		
		string name = string.Empty;
		int temp = random.Next(0, 100);
		// The roll is 0 to 99, so this part is picked on rolls of 51 to 99.
		if (temp > 50)
		{
			int randomFirstName = random.Next(0, FirstNames.Count);
			name += FirstNames[randomFirstName].mName;
			temp = 0;
		}
		
		// When a part is skipped, temp keeps its roll and the next roll adds to it. A first roll
		// of 30 skips the first name; a second roll of 25 brings temp to 55 and picks a middle
		// name.
		temp += random.Next(0, 100);
		if (temp > 50)
		{
			int randomMiddleName = random.Next(0, MiddleNames.Count);
			name += MiddleNames[randomMiddleName].mName;
			temp = 0;
		}
		
		temp += random.Next(0, 100);
		if (temp > 50)
		{
			int randomLastName = random.Next(0, LastNames.Count);
			name += LastNames[randomLastName].mName;
			temp = 0;
		}
		
		// If all three parts were skipped, a last name is used so the result is not empty. This
		// requires LastNames to hold at least one entry.
		if (string.IsNullOrEmpty(name))
		{
			name = LastNames[random.Next(0, LastNames.Count)].mName;
		}
		
		return name;
	}
}
