using System;
using System.Globalization;
using System.IO;
using System.Linq;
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

    /// <summary>The player started and waited until the hub shows; the warning pref off unless asked for.</summary>
    public static Harness AtHub(bool warning = false, bool headset = false)
    {
        var h = new Harness();
        if (headset) EngineHost.SetHeadset("OpenVR", "Vive MV", 90);
        if (!warning) PlayerPrefs.SetInt(SettingsUiManager.startWithWarningPrefString, 0);
        PlayerScenes.Start();
        h.Run("wait 4");
        return h;
    }

    /// <summary>The library's entry with that title (the library must be shown).</summary>
    public GameObject LibraryItem(string title) =>
        Find("Hub/LibraryMenuRoot/List/Content").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.text == title).transform.parent.gameObject;

    public void Run(params string[] commands)
    {
        foreach (var c in commands) Commands.Execute(c);
    }

    public GameObject Find(string path) => EngineHost.FindAny(path);

    public T Find<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>Runs the action with that culture as the current one (a decimal comma: "de-DE"), then restores the earlier one.</summary>
    public static void InCulture(string name, Action action)
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { action(); } finally { CultureInfo.CurrentCulture = culture; }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("HOME", home);
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
