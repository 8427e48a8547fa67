/*
 * Drives the hub menus end to end through a Harness. Each test starts the player at the hub, then
 * clicks UI paths, waits simulated seconds and checks GameObjects, PlayerPrefs and files under
 * persistentDataPath. Sessions are placed with the Sessions helpers before the Library or Import
 * menu is opened. TransitionTo("hub") reloads the hub so the tests can check what survives the
 * reload. The private binder writes files in the alpha session format, and Listed reads back the
 * titles the library shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HubTests
{
    /// <summary>Writes a Session_1_1_Alpha1 under the name "Session", as the alpha versions did.</summary>
    private class AlphaNames : SerializationBinder
    {
        /// <summary>
        /// On reading, a null type leaves the formatter's usual type lookup in place. The binder
        /// only matters for writing.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) => null;

        public override void BindToName(Type type, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            // Renaming the type lets a new BinaryFormatter write the alpha type under the plain
            // Session name. A null assembly or type name keeps the formatter's default for that
            // part.
            typeName = type == typeof(Session_1_1_Alpha1) ? "Session" : null;
        }
    }

    /// <summary>
    /// Collects the text of every TextMeshProUGUI under the library content in list order. The
    /// built-in session comes first.
    /// </summary>
    private static string[] Listed(Harness h) =>
        h.Find("Hub/LibraryMenuRoot/List/Content").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();

    [Fact]
    public void HealthWarningFirstWithDelayedOkThenMainMenuAndBackVariantLater()
    {
        using var h = Harness.AtHub(warning: true);
        Assert.True(h.Find("Hub/HealthInfoMenuRoot").activeSelf);
        Assert.False(h.Find("Hub/MainMenuRoot").activeSelf);
        // OK starts disabled, and a click before five seconds have passed leaves the warning in
        // place.
        var ok = h.Find<VrUGuiButton>("Hub/HealthInfoMenuRoot/HealthInfo/OK");
        Assert.True(ok.IsDisabled);
        h.Run("click Hub/HealthInfoMenuRoot/HealthInfo/OK");
        Assert.True(h.Find("Hub/HealthInfoMenuRoot").activeSelf);
        h.Run("wait 5", "click Hub/HealthInfoMenuRoot/HealthInfo/OK");
        Assert.True(h.Find("Hub/MainMenuRoot").activeSelf);

        // Coming back to the hub skips the warning and goes straight to the main menu. The reload
        // must not leave a second GeneralManager behind.
        TorradorSceneManager.GetInstance().TransitionTo("hub");
        h.Run("wait 2");
        Assert.True(h.Find("Hub/MainMenuRoot").activeSelf);
        Assert.Single(Object.FindObjectsOfType<GeneralManager>());
        // Opened from Settings, the same warning shows Back and hides OK.
        h.Run("click Hub/MainMenuRoot/Settings", "click Hub/SettingsMenuRoot/Settings/HealthInfo", "wait 0.1");
        Assert.True(h.Find("Hub/HealthInfoMenuRoot/HealthInfo/Back").activeSelf);
        Assert.False(h.Find("Hub/HealthInfoMenuRoot/HealthInfo/OK").activeSelf);
    }

    [Fact]
    public void LibraryListsBuiltInAndImportedSessionsWithIconsAndMovesLegacyFolder()
    {
        using var h = Harness.AtHub();
        Sessions.Imported(h, "Calm", s => { s.ContainsIconPng = true; s.IconData = Sessions.Png(8, 4); });
        Sessions.Imported(h, "Bare", s => s.mindSyncSettings = null);
        // Renames the hidden .v1Sessions folder to the visible legacy name. Opening the library
        // must move it back and convert the alpha file placed inside it.
        string legacy = Application.persistentDataPath + "/v1Sessions";
        Directory.Move(Application.persistentDataPath + "/.v1Sessions", legacy);
        using (var alpha = File.Create(legacy + "/Old.mmmcore"))
            new BinaryFormatter { Binder = new AlphaNames() }.Serialize(alpha, new Session_1_1_Alpha1 { Name = "Old", formatVersion = 1, audiolength = 30 });
        h.Run("click Hub/MainMenuRoot/Library", "wait 1");
        Assert.False(Directory.Exists(legacy));
        // Sorting puts the built-in title first and the rest alphabetically, so the test checks
        // which titles are listed but not the order they appear in.
        Assert.Equal(new[] { "Breathe and Relax", "Bare", "Calm", "Old" }, Listed(h).OrderBy(n => n == "Breathe and Relax" ? "" : n));
        // The converted core file holds two objects one after the other: a Session, then a
        // SessionAddendumV1 that carries the alpha audiolength of 30.
        using (var converted = File.OpenRead(Application.persistentDataPath + "/.v1Sessions/Old.mmmcore"))
        {
            Assert.Equal("Old", ((Session)new BinaryFormatter().Deserialize(converted)).Name);
            Assert.Equal(30, ((SessionAddendumV1)new BinaryFormatter().Deserialize(converted)).Audiolength);
        }
        // The icon sprite is 8 wide, matching the 8 x 4 PNG embedded in the session.
        Assert.Equal(8, h.LibraryItem("Calm").transform.Find("Image").GetComponent<Image>().sprite.texture.width);
        Assert.False(h.Find("Hub/LibraryMenuRoot/List/Spinner").activeSelf);
    }

    [Fact]
    public void DetailsShowTextsLengthFeaturesAndOverridesReachGeneralManager()
    {
        using var h = Harness.AtHub();
        Sessions.Imported(h, "Deep", s =>
        {
            s.Description = "Going deeper";
            s.textScript = "0|2|hello";
            s.mindSyncSettings.UseBinauralBeats = true;
            s.textSubliminals.Subliminals = "relax";
        }, pictures: 1);
        Sessions.Imported(h, "Timed", s => { s.mindSyncSettings.CustomLength = 90; });
        h.Run("click Hub/MainMenuRoot/Library", "wait 1", "click Hub/LibraryMenuRoot/List/Content/SessionItem(Clone)");
        // The first item is the built-in session, and it offers no Delete button.
        Assert.Equal("Breathe and Relax", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Title").text);
        Assert.False(h.Find("Hub/SessionInfo/Delete").activeSelf);
        HostCommands.Click(h.LibraryItem("Deep"));
        Assert.Equal("Going deeper", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Description").text);
        // This session has a text script, yet its length is still unknown before it has been
        // played.
        Assert.Equal("Unknown, play once to determine", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Length").text);
        // Features are listed in a fixed order, joined by commas.
        Assert.Equal("text script, binaural beats, text subliminals, picture subliminals", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Features").text);
        // The loop toggle stays hidden until the override toggle is turned on.
        Assert.False(h.Find("Hub/SessionInfo/CustomSettings/Toggle_Loop").activeSelf);
        h.Run("click Hub/SessionInfo/CustomSettings/Toggle_Override", "click Hub/SessionInfo/CustomSettings/Toggle_Loop");
        var general = Object.FindObjectOfType<GeneralManager>();
        Assert.True(general.overrideIsSet && general.overrideShouldLoop && !general.overrideNoMenu);
        HostCommands.Click(h.LibraryItem("Timed"));
        // A CustomLength of 90 seconds is spelled out as 1 minute and 30 seconds. A session with
        // no features shows None.
        Assert.Equal("1 minute, 30 seconds", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Length").text);
        Assert.Equal("None", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Features").text);
        // Selecting another session clears the override that was set for the previous one.
        Assert.False(general.overrideIsSet);
    }

    [Fact]
    public void TheMiddleOfThreeSessionsIsShownPlayedAndDeletedWithItsFiles()
    {
        using var h = Harness.AtHub();
        foreach (var name in new[] { "One", "Two", "Three" }) Sessions.Imported(h, name, null, pictures: 1);
        // The index is 1-based. With the built-in session first and One, Two and Three after it,
        // item [3] is Listed index 2, the middle imported session.
        const string Middle = "click Hub/LibraryMenuRoot/List/Content/SessionItem(Clone)[3]";
        h.Run("click Hub/MainMenuRoot/Library", "wait 1", Middle);
        string gone = h.Find<TextMeshProUGUI>("Hub/SessionInfo/Title").text;
        Assert.Equal(Listed(h)[2], gone);
        h.Run("click Hub/SessionInfo/Play", "wait 2");
        // The player scene gets the session's file name, which is its title plus .mmmcore.
        Assert.Equal(gone + ".mmmcore", Object.FindObjectOfType<CustomSession>().sessionfile);
        Assert.NotNull(h.Find("SessionManager"));
        TorradorSceneManager.GetInstance().TransitionTo("hub");
        // After returning to the hub, the same list position is reopened before Delete is pressed.
        h.Run("wait 2", "click Hub/MainMenuRoot/Library", "wait 1", Middle, "click Hub/SessionInfo/Delete", "wait 0.1");
        Assert.Equal(gone, h.Find<TextMeshProUGUI>("Hub/DeleteMenuRoot/DeleteInfo/Title").text);
        h.Run("click Hub/DeleteMenuRoot/DeleteInfo/Confirm", "wait 1");
        // Deleting removes both the core file and the folder of the same name.
        Assert.False(File.Exists(Application.persistentDataPath + "/.v1Sessions/" + gone + ".mmmcore"));
        Assert.False(Directory.Exists(Application.persistentDataPath + "/.v1Sessions/" + gone));
        // Three titles remain: the built-in session and the two other imported ones.
        Assert.Equal(3, Listed(h).Length);
        Assert.DoesNotContain(gone, Listed(h));
    }

    [Fact]
    public void ImportListsFilesAndImportsPlainAndFinalizedSessionsButNotBrokenOnes()
    {
        using var h = Harness.AtHub();
        // The Import menu reads from Documents/torrador_imports under the temporary HOME.
        string imports = Path.Combine(h.Home, "Documents", "torrador_imports");
        Sessions.Make(imports, "Plain", null);
        Sessions.MakeFinalized(imports, "Sealed", "kept secret");
        File.WriteAllText(Path.Combine(imports, "Broken.torrador"), "no zip");
        Sessions.Imported(h, "Known", null);
        // A Known.torrador file is built in a separate folder and copied in, so the import list
        // sees a session that is already in the library.
        File.Copy(Sessions.Make(Path.Combine(h.DataPath, "known"), "Known", null), Path.Combine(imports, "Known.torrador"));
        h.Run("click Hub/MainMenuRoot/Import", "wait 1");
        var items = h.Find("Hub/ImportMenuRoot/Browser/Content").GetComponentsInChildren<ImportableFileButton>();
        string Status(ImportableFileButton b) => b.transform.Find("Status").GetComponent<TextMeshProUGUI>().text;
        ImportableFileButton Item(string name) => items.Single(b => b.transform.Find("Name").GetComponent<TextMeshProUGUI>().text == name);
        // All four files are listed: Plain, Sealed, Broken and Known.
        Assert.Equal(4, items.Length);
        Assert.Equal("Session already in Library", Status(Item("Known")));
        Assert.Equal("Session is not yet in Library", Status(Item("Plain")));
        // Known is not clicked. Broken, which is not a zip, must be marked as failed, and the
        // other two must import.
        foreach (var name in new[] { "Plain", "Sealed", "Broken" }) HostCommands.Click(Item(name).gameObject);
        h.Run("wait 0.2");
        Assert.Equal("Imported successfully", Status(Item("Plain")));
        Assert.Equal("Imported successfully", Status(Item("Sealed")));
        Assert.Equal("Import maybe failed?!", Status(Item("Broken")));
        Assert.True(Item("Broken").transform.Find("ImportFailed").gameObject.activeSelf);
        h.Run("click Hub/ImportMenuRoot/Back", "click Hub/MainMenuRoot/Library", "wait 1");
        Assert.Equal(new[] { "Breathe and Relax", "Known", "Plain", "Sealed" }, Listed(h).OrderBy(n => n == "Breathe and Relax" ? "" : n));
        // The finalized session is listed, but no .mmmmm file is left for it in the library
        // folder.
        Assert.False(File.Exists(Application.persistentDataPath + "/.v1Sessions/Sealed.mmmmm"));
    }

    [Fact]
    public void SettingsAreKeptAndAppliedToViewAngleAndGaze()
    {
        using var h = Harness.AtHub(headset: true);
        var gaze = Object.FindObjectOfType<Staredown>();
        // The gaze toggle flips Staredown.UseGazing each time it is clicked.
        h.Run("click Hub/MainMenuRoot/Settings", "wait 0.1", "click Hub/SettingsMenuRoot/Settings/GazeButtons/Toggle");
        Assert.True(gaze.UseGazing);
        h.Run("click Hub/SettingsMenuRoot/Settings/GazeButtons/Toggle");
        Assert.False(gaze.UseGazing);
        h.Run("click Hub/SettingsMenuRoot/Settings/BrainSyncSfx/Toggle", "click Hub/SettingsMenuRoot/Settings/Laidback", "wait 0.1");
        Assert.Equal(0, PlayerPrefs.GetInt(SettingsUiManager.brainSyncSfxPrefString, 1));
        // Laidback tilts the player to 335 degrees, which is -25. Four Down clicks then reach -5,
        // so each step is 5 degrees.
        Assert.Equal(335f, h.Find("Player").transform.localEulerAngles.x, 2);
        for (int i = 0; i < 4; i++) h.Run("click Hub/SettingsMenuRoot/Settings/Down");
        Assert.Equal(-5, PlayerPrefs.GetInt(SettingsUiManager.PositionAnglePrefString));
        for (int i = 0; i < 4; i++) h.Run("click Hub/SettingsMenuRoot/Settings/Down");
        // Four more Down clicks stop at 10 rather than 15, which is the upper end of the range.
        Assert.Equal(10, PlayerPrefs.GetInt(SettingsUiManager.PositionAnglePrefString));
        h.Run("click Hub/SettingsMenuRoot/Settings/Bed");
        for (int i = 0; i < 4; i++) h.Run("click Hub/SettingsMenuRoot/Settings/Up");
        Assert.Equal(-85, PlayerPrefs.GetInt(SettingsUiManager.PositionAnglePrefString));

        // After a reload, the toggles show the stored prefs: sound effects stay off, and visual
        // effects stay at their default of on.
        TorradorSceneManager.GetInstance().TransitionTo("hub");
        h.Run("wait 2", "click Hub/MainMenuRoot/Settings", "wait 0.1");
        Assert.False(h.Find<VrUGuiToggle>("Hub/SettingsMenuRoot/Settings/BrainSyncSfx/Toggle").IsOn);
        Assert.True(h.Find<VrUGuiToggle>("Hub/SettingsMenuRoot/Settings/BrainSyncVfx/Toggle").IsOn);
    }

    [Fact]
    public void LegalTextIsFetchedThroughTheProxyStoredAndShown()
    {
        // Port 0 takes a free local port. The listener answers as an HTTP proxy, for a single
        // connection.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        string request = null;
        var serving = Task.Run(() =>
        {
            using var client = proxy.AcceptTcpClient();
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            request = reader.ReadLine();
            // Reads past the request headers up to the blank line before replying.
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var body = Encoding.UTF8.GetBytes("Imprint: Torrador");
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        });
        // The proxy variable is set before the harness and the player start.
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
        using var h = Harness.AtHub();
        h.Run("click Hub/MainMenuRoot/Legal", "wait 0.1", "click Hub/LegalMenuRoot/Download");
        // Polls for up to 200 rounds, each pairing 10 ms of real time for the proxy thread with
        // 0.02 s of engine time, until the text arrives.
        for (int i = 0; i < 200 && h.Find<TextMeshProUGUI>("Hub/LegalMenuRoot/Impress/Text").text == ""; i++)
        {
            Thread.Sleep(10);
            h.Run("wait 0.02");
        }
        // With the proxy stopped, a second download cannot succeed, and the stored and shown text
        // must stay as it was.
        proxy.Stop();
        h.Run("click Hub/LegalMenuRoot/Download");
        for (int i = 0; i < 50; i++)
        {
            Thread.Sleep(10);
            h.Run("wait 0.02");
        }
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        // A request sent through a proxy carries the full address in its request line.
        Assert.Equal("GET http://downloads.example/torrador/legal.txt HTTP/1.1", request);
        Assert.Equal("Imprint: Torrador", File.ReadAllText(Application.persistentDataPath + "/legal.txt"));
        Assert.Equal("Imprint: Torrador", h.Find<TextMeshProUGUI>("Hub/LegalMenuRoot/Impress/Text").text);
    }

    [Fact]
    public void QuitFadesOutAndEndsTheProgramAndEscapeQuitsToo()
    {
        // The quit fade takes longer than 0.1 s and finishes within 0.4 s, ending fully opaque.
        using (var h = Harness.AtHub())
        {
            h.Run("click Hub/MainMenuRoot/Quit", "wait 0.1");
            Assert.False(EngineHost.QuitRequested);
            h.Run("wait 0.3");
            Assert.True(EngineHost.QuitRequested);
            Assert.Equal(1f, h.Find("LoadingCanvas/Quitting").GetComponent<CanvasGroup>().alpha, 2);
        }
        using (var h = Harness.AtHub())
        {
            // Escape at the hub quits at once, with no fade to wait for.
            h.Run("key Escape");
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
