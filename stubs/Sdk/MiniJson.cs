// Stand-in for MiniJSON (MiniJson.Json): parsing handed on to System.Text.Json, giving MiniJSON's object shapes.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJson
{
	public static class Json
	{
		// Dictionary<string,object>, List<object>, long or double, string, bool or null; null when the text is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				// Any text after the first JSON value gives null here. MiniJSON reads the first
				// value and ignores the rest.
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement i in e.EnumerateArray()) list.Add(Convert(i));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
