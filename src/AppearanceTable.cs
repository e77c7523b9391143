/*
 * Loads appearance rows (kind, prototype name, mass, scale) into a static dictionary. It resolves
 * a vehicle's appearance either from its tank definition or from an applied exterior.
 */
using System.Collections.Generic;
using System.IO;

public class AppearanceTable : Table
{
	public class Data
	{
		public short mKind;
		public string mPrototype;
		public float mMass;
		public float mScale;
	}

	public AppearanceTable() { }

	protected override string assetname
	{
		get { return "Appearance"; }
	}

	/// <summary>
	/// Clears the dictionary and skips lines with fewer than two tokens. Every other line needs
	/// four columns, and a duplicate kind makes Add throw.
	/// </summary>
	public override void Load(string text)
	{
		mDataList.Clear();

		StringReader sr = new StringReader(text);
		while (true)
		{
			string line = sr.ReadLine();
			if (line == null) break;

			string[] tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length > 1)
			{
				int n = 0;
				Data data = new Data();
				data.mKind = short.Parse(tokens[n++]);
				data.mPrototype = tokens[n++];
				data.mMass = float.Parse(tokens[n++]);
				data.mScale = float.Parse(tokens[n++]);

				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public static Data Get(short appearancekind)
	{
		Data data = null;
		mDataList.TryGetValue(appearancekind, out data);
		return data;
	}

	/// <summary>
	/// An exteriorKind of 0 selects the tank's own appearance kind, and any other value takes the
	/// exterior's instead. A missing tank or exterior logs an error and returns null. Get also
	/// returns null when the resolved appearance kind is absent.
	/// </summary>
	public static Data GetByTankKind(short tankKind, short exteriorKind)
	{
		short appearanceKind = 0;
		if (exteriorKind == 0)
		{
			TankTable.Data tank = TankTable.Get(tankKind);
			if (tank == null)
			{
				UnityEngine.Debug.LogError("tank kind not found, " + tankKind);
				return null;
			}
			appearanceKind = tank.mAppearanceKind;
		}
		else
		{
			ExteriorTable.Data exterior = ExteriorTable.Get(exteriorKind);
			if (exterior == null)
			{
				UnityEngine.Debug.LogError("exterior kind not found, " + exteriorKind);
				return null;
			}
			appearanceKind = exterior.mAppearanceKind;
		}

		return Get(appearanceKind);
	}

	/// <summary>
	/// Hands out the live dictionary, which the next Load clears.
	/// </summary>
	public static Dictionary<short, Data> GetAll()
	{
		return mDataList;
	}
}
