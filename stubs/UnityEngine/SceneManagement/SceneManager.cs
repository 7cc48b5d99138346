// Stands in for UnityEngine.SceneManagement: a scene load at the start of the next frame; scenes are built by registered code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static string s_pending;

		// Harness: the code that puts a scene's objects in place, as the scene file would.
		public static void RegisterScene(string name, Action build) { s_builders[name] = build; }

		public static void LoadScene(string sceneName) { s_pending = sceneName; }

		internal static void loadPending()
		{
			string name = s_pending;
			s_pending = null;
			if (name == null) return;
			if (!s_builders.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject g in EngineLoop.s_objects.ToArray())
				if (g.transform.parent == null && !g.m_dontDestroy) Object.DestroyImmediate(g);
			build();
		}

		internal static void reset()
		{
			s_builders.Clear();
			s_pending = null;
		}
	}
}
