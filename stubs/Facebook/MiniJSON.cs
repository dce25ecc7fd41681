// Stand-in for the Facebook SDK's MiniJSON: hands on to System.Text.Json and returns what MiniJSON's
// callers expect (Dictionary<string,object>, List<object>, long, double, string, bool, null).
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>
		/// Unlike MiniJSON, JsonSerializer's default encoder also escapes HTML-sensitive characters
		/// such as &lt; and &amp;.
		/// </summary>
		public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
	}
}
