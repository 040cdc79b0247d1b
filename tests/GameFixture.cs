// Shared test ground: the engine reset and a scene loaded as the start builds it, frames stepped
// directly, a fresh data folder, and the server stand-in started in-process on a free port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string DataFolder;
	GameServer server;

	protected GameTest()
	{
		DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataFolder);
		Environment.SetEnvironmentVariable("GAME_DATA", DataFolder);
		Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", null);
		Environment.SetEnvironmentVariable("GAME_SCREEN", null);
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
		HostConsole.PaceToRealTime = false;
		HostConsole.Output = TextWriter.Null;
		GameStart.Register();
		Engine.Reset();
		GameManagerReset();
	}

	static void GameManagerReset()
	{
		typeof(GameManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>Starts the server stand-in on a free loopback port and points the game at it.</summary>
	protected void StartServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer(port, DataFolder);
		server.Log = TextWriter.Null;
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
	}

	protected static void Load(string scene)
	{
		Engine.LoadScene(scene);
		Assert.Equal(scene, Engine.LoadedScene);
	}

	/// <summary>Steps frames until the condition holds, at most the given game seconds.</summary>
	protected static bool StepUntil(Func<bool> condition, float seconds = 10f)
	{
		for (int i = 0; i < seconds * 60f; i++)
		{
			if (condition()) return true;
			Engine.Step();
			if (condition()) return true;
		}
		return condition();
	}

	protected static void Console(string command) { HostConsole.Execute(command); }

	public virtual void Dispose()
	{
		Engine.Reset();
		if (server != null) server.Stop();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
