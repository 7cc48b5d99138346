// Stand-in harness (not Unity API): the frame loop on simulated time that calls the engine messages, plus UnityEngine.Time.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Tick advances this by each frame's unscaled step, so it follows simulated time and not
		/// the wall clock as it does in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class EngineLoop
	{
		internal class Invocation
		{
			internal MonoBehaviour m_owner;
			internal string m_method;
			internal float m_at;
		}

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		internal static int s_frame;
		static List<Action> s_later = new List<Action>();
		static List<Object> s_toDestroy = new List<Object>();
		static Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		// Stand-ins' answers that come back from a service in a later frame.
		internal static void later(Action _answer) { s_later.Add(_answer); }

		public static void Tick(float deltaTime = 1f / 60f)
		{
			s_frame++;
			SceneManager.loadPending();
			Action[] answers = s_later.ToArray();
			s_later.Clear();
			foreach (Action a in answers) a();
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_live && !b.m_started)
				{
					b.m_started = true;
					send(b, "Start");
				}
			}
			Input.beginFrame();
			mouseEvents();
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.m_live && b.m_started) send(b, "Update");
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.m_at <= Time.time && s_invokes.Remove(i) && !i.m_owner.m_destroyed && !send(i.m_owner, i.m_method))
					Debug.LogError("Trying to Invoke method: " + i.m_owner.GetType().Name + "." + i.m_method + " couldn't be called.");
			}
			foreach (Coroutine c in s_coroutines.ToArray())
				if (!c.m_done && c.ready()) c.step();
			while (s_toDestroy.Count > 0)
			{
				Object[] list = s_toDestroy.ToArray();
				s_toDestroy.Clear();
				foreach (Object o in list) destroyNow(o);
			}
		}

		public static void RunFrames(int frames, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) Tick(deltaTime);
		}

		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
		{
			RunFrames((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds, float deltaTime = 1f / 60f)
		{
			for (float t = 0f; t < maxSeconds; t += deltaTime)
			{
				if (done()) return true;
				Tick(deltaTime);
			}
			return done();
		}

		// Unity's OnMouse* messages: to the object whose collider is under the pointer, and to the one pressed until it is released.
		static GameObject s_hover, s_pressed;
		static void mouseEvents()
		{
			Camera cam = Camera.main;
			GameObject hit = null;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit h)) hit = h.collider.gameObject;
			if (hit != s_hover)
			{
				if (s_hover != null) s_hover.SendMessage("OnMouseExit");
				if (hit != null) hit.SendMessage("OnMouseEnter");
				s_hover = hit;
			}
			if (Input.GetMouseButtonDown(0) && hit != null)
			{
				s_pressed = hit;
				hit.SendMessage("OnMouseDown");
			}
			if (Input.GetMouseButton(0) && s_pressed != null) s_pressed.SendMessage("OnMouseDrag");
			if (Input.GetMouseButtonUp(0) && s_pressed != null)
			{
				GameObject pressed = s_pressed;
				s_pressed = null;
				pressed.SendMessage("OnMouseUp");
				if (hit == pressed) pressed.SendMessage("OnMouseUpAsButton");
			}
		}

		public static void Pause(bool paused) { broadcast("OnApplicationPause", paused); }

		// Harness: the game has quit (Application.Quit, or the run's own end).
		public static bool hasQuit { get; private set; }

		public static void Quit()
		{
			hasQuit = true;
			broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// Test isolation: forgets every object with no callbacks and puts time, platform, Resources, scenes and PlayerPrefs back to the start.
		public static void Reset()
		{
			foreach (GameObject g in s_objects)
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components) c.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_toDestroy.Clear();
			s_later.Clear();
			s_frame = 0;
			hasQuit = false;
			s_hover = s_pressed = null;
			Input.reset();
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Resources.reset();
			SceneManager.reset();
			PlayerPrefs.forget();
		}

		static void broadcast(string _message, params object[] _args)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray()) if (b.m_live) send(b, _message, _args);
		}

		// The methods of that name on the runtime type and its bases down to MonoBehaviour, private ones too.
		internal static MethodInfo[] methods(Type _type, string _name)
		{
			if (s_methods.TryGetValue((_type, _name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == _name) list.Add(m);
			return s_methods[(_type, _name)] = list.ToArray();
		}

		internal static bool send(MonoBehaviour _target, string _name, params object[] _args)
		{
			foreach (MethodInfo m in methods(_target.GetType(), _name))
			{
				if (m.GetParameters().Length != _args.Length) continue;
				call(_target, m, _args);
				return true;
			}
			return false;
		}

		static void call(MonoBehaviour _target, MethodInfo _method, object[] _args)
		{
			try
			{
				_method.Invoke(_target, _args.Length == 0 ? null : _args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		// SendMessage: every MonoBehaviour on the object that has the method; a one-argument method takes the value.
		internal static void sendMessage(GameObject _target, string _name, bool _hasValue, object _value)
		{
			if (!_target.activeInHierarchy) return;
			foreach (Component c in _target.m_components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
				MethodInfo chosen = null;
				foreach (MethodInfo m in methods(b.GetType(), _name))
				{
					ParameterInfo[] p = m.GetParameters();
					if (_hasValue && p.Length == 1 && (p[0].ParameterType.IsInstanceOfType(_value) || _value == null && !p[0].ParameterType.IsValueType)) { chosen = m; break; }
					if (p.Length == 0 && chosen == null) chosen = m;
				}
				// If no behaviour has the method, nothing is logged here, while Unity's
				// SendMessage requires a receiver by default and reports an error.
				if (chosen != null) call(b, chosen, chosen.GetParameters().Length == 1 ? new[] { _value } : new object[0]);
			}
		}

		internal static void refresh(GameObject _g)
		{
			foreach (Component c in _g.m_components.ToArray()) (c as MonoBehaviour)?.refresh();
			foreach (Transform t in _g.transform.m_children.ToArray()) refresh(t.gameObject);
		}

		internal static void destroyLater(Object _o)
		{
			if (!(_o is null) && !s_toDestroy.Contains(_o)) s_toDestroy.Add(_o);
		}

		internal static void destroyNow(Object _o)
		{
			// A Transform is left in place without a word; Unity also refuses to destroy one but
			// logs an error saying so.
			if (_o is null || _o.m_destroyed || _o is Transform) return;
			if (_o is GameObject g)
			{
				g.transform.parent?.m_children.Remove(g.transform);
				teardown(g);
			}
			else if (_o is Component c)
			{
				kill(c);
				c.gameObject.m_components.Remove(c);
			}
			else _o.m_destroyed = true;
		}

		static void teardown(GameObject _g)
		{
			foreach (Transform t in _g.transform.m_children.ToArray()) teardown(t.gameObject);
			foreach (Component c in _g.m_components.ToArray()) kill(c);
			_g.m_destroyed = true;
			s_objects.Remove(_g);
		}

		static void kill(Component _c)
		{
			if (_c is MonoBehaviour b)
			{
				if (b.m_live)
				{
					b.m_live = false;
					send(b, "OnDisable");
				}
				if (b.m_awoken) send(b, "OnDestroy");
				b.StopAllCoroutines();
				b.CancelInvoke();
				s_behaviours.Remove(b);
			}
			_c.m_destroyed = true;
		}

		// A Resources asset leaves the scene: it gets no messages and is found by no search; its clones are live.
		internal static void toAsset(GameObject _g)
		{
			_g.m_activeSelf = true;
			unscene(_g);
		}
		static void unscene(GameObject _g)
		{
			_g.m_inScene = false;
			s_objects.Remove(_g);
			foreach (Component c in _g.m_components)
			{
				if (c is MonoBehaviour b)
				{
					b.StopAllCoroutines();
					b.CancelInvoke();
					s_behaviours.Remove(b);
				}
			}
			foreach (Transform t in _g.transform.m_children) unscene(t.gameObject);
		}
	}
}
