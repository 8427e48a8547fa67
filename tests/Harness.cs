using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine with a temporary persistentDataPath; the console (Debug.Log) is captured.
/// </summary>
public sealed class Harness : IDisposable
{
    public readonly string DataPath = Directory.CreateTempSubdirectory("torrador-test").FullName;
    public readonly StringWriter Log = new StringWriter();
    public readonly HostCommands Commands;
    private readonly TextWriter console = Console.Out;
    private readonly string home = Environment.GetEnvironmentVariable("HOME");

    /// <summary>HOME is a temporary folder with Documents and Desktop, where the programs look for files.</summary>
    public string Home => Path.Combine(DataPath, "home");

    public Harness()
    {
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
        Environment.SetEnvironmentVariable("HOME", Home);
        EngineHost.Reset(DataPath, AppContext.BaseDirectory);
        EngineHost.Configure("Torrador", "1.0", "Torrador");
        Console.SetOut(Log);
        Commands = new HostCommands(Log);
        SceneManager.sceneLoaded += (scene, mode) => Log.WriteLine("[host] scene loaded: " + scene.name);
    }

    public void Run(params string[] commands)
    {
        foreach (var c in commands) Commands.Execute(c);
    }

    public GameObject Find(string path) => EngineHost.FindAny(path);

    public T Find<T>(string path) => Find(path).GetComponent<T>();

    public void Dispose()
    {
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("HOME", home);
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
