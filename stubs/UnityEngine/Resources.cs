// Stands in for UnityEngine.Resources, TextAsset and ScriptableObject: assets registered by code, else text files and PNG textures under rootPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)Activator.CreateInstance(typeof(T), true);
			Cloning.fillSerialized(o);
			return o;
		}
	}

	public static class Resources
	{
		static List<KeyValuePair<string, Object>> s_assets = new List<KeyValuePair<string, Object>>();

		public static string rootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Harness: puts an asset (a prefab, texture...) behind a path, as the editor's Resources folder would.
		// A GameObject leaves the scene and becomes a prefab: build it inactive so that no Awake runs on it; its clones are active.
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject g) EngineLoop.toAsset(g);
			s_assets.Add(new KeyValuePair<string, Object>(path, asset));
		}

		public static Object Load(string _path) { return Load(_path, typeof(Object)); }
		public static T Load<T>(string _path) where T : Object { return Load(_path, typeof(T)) as T; }
		public static Object Load(string _path, Type _type)
		{
			foreach (KeyValuePair<string, Object> kv in s_assets)
				if (kv.Key == _path && _type.IsInstanceOfType(kv.Value)) return kv.Value;
			if (!_type.IsAssignableFrom(typeof(TextAsset)) && !_type.IsAssignableFrom(typeof(Texture2D))) return null;
			string dir = Path.Combine(rootPath, Path.GetDirectoryName(_path) ?? "");
			string name = Path.GetFileName(_path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, name + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(f) != name) continue;
				bool png = Path.GetExtension(f) == ".png";
				if (png && _type.IsAssignableFrom(typeof(Texture2D))) return loadPng(f, name);
				if (!png && _type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset { name = name, bytes = File.ReadAllBytes(f) };
			}
			return null;
		}

		// A PNG file gives a texture of its size (read from its header); its pixels are not decoded and stay blank.
		static Texture2D loadPng(string _file, string _name)
		{
			byte[] b = File.ReadAllBytes(_file);
			return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) { name = _name };
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		internal static void reset() { s_assets.Clear(); }
	}
}
