// Stands in for UnityEngine.Application, RuntimePlatform, PlayerPrefs (kept in a JSON file under persistentDataPath) and Debug (the console).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		MetroPlayerX86 = 18,
		MetroPlayerX64 = 19,
		MetroPlayerARM = 20
	}

	/// <summary>
	/// Unity's enum also has ReachableViaCarrierDataNetwork, with value 1, which this stub leaves
	/// out.
	/// </summary>
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		static string s_dataPath;

		/// <summary>
		/// Both platform and internetReachability have setters here so tests can change them, and
		/// EngineLoop.Reset puts both back; in Unity both are read-only.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// This stub gives a fixed string, where Unity returns the identifier set in the player
		/// settings.
		/// </summary>
		public static string bundleIdentifier { get { return "com.evmevan.alienhive"; } }
		// Harness: the last url OpenURL was given (nothing is opened).
		public static string lastOpenedURL { get; private set; }

		public static string persistentDataPath
		{
			get
			{
				string path = s_dataPath ?? Environment.GetEnvironmentVariable("EVMEVAN_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvmeVan");
				Directory.CreateDirectory(path);
				return path;
			}
			set { s_dataPath = value; }
		}

		public static void OpenURL(string _url) { lastOpenedURL = _url; }
		public static void Quit() { EngineLoop.Quit(); }
	}

	public static class PlayerPrefs
	{
		class Data
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
		static Data s_data;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Data data
		{
			get
			{
				if (s_data == null) s_data = File.Exists(file) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(file), s_json) : new Data();
				return s_data;
			}
		}

		public static int GetInt(string _key, int _default = 0) { return data.ints.TryGetValue(_key, out int v) ? v : _default; }
		public static string GetString(string _key, string _default = "") { return data.strings.TryGetValue(_key, out string v) ? v : _default; }
		public static void SetInt(string _key, int _value)
		{
			data.strings.Remove(_key);
			data.ints[_key] = _value;
		}
		public static void SetString(string _key, string _value)
		{
			data.ints.Remove(_key);
			data.strings[_key] = _value;
		}
		public static bool HasKey(string _key) { return data.ints.ContainsKey(_key) || data.strings.ContainsKey(_key); }
		public static void DeleteKey(string _key)
		{
			data.ints.Remove(_key);
			data.strings.Remove(_key);
		}
		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(data, s_json)); }
		internal static void forget() { s_data = null; }
	}

	public static class Debug
	{
		public static void Log(object _message) { Console.WriteLine(_message); }
		public static void LogWarning(object _message) { Console.WriteLine("Warning: " + _message); }
		public static void LogError(object _message) { Console.WriteLine("Error: " + _message); }
		public static void LogException(Exception _exception) { Console.WriteLine("Exception: " + _exception); }
	}
}
