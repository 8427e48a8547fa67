/*
 * Plays sessions from the hub and checks what they produce: audio tones, strobe and subliminal
 * alphas, script text, effect objects, and scene loads and unloads. Audio is captured by setting
 * EngineHost.AudioSink, and time moves forward through wait commands or EngineHost.Step. Most
 * tests import a session, start it through Play, sample or wait, and then check that the hub loads
 * again when the session ends or is quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlaybackTests
{
    /// <summary>
    /// Opens the library, selects the session with that title, presses Play and waits one second
    /// for the player scene.
    /// </summary>
    private static void Play(Harness h, string title)
    {
        h.Run("click Hub/MainMenuRoot/Library", "wait 1");
        HostCommands.Click(h.LibraryItem(title));
        h.Run("click Hub/SessionInfo/Play", "wait 1");
    }

    private static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

    private static string HypnoText(Harness h) => h.Find<TextMeshPro>("Effects/HypnoText/Text").text;

    /// <summary>Frequency of one channel from its zero crossings at 48 kHz.</summary>
    private static double Frequency(List<float> samples) =>
        Enumerable.Range(1, samples.Count - 1).Count(i => Math.Sign(samples[i]) != Math.Sign(samples[i - 1])) / 2.0 / (samples.Count / 48000.0);

    /// <summary>Both channels of the audio pass, kept while recording says so.</summary>
    private static (List<float>, List<float>) Channels(Func<bool> recording)
    {
        var left = new List<float>();
        var right = new List<float>();
        // Each buffer holds interleaved stereo, so even indices go to the left channel and odd
        // indices to the right.
        EngineHost.AudioSink = (source, data) =>
        {
            // The flag is read on every buffer, so audio from before and after the sampling window
            // is dropped.
            if (!recording()) return;
            for (int i = 0; i < data.Length; i += 2) { left.Add(data[i]); right.Add(data[i + 1]); }
        };
        return (left, right);
    }

    [Fact]
    public void SessionWithEveryFeaturePlaysAndReturnsToTheHubWithItsLengthsWritten()
    {
        using var h = Harness.AtHub();
        bool record = false;
        var (left, right) = Channels(() => record);
        Sessions.Imported(h, "Full", s =>
        {
            s.HypnoticEffect = "Vortex";
            s.textScript = "1|2|first line\n4|2|second line";
            s.mindSyncSettings = new Session.MindSyncSettings { UseBinauralBeats = true, UseSlowStrobe = true, BinauralBaseFrequency = 200, WakeFrequency = 10, TranceFrequency = 5, BringDownTime = 2, WakeUpTime = 1 };
            s.textSubliminals.Subliminals = "alpha\nbeta";
        }, pictures: 2, audioSeconds: 6);
        Play(h, "Full");
        Assert.True(Loaded("SessionPlayer"));
        Assert.Equal(new[] { "Vortex" }, h.Find("Effects/Spirals").GetComponentsInChildren<MeshRenderer>().Select(r => r.name));

        // Waits five seconds into the session before sampling starts.
        h.Run("wait 5");
        record = true;
        var strobe = new HashSet<float>();
        float textAlpha = 0, pictureAlpha = 0;
        var texts = new HashSet<string>();
        var textures = new HashSet<int>();
        // 60 frames of 0.016 s give about 0.96 s of samples and of strobe and subliminal states.
        for (int frame = 0; frame < 60; frame++)
        {
            h.Run("wait 0.016");
            strobe.Add(h.Find<Image>("SessionManager/BrainSync/Strobe/Left2D").color.a);
            foreach (var t in Camera.main.GetComponentsInChildren<TextSubliminal>())
            {
                texts.Add(t.GetComponentInChildren<TextMeshPro>().text);
                textAlpha = Math.Max(textAlpha, t.GetComponentInChildren<TextMeshPro>().alpha);
            }
            foreach (var p in Camera.main.GetComponentsInChildren<PictureSubliminal>())
            {
                pictureAlpha = Math.Max(pictureAlpha, p.GetComponent<Renderer>().material.color.a);
                if (p.GetComponent<Renderer>().material.mainTexture != null) textures.Add(p.GetComponent<Renderer>().material.mainTexture.width);
            }
        }
        record = false;
        // A tone at f Hz crosses zero 2f times a second. The ranges fit 195 and 205 Hz, half of a
        // 10 Hz beat on each side of the 200 Hz base.
        Assert.InRange(Frequency(left), 192, 197);
        Assert.InRange(Frequency(right), 202, 207);
        // The strobe is either fully off or fully on, with no alpha in between.
        Assert.Equal(new HashSet<float> { 0f, 1f }, strobe);
        Assert.Subset(new HashSet<string> { "alpha", "beta" }, texts);
        // Text and picture subliminals reach a peak alpha of 0.3.
        Assert.Equal(0.3f, textAlpha, 2);
        Assert.Equal(0.3f, pictureAlpha, 2);
        // Both imported pictures appear as subliminal textures during the window.
        Assert.Subset(new HashSet<int> { 4, 5 }, textures);
        Assert.Equal("first line", HypnoText(h));
        var audio = h.Find<AudioSource>("SessionManager");
        Assert.True(audio.isPlaying);
        Assert.Equal(6f, audio.clip.length, 3);

        h.Run("wait 3");
        Assert.Equal("second line", HypnoText(h));
        h.Run("wait 3");
        // The session ends by itself about six seconds later, unloading SessionPlayer and loading
        // the hub.
        Assert.True(Loaded("hub"));
        Assert.False(Loaded("SessionPlayer"));
        using var core = File.OpenRead(Application.persistentDataPath + "/.v1Sessions/Full.mmmcore");
        var formatter = new BinaryFormatter();
        // Playing writes the addendum after the core object: the audio length is 6, and the script
        // length is the last line's end, 4 + 2 = 6.
        Assert.Equal(1, ((Session)formatter.Deserialize(core)).formatVersion);
        var addendum = (SessionAddendumV1)formatter.Deserialize(core);
        Assert.Equal(6f, addendum.Audiolength, 3);
        Assert.Equal(6f, addendum.textscriptLength, 3);
    }

    [Fact]
    public void LoopingSessionRestartsPulsesIsochronicallyAndTheLightSettingTurnsTheStrobeOff()
    {
        using var h = Harness.AtHub();
        // Turning the visual brain-sync pref off must keep the strobe object inactive even though
        // the session asks for a slow strobe.
        PlayerPrefs.SetInt(SettingsUiManager.brainSyncVfxPrefString, 0);
        var peaks = new List<float>();
        // Stores the loudest absolute sample of each audio buffer.
        EngineHost.AudioSink = (source, data) => peaks.Add(data.Max(Math.Abs));
        Sessions.Imported(h, "Loop", s =>
        {
            s.IsLooping = true;
            s.textScript = "0|2|again";
            s.mindSyncSettings = new Session.MindSyncSettings { UseIsochronicTones = true, UseSlowStrobe = true, BinauralBaseFrequency = 300, WakeFrequency = 8, TranceFrequency = 4, BringDownTime = 2, WakeUpTime = 1 };
        });
        Play(h, "Loop");
        h.Run("wait 5.5");
        peaks.Clear();
        h.Run("wait 1");
        // Isochronic tones pulse, so within one second the quietest buffer falls below 30% of the
        // loudest one.
        Assert.True(peaks.Min() < 0.3f * peaks.Max());
        Assert.False(h.Find("SessionManager/BrainSync/Strobe").activeSelf);
        // Three seconds later, well past the 2 s script, the session is still running and shows
        // its line again at full alpha.
        h.Run("wait 3");
        Assert.True(Loaded("SessionPlayer"));
        Assert.Equal("again", HypnoText(h));
        Assert.Equal(1f, h.Find("Effects/HypnoText/Text").GetComponent<TextMeshPro>().alpha, 1);

        // Escape opens the menu, and Quit in the menu returns to the hub.
        h.Run("key Escape", "wait 1", "click Menu/MenuCanvas/Quit", "wait 1.5");
        Assert.True(Loaded("hub"));
        h.Run("click Hub/MainMenuRoot/Library", "wait 1");
        HostCommands.Click(h.LibraryItem("Loop"));
        // With the override on and looping left off, the same session ends and the hub returns
        // within 9 s.
        h.Run("click Hub/SessionInfo/CustomSettings/Toggle_Override", "click Hub/SessionInfo/Play", "wait 9");
        Assert.True(Loaded("hub"));
    }

    [Fact]
    public void AudioOnlySessionPlaysItsAudioWithTheOtherFeaturesOffThenTheLibraryKnowsItsLength()
    {
        using var h = Harness.AtHub();
        Sessions.Imported(h, "Voice", null, audioSeconds: 2);
        Play(h, "Voice");
        // A session with audio only leaves brain sync, both subliminal managers and the hypno
        // script switched off.
        Assert.False(h.Find("SessionManager/BrainSync").activeSelf);
        Assert.False(h.Find<TextSubliminalsManager>("SessionManager/TextSubliminals").enabled);
        Assert.False(h.Find<PictureSubliminalManager>("SessionManager/PictureSubliminals").enabled);
        Assert.False(h.Find("Effects/HypnoScript").activeSelf);
        h.Run("wait 5");
        Assert.True(h.Find<AudioSource>("SessionManager").isPlaying);
        h.Run("wait 3");
        Assert.True(Loaded("hub"));
        h.Run("click Hub/MainMenuRoot/Library", "wait 1");
        HostCommands.Click(h.LibraryItem("Voice"));
        // After one playthrough, the library shows a length for the session instead of the unknown
        // text.
        Assert.NotEqual("Unknown, play once to determine", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Length").text);
    }

    [Fact]
    public void MindSyncAboveTheFrameRateKeepsItsTonesAndStrobeAndFadesOutByTheEnd()
    {
        using var h = Harness.AtHub();
        bool record = false;
        var (left, right) = Channels(() => record);
        // 60.5 Hz is faster than the frames sampled every 0.016 s.
        Sessions.Imported(h, "Gamma", s => s.mindSyncSettings = new Session.MindSyncSettings { UseBinauralBeats = true, UseSlowStrobe = true, BinauralBaseFrequency = 3000, WakeFrequency = 60.5f, TranceFrequency = 60.5f, BringDownTime = 1, WakeUpTime = 3, CustomLength = 12 });
        Play(h, "Gamma");
        h.Run("wait 5");
        record = true;
        var strobe = new HashSet<float>();
        for (int frame = 0; frame < 120; frame++)
        {
            h.Run("wait 0.016");
            strobe.Add(h.Find<Image>("SessionManager/BrainSync/Strobe/Left2D").color.a);
        }
        record = false;
        // The tones sit 60.5 / 2 = 30.25 Hz either side of 3000: 2969.75 and 3030.25.
        Assert.InRange(Frequency(left), 2965, 2975);
        Assert.InRange(Frequency(right), 3025, 3035);
        // Even at this rate the sampled strobe alpha is only 0 or 1.
        Assert.Equal(new HashSet<float> { 0f, 1f }, strobe);
        h.Run("wait 9");   // 11.8 s in: the last second fades the tones out
        Assert.InRange(h.Find<Sinus>("SessionManager/BrainSync/Tones").Intensity, 0f, 0.3f);
    }

    [Fact]
    public void ScriptOfBlankLinesLeavesTheAudioToPlayAndEnd()
    {
        using var h = Harness.AtHub();
        // A script made only of line breaks must not hold the session back: the audio plays and
        // the session ends.
        Sessions.Imported(h, "Blank", s => s.textScript = "\n\n", audioSeconds: 2);
        Play(h, "Blank");
        h.Run("wait 5");
        Assert.True(h.Find<AudioSource>("SessionManager").isPlaying);
        h.Run("wait 3");
        Assert.True(Loaded("hub"));
    }

    [Fact]
    public void BuiltInSessionRunsItsScriptAndPicturesAndAnyInputReturnsToTheHub()
    {
        using var h = Harness.AtHub();
        h.Run("click Hub/MainMenuRoot/Library", "wait 1", "click Hub/LibraryMenuRoot/List/Content/SessionItem(Clone)", "click Hub/SessionInfo/Play", "wait 1");
        Assert.True(Loaded(PlayerScenes.BuiltInSceneName));
        // In the built-in scene, the effects hang under the main camera.
        Assert.Same(Camera.main.transform, h.Find("Player/Main Camera/Effects").transform.parent);
        h.Run("wait 5.5");
        Assert.Equal("Ready for Mindless Trance!", h.Find("Player/Main Camera/Effects/HypnoText/Text").GetComponent<TextMeshPro>().text);
        Assert.Equal("Hello", h.Find("Player/Main Camera/Effects/Retro/RetroText/Text").GetComponent<TextMeshPro>().text);
        // At least one picture subliminal shows a texture whose name starts with placeholder.
        Assert.Contains(Camera.main.GetComponentsInChildren<PictureSubliminal>(), p => p.GetComponent<Renderer>().material.mainTexture?.name.StartsWith("placeholder") == true);
        // At a headset's 90 frames a second the lines keep to their start times (3.5 s and 59 s).
        var shown = new Dictionary<string, float>();
        // Steps the engine directly at 1/90 s. TryAdd keeps the first time each text appears.
        for (float t = 0; t < 60; t += 1f / 90)
        {
            EngineHost.Step(1f / 90);
            shown.TryAdd(h.Find<TextMeshPro>("Player/Main Camera/Effects/HypnoText/Text").text, t);
        }
        // 59 - 3.5 = 55.5, with 0.05 s allowed either way.
        Assert.InRange(shown["letting go"] - shown["Hello Subject"], 55.45f, 55.55f);
        // Space counts as any input and returns the player to the hub.
        h.Run("key Space", "wait 1.5");
        Assert.True(Loaded("hub"));
        Assert.False(Loaded(PlayerScenes.BuiltInSceneName));
        // Leaving destroys the effects that were under the camera.
        Assert.Null(h.Find("Player/Main Camera/Effects"));
    }

    [Fact]
    public void MenuOpensChangesSpiralsLocksRealignsAndQuits()
    {
        using var h = Harness.AtHub();
        Sessions.Imported(h, "Menu", s => s.textScript = "0|60|stay");
        Play(h, "Menu");
        EngineHost.SetMousePosition(new Vector3(-5000, -5000, 0));
        var canvas = h.Find("Menu/MenuCanvas");
        Assert.False(canvas.activeSelf);
        // Escape fades the menu in completely within 0.6 s.
        h.Run("key Escape", "wait 0.6");
        Assert.True(canvas.activeSelf);
        Assert.Equal(1f, canvas.GetComponent<CanvasGroup>().alpha, 2);
        // Exactly one spiral renderer is active, and its name tells which spiral is shown.
        string Spiral() => h.Find("Effects/Spirals").GetComponentsInChildren<MeshRenderer>().Single().name;
        h.Run("click Menu/MenuCanvas/Next", "wait 0.3");
        Assert.Equal("Twister", Spiral());
        h.Run("click Menu/MenuCanvas/Previous", "wait 0.3", "click Menu/MenuCanvas/Previous", "wait 0.3");
        Assert.Equal("Vortex", Spiral());

        // With the lock on, the effects follow the camera and Realign is hidden. With the lock
        // off, they move to the scene root.
        h.Run("click Menu/MenuCanvas/Lock/Toggle");
        Assert.Same(Camera.main.transform, h.Find("Player/Main Camera/Effects").transform.parent);
        Assert.False(h.Find("Menu/MenuCanvas/Realign").activeSelf);
        h.Run("click Menu/MenuCanvas/Lock/Toggle");
        Assert.Null(h.Find("Effects").transform.parent);
        // The tap that ends the realign lands over the menu's Realign button.
        EngineHost.SetMousePosition(h.Find("Menu/MenuCanvas/Realign").transform.position);
        h.Run("click Menu/MenuCanvas/Realign");
        Assert.True(h.Find("Menu/MenuCanvas/TapToSet").activeSelf);
        Assert.True(h.Find<ParticleSystem>("Player/Main Camera/Effects/Hook").isPlaying);
        // A tap right away leaves the realign running. Only a tap one second later ends it and
        // stops the hook particles.
        h.Run("key Mouse0");
        Assert.True(h.Find("Menu/MenuCanvas/TapToSet").activeSelf);
        h.Run("wait 1", "key Mouse0");
        Assert.False(h.Find("Menu/MenuCanvas/TapToSet").activeSelf);
        Assert.False(h.Find<ParticleSystem>("Effects/Hook").isPlaying);
        Assert.Null(h.Find("Effects").transform.parent);

        h.Run("key Escape", "wait 0.6");
        Assert.False(canvas.activeSelf);
        h.Run("key Escape", "wait 0.6", "click Menu/MenuCanvas/Quit", "wait 1.5");
        Assert.True(Loaded("hub"));

        h.Run("click Hub/MainMenuRoot/Library", "wait 1");
        HostCommands.Click(h.LibraryItem("Menu"));
        // With the NoMenu override, the menu object stays inactive and Escape leaves the session
        // directly.
        h.Run("click Hub/SessionInfo/CustomSettings/Toggle_Override", "click Hub/SessionInfo/CustomSettings/Toggle_NoMenu", "click Hub/SessionInfo/Play", "wait 1");
        Assert.False(h.Find("Menu").activeSelf);
        h.Run("key Escape", "wait 1.5");
        Assert.True(Loaded("hub"));
    }

    [Fact]
    public void AmbientEffectsMoveAndAttractModeChangesSpirals()
    {
        using var h = Harness.AtHub();
        string Spiral() => h.Find("Scenery/Spirals").GetComponentsInChildren<MeshRenderer>().Single().name;
        // Spiral colour, rotation, water, sky and background offsets must all change within half a
        // second.
        var classic = h.Find("Scenery/Spirals/Classic").transform;
        var colours = classic.GetComponent<SpiralGenerator>();
        Assert.Equal("Classic", Spiral());
        Color before = colours.colorStart;
        float z = classic.localEulerAngles.z, waterY = h.Find("Scenery/Water").transform.localPosition.y;
        Vector2 sky = h.Find<Renderer>("Scenery/Sky").material.mainTextureOffset, background = h.Find<Image>("Hub/Background").material.mainTextureOffset;
        h.Run("wait 0.5");
        Assert.NotEqual(z, classic.localEulerAngles.z);
        Assert.NotEqual(before, colours.colorStart);
        Assert.NotEqual(waterY, h.Find("Scenery/Water").transform.localPosition.y);
        Assert.NotEqual(sky, h.Find<Renderer>("Scenery/Sky").material.mainTextureOffset);
        Assert.NotEqual(background, h.Find<Image>("Hub/Background").material.mainTextureOffset);
        // After 6.5 s the attract mode has switched to Twister, the scenery follows the camera's
        // local position and the horizon sits at the camera.
        Camera.main.transform.localPosition = new Vector3(1, 0, 2);
        h.Run("wait 6.5");
        Assert.Equal("Twister", Spiral());
        Assert.Equal(new Vector3(1, 0, 2), h.Find("Scenery").transform.localPosition);
        Assert.Equal(Camera.main.transform.position, h.Find("Horizon").transform.position);

        h.Run("click Hub/MainMenuRoot/Library", "wait 1", "click Hub/LibraryMenuRoot/List/Content/SessionItem(Clone)", "click Hub/SessionInfo/Play", "wait 1");
        var tunnel = h.Find("Tunnel").transform;
        var viewer = h.Find("Viewer").transform;
        Vector3 start = tunnel.position;
        // Holding both axes for half a second moves the tunnel between 5 and 10.1 units and turns
        // the viewer.
        EngineHost.SetAxis("Vertical", 1);
        EngineHost.SetAxis("Mouse X", 1);
        h.Run("wait 0.5");
        Assert.InRange((tunnel.position - start).magnitude, 5f, 10.1f);
        Assert.NotEqual(0f, viewer.localEulerAngles.y);
    }
}
