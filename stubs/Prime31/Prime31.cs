// Stand-in for Prime31's shared helpers (AbstractManager, Utils, Json).
using System;
using System.Collections;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour
	{
		static MonoBehaviour s_surrogate;

		// A component on a kept-alive object, made on first use, that runs coroutines for code that isn't a MonoBehaviour.
		public static MonoBehaviour coroutineSurrogate
		{
			get
			{
				if (s_surrogate == null)
				{
					GameObject obj = new GameObject("prime31CoroutineSurrogate");
					DontDestroyOnLoad(obj);
					s_surrogate = obj.AddComponent<AbstractManager>();
				}
				return s_surrogate;
			}
		}
	}

	public static class Utils
	{
		public static void logObject(object _obj)
		{
			IEnumerable list = _obj as IEnumerable;
			Debug.Log(list == null || _obj is string ? _obj : string.Join(", ", list.Cast<object>()));
		}
	}

	// Public fields are filled by name, enums from numbers, and object fields become Dictionary<string,object>/List<object>/values.
	public static class Json
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true, Converters = { new PlainObjectConverter() } };

		public static T decode<T>(string _json, string _rootElement)
		{
			return JsonSerializer.Deserialize<T>(_json, s_options);
		}

		class PlainObjectConverter : JsonConverter<object>
		{
			public override object Read(ref Utf8JsonReader _reader, Type _type, JsonSerializerOptions _options)
			{
				using (JsonDocument doc = JsonDocument.ParseValue(ref _reader))
					return MiniJSON.Json.toObject(doc.RootElement);
			}

			public override void Write(Utf8JsonWriter _writer, object _value, JsonSerializerOptions _options)
			{
				throw new NotSupportedException();
			}
		}
	}
}
