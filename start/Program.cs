// The start: runs the game from its splash scene on simulated time, printing the game's log, until the main menu has started.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Host.open();
		bool reached = EngineLoop.RunUntil(() => MainMenu.m_instance != null, 60f);
		Console.WriteLine(reached ? "Main menu reached after " + Time.time.ToString("0.0") + " s (simulated)." : "The main menu was never reached.");
		EngineLoop.Quit();
		return reached ? 0 : 1;
	}
}
