using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts one program: dotnet run --project example -- player|sessionmaker|loginserver [--data DIR].
/// Commands come from stdin; end of input quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string program = args.Length > 0 ? args[0] : "";
        int dataIndex = Array.IndexOf(args, "--data");
        string data = dataIndex >= 0 && dataIndex + 1 < args.Length ? args[dataIndex + 1] : null;
        switch (program)
        {
            case "player":
                Start(data, PlayerScenes.Start);
                return 0;
            case "sessionmaker":
                Start(data, SessionMakerScene.Start);
                return 0;
            case "loginserver":
                Start(data, () => LoginServerStart.Create(args));
                return 0;
            default:
                Console.Error.WriteLine("usage: dotnet run --project example -- player|sessionmaker|loginserver [--data DIR]");
                return 2;
        }
    }

    private static void Start(string persistentDataPath, Action loadScenes)
    {
        EngineHost.Reset(persistentDataPath, AppContext.BaseDirectory);
        EngineHost.Configure("Torrador", "1.0", "Torrador");
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene loaded: " + scene.name);
        SceneManager.sceneUnloaded += scene => Console.WriteLine("[host] scene unloaded: " + scene.name);
        loadScenes();
        new HostCommands(Console.Out).Run(Console.In);
    }
}
