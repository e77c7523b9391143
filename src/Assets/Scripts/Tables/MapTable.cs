/*
 * Parses map rows, with center, capture points and obtainable locations, into a static dictionary
 * keyed by kind; Get returns null for an unknown kind.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MapTable : Table
{
	public enum ObtainableType
	{
		Damage,
		Reduction,
		HealOverTime,
		UltimateCooldown,
		ReloadTime,
		SuperSaiyan,
	}

	public class ObtainableInfo
	{
		public Vector3 mLocation;
	}

	public class Data
	{
		public short mKind;
		public string mName;
		public float mMinimapScale;
		public Vector3 mMapCenter;
		public List<Vector3> mCapturePoint = new List<Vector3>();
		public List<ObtainableInfo> mObtainables = new List<ObtainableInfo>();
	}

	protected override string assetname
	{
		get { return "Map"; }
	}

	public override void Load(string text)
	{
		// Clearing first makes a reload replace the table; lines with fewer than two tokens are
		// skipped.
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
				data.mName = tokens[n++];
				data.mMinimapScale = float.Parse(tokens[n++]);
				// A vector takes three tokens, so the center uses the fourth to sixth tokens,
				// after kind, name and scale.
				data.mMapCenter = ReadVector(tokens, ref n);

				// Each list is a count followed by that many vectors: 2 capture points read seven
				// tokens.
				short count = short.Parse(tokens[n++]);
				for (int i = 0; i < count; ++i)
					data.mCapturePoint.Add(ReadVector(tokens, ref n));

				count = short.Parse(tokens[n++]);
				for (int i = 0; i < count; ++i)
				{
					ObtainableInfo info = new ObtainableInfo();
					info.mLocation = ReadVector(tokens, ref n);
					data.mObtainables.Add(info);
				}

				// A repeated kind throws here, leaving the maps read before it in place.
				mDataList.Add(data.mKind, data);
			}
		}

		sr.Close();
	}

	private static Vector3 ReadVector(string[] tokens, ref int n)
	{
		float x = float.Parse(tokens[n++]);
		float y = float.Parse(tokens[n++]);
		float z = float.Parse(tokens[n++]);
		return new Vector3(x, y, z);
	}

	private static Dictionary<short, Data> mDataList = new Dictionary<short, Data>();

	public static Data Get(short kind)
	{
		Data data = null;
		mDataList.TryGetValue(kind, out data);
		return data;
	}
}
