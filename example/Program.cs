using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts one program: dotnet run --project example -- player|sessionmaker|loginserver [--data DIR]
/// [--headset DEVICE MODEL REFRESHRATE]. Commands come from stdin, run in real time; end of input quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string program = args.Length > 0 ? args[0] : "";
        int dataIndex = Array.IndexOf(args, "--data");
        // "--data" as the last argument gives no path, the same as leaving it out.
        string data = dataIndex >= 0 && dataIndex + 1 < args.Length ? args[dataIndex + 1] : null;
        switch (program)
        {
            case "player":
                Start(args, data, PlayerScenes.Start);
                return 0;
            case "sessionmaker":
                Start(args, data, SessionMakerScene.Start);
                return 0;
            case "loginserver":
                Start(args, data, () => LoginServerStart.Create(args));
                return 0;
            default:
                Console.Error.WriteLine("usage: dotnet run --project example -- player|sessionmaker|loginserver [--data DIR] [--headset DEVICE MODEL REFRESHRATE]");
                return 2;
        }
    }

    private static void Start(string[] args, string persistentDataPath, Action loadScenes)
    {
        EngineHost.Reset(persistentDataPath, AppContext.BaseDirectory);
        EngineHost.Configure("Torrador", "1.0", "Torrador");
        EngineHost.RealTime = true;
        int headset = Array.IndexOf(args, "--headset");
        // Without all three values the option is ignored. The refresh rate parses in invariant
        // culture.
        if (headset >= 0 && headset + 3 < args.Length)
            EngineHost.SetHeadset(args[headset + 1], args[headset + 2], float.Parse(args[headset + 3], CultureInfo.InvariantCulture));
        // Hooked before the scenes load, so the first load is logged too.
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene loaded: " + scene.name);
        SceneManager.sceneUnloaded += scene => Console.WriteLine("[host] scene unloaded: " + scene.name);
        loadScenes();
        // Blocks on stdin until input ends or a quit is requested.
        new HostCommands(Console.Out).Run(Console.In);
    }
}
