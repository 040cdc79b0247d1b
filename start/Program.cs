// The start: registers the scenes and prefabs, loads the first scene (the intro, or the one
// named on the command line) and hands the engine the console on standard input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		GameStart.Register();
		string scene = args.Length > 0 ? args[0] : GameStart.FirstScene;
		Engine.LoadScene(scene);
		if (Engine.LoadedScene != scene) return 1;
		HostConsole.Run(Console.In);
		return 0;
	}
}

/// <summary>Registers every scene and prefab with the engine, as the build settings would.</summary>
public static class GameStart
{
	public const string FirstScene = "Intro";
	static bool registered;

	public static void Register()
	{
		if (registered) return;
		registered = true;
		Scenes.Register();
		Prefabs.Register();
		HostConsole.ScreenReporters.Add(NGUIScreen.Describe);
	}
}
