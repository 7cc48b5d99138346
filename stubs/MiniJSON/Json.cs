// Stand-in for MiniJSON (a small JSON reader): System.Text.Json parses, the result is Dictionary<string,object>/List<object>/string/long/double/bool/null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// A null string throws in this stub, whereas MiniJSON returns null for it.
		/// </summary>
		public static object Deserialize(string _json)
		{
			using (JsonDocument doc = JsonDocument.Parse(_json))
				return toObject(doc.RootElement);
		}

		internal static object toObject(JsonElement _e)
		{
			long l;
			switch (_e.ValueKind)
			{
				case JsonValueKind.Object: return _e.EnumerateObject().ToDictionary(p => p.Name, p => toObject(p.Value));
				case JsonValueKind.Array: return _e.EnumerateArray().Select(toObject).ToList();
				case JsonValueKind.String: return _e.GetString();
				case JsonValueKind.Number: return _e.TryGetInt64(out l) ? l : (object)_e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
