// Stands in for UnityEngine's Screen, Input and KeyCode, Handheld, JsonUtility, Android interop, WWWForm, GUILayout and script attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		// Settable: tests put the pointer where they want.
		public static Vector3 mousePosition { get; set; }

		static bool s_held, s_pendingDown, s_pendingUp, s_down, s_up;
		static KeyCode? s_pendingKey, s_key;
		public static bool GetKeyDown(KeyCode _key) { return s_key == _key; }
		public static bool GetMouseButtonDown(int _button) { return _button == 0 && s_down; }
		public static bool GetMouseButton(int _button) { return _button == 0 && s_held; }
		public static bool GetMouseButtonUp(int _button) { return _button == 0 && s_up; }

		// Harness (not Unity API): a finger pressed, moved and lifted; each takes effect in the next frame.
		public static void press(Vector3 _screenPos) { mousePosition = _screenPos; s_pendingDown = true; }
		public static void moveTo(Vector3 _screenPos) { mousePosition = _screenPos; }
		public static void release() { s_pendingUp = true; }
		// Harness: a key (the phone's back key is Escape) pressed and let go; it is down for the next frame only.
		public static void pressKey(KeyCode _key) { s_pendingKey = _key; }

		internal static void beginFrame()
		{
			s_down = s_pendingDown;
			s_key = s_pendingKey;
			s_pendingKey = null;
			s_up = s_pendingUp && !s_pendingDown;
			s_pendingDown = false;
			if (s_up) s_pendingUp = false;
			s_held = (s_held || s_down) && !s_up;
		}
		internal static void reset()
		{
			s_held = s_pendingDown = s_pendingUp = s_down = s_up = false;
			s_key = s_pendingKey = null;
		}
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public static class JsonUtility
	{
		// Public fields only, as Unity's serializer writes them.
		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
		{
			IncludeFields = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { ti => { for (int i = ti.Properties.Count - 1; i >= 0; i--) if (ti.Properties[i].AttributeProvider is PropertyInfo) ti.Properties.RemoveAt(i); } } }
		};
		public static string ToJson(object _obj) { return JsonSerializer.Serialize(_obj, _obj.GetType(), s_json); }
	}

	// Java interop exists only on the Android player; elsewhere Unity fails, as here.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject()
		{
			if (Application.platform != RuntimePlatform.Android) throw new Exception("Java interop is only supported on Android.");
		}
		public T Call<T>(string _method, params object[] _args) { return default(T); }
		public void Call(string _method, params object[] _args) { }
		public T GetStatic<T>(string _field) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) { }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, byte[]>> m_data = new List<KeyValuePair<string, byte[]>>();
		public void AddBinaryData(string _field, byte[] _contents, string _fileName) { m_data.Add(new KeyValuePair<string, byte[]>(_field, _contents)); }
	}

	public class GUILayoutOption
	{
	}

	// Immediate-mode GUI: nothing is drawn; a button or grid cell is pressed only when a test names it in pressedButton.
	public static class GUILayout
	{
		public static string pressedButton;
		static bool press(string _text)
		{
			if (_text != pressedButton) return false;
			pressedButton = null;
			return true;
		}

		public static GUILayoutOption Height(float _height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect _rect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] _options) { }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }
		public static void Space(float _pixels) { }
		public static void Label(string _text, params GUILayoutOption[] _options) { }
		public static bool Button(string _text, params GUILayoutOption[] _options) { return press(_text); }
		public static string TextField(string _text, int _maxLength, params GUILayoutOption[] _options) { return _text; }
		public static int SelectionGrid(int _selected, string[] _texts, int _xCount, params GUILayoutOption[] _options)
		{
			for (int i = 0; i < _texts.Length; ++i) if (press(_texts[i])) return i;
			return _selected;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_type;
		public RequireComponent(Type _type) { m_type = _type; }
	}
}
