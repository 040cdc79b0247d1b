// Stands in for the game's web server: the console program that runs GameServer until it is killed (Ctrl+C).
using System;
using System.IO;
using System.Threading;

internal static class Program
{
    // GAME_SERVER gives the port (default http://127.0.0.1:8088), GAME_DATA the data folder (default ./data).
    public static void Main(string[] args)
    {
        string serverSetting = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(serverSetting))
        {
            serverSetting = "http://127.0.0.1:8088";
        }
        if (!serverSetting.Contains("://"))
        {
            serverSetting = "http://" + serverSetting;
        }
        int port = new Uri(serverSetting).Port;

        string dataFolder = Environment.GetEnvironmentVariable("GAME_DATA");
        if (string.IsNullOrEmpty(dataFolder))
        {
            dataFolder = "./data";
        }
        dataFolder = Path.GetFullPath(dataFolder);

        GameServer server = new GameServer(port, dataFolder);
        server.Start();
        Console.WriteLine("Game server stand-in listening on " + server.BaseUrl + " (data: " + dataFolder + ")");

        ManualResetEvent stopped = new ManualResetEvent(false);
        Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
        {
            e.Cancel = true;
            stopped.Set();
        };
        stopped.WaitOne();
        server.Stop();
    }
}
