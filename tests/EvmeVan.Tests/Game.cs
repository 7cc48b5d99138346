using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Prime31;
using UnityEngine;
using Xunit;

// Test helper: a fresh run of the game inside this process, then the program's own start (Host.open) to the main menu.
// The game and the stand-ins keep singletons and flags in statics: they go back to the values they had when the tests loaded.
static class Game
{
	/// <summary>
	/// Each writable static field with the value it held when the tests loaded.
	/// </summary>
	static readonly List<(FieldInfo field, object value)> s_statics = new List<(FieldInfo, object)>();

	[ModuleInitializer]
	internal static void snapshot()
	{
		foreach (Assembly a in new[] { typeof(GameSystem).Assembly, typeof(EngineLoop).Assembly, typeof(PelroLia.MetroCommon.Common).Assembly })
			foreach (Type t in a.GetTypes())
			{
				// Open generic types have no class constructor to run and no static values to
				// read.
				if (t.ContainsGenericParameters) continue;
				// Running the static constructor first means the snapshot holds initialised
				// values, not the defaults before it runs.
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) s_statics.Add((f, f.GetValue(null)));
			}
	}

	public static void fresh()
	{
		// The engine is reset before the statics, so nothing it runs sees a half-restored state.
		EngineLoop.Reset();
		foreach ((FieldInfo field, object value) in s_statics) field.SetValue(null, value);
		// A new save folder per test, so no save carries over from another test.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "evmevan-test-" + Guid.NewGuid().ToString("N"));
		GoogleIAB.testPurchases.Clear();
		GoogleIAB.testSkus.Clear();
	}

	// The start as the README runs it: the splash loads the player's data and changes to the main menu, whose fade-in mask
	// (which takes the taps while it is up) then goes.
	public static void toMainMenu()
	{
		Host.open();
		Assert.True(EngineLoop.RunUntil(() => MainMenu.m_instance != null && !GameSystem.isChangingScene, 60f));
		// A pop-up raised at start keeps the mask up, so a stacked pop-up also ends the wait.
		Assert.True(EngineLoop.RunUntil(() => !MonoSingleton<PopUpManager>.Instance.m_mask.activeSelf || MonoSingleton<PopUpManager>.Instance.hasPopStack(), 5f));
	}

	// The program run again on the same phone: everything back to its first value but the save folder, then the start.
	public static void restart(Action _whileClosed = null)
	{
		// fresh() replaces the save folder, so it is kept here and put back.
		string folder = Application.persistentDataPath;
		fresh();
		Application.persistentDataPath = folder;
		// Runs before the start, like changes made while the program is closed.
		_whileClosed?.Invoke();
		toMainMenu();
	}

	// The change to _scene done, then its fade-in mask gone (until then it takes the taps).
	public static void waitForScene(GlobalDefination.Scene _scene)
	{
		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == _scene && !GameSystem.isChangingScene, 10f));
		// One more second for the fade-in mask to go.
		EngineLoop.RunSeconds(1f);
	}

	// The phone's dialogs shown meanwhile (the dialog stand-in writes them to the console).
	public static string dialogs(Action _action)
	{
		TextWriter console = Console.Out;
		StringWriter shown = new StringWriter();
		Console.SetOut(shown);
		try
		{
			_action();
		}
		finally
		{
			// Restored in finally, so an action that throws does not leave the console captured.
			Console.SetOut(console);
		}
		return shown.ToString();
	}

	// A tap on a button or tile: pressed and released over the object, as the phone's touch reaches Unity.
	public static void tap(GameObject _target)
	{
		Vector3 p = screenPos(_target.transform.position);
		Input.press(p);
		// A frame between press and release, so the press is seen on its own.
		EngineLoop.Tick();
		Input.release();
		EngineLoop.Tick();
	}

	// A finger pressed at screen point _from, dragged to _to and lifted.
	public static void drag(Vector3 _from, Vector3 _to)
	{
		Input.press(_from);
		EngineLoop.Tick();
		Input.moveTo(_to);
		EngineLoop.Tick();
		Input.release();
		EngineLoop.Tick();
	}

	public static Vector3 screenPos(Vector3 _world)
	{
		Camera c = Camera.main;
		Vector3 o = c.transform.position;
		// An orthographic camera shows 2·size·aspect world units across the screen width. With
		// size 5, aspect 0.5 and 480 px, that is 5 units; a point 1 unit right of the camera maps
		// to 96 + 240 = 336. Camera rotation is not taken into account.
		return new Vector3((_world.x - o.x) / (2f * c.orthographicSize * c.aspect) * Screen.width + Screen.width / 2f,
			(_world.y - o.y) / (2f * c.orthographicSize) * Screen.height + Screen.height / 2f, 0f);
	}
}
