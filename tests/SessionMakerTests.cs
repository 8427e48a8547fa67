/*
 * Drives the session maker through its UI with harness commands (click, type, pick, wait) and
 * checks the CurrentSessionModel values, the widget texts and colours, and what a .torrador zip
 * holds. Start clears the EventBus subscribers and starts the maker scene; Maker adds a New click,
 * so most tests begin from NewSession1. SaveNewLoad saves, replaces the session with New and loads
 * the file back, and Read deserializes the Session and SessionAddendumV1 from the zip's .mmmcore
 * entry. LoadFresh covers a load made first thing in a new maker.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using OldSessionmaker;
using TMPro;
using TorradorSessionMaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionMakerTests
{
    /// <summary>
    /// Prefix of the feature panels under the window; the MindSync prefix M is built from it.
    /// </summary>
    private const string F = "Window/Features/";

    /// <summary>The maker as its start builds it; the EventBus lives as long as the process, so earlier tests' listeners are dropped first.</summary>
    private static Harness Start()
    {
        ((List<object>)typeof(EventBus).GetField("subscribers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EventBus.Instance)).Clear();
        var h = new Harness();
        SessionMakerScene.Start();
        h.Run("wait 0.1");
        return h;
    }

    private static Harness Maker()
    {
        var h = Start();
        // Clicking New enables the feature panels and the Save As and Finalize buttons, as
        // NewSaveAsLoadAndSave checks.
        h.Run("click Window/Ribbon/New", "wait 0.1");
        return h;
    }

    /// <summary>Save As X.torrador, New, Load X.torrador; gives what the file holds.</summary>
    private static (Session core, SessionAddendumV1 addendum, string[] entries) SaveNewLoad(Harness h)
    {
        string path = h.DataPath + "/X.torrador";
        // Each file dialog uses the path picked just before it, hence two picks; the New between
        // Save As and Load clears the model, so the values seen afterwards can only come from the
        // file.
        h.Run("pick " + path, "click Window/Ribbon/SaveAs", "click Window/Ribbon/New", "wait 0.1", "pick " + path, "click Window/Ribbon/Load", "wait 0.1");
        return Read(path);
    }

    /// <summary>A fresh maker that loads X.torrador first thing.</summary>
    private static Harness LoadFresh(Harness h)
    {
        // The load is clicked with no New before it, right after the start's own short wait.
        var fresh = Start();
        fresh.Run("pick " + h.DataPath + "/X.torrador", "click Window/Ribbon/Load");
        return fresh;
    }

    private static (Session, SessionAddendumV1, string[]) Read(string path)
    {
        using var zip = ZipFile.OpenRead(path);
        var core = new MemoryStream();
        // The core entry is named after the file, so X.torrador holds X.mmmcore.
        zip.GetEntry(Path.GetFileNameWithoutExtension(path) + ".mmmcore").Open().CopyTo(core);
        // CopyTo leaves the stream at its end; without rewinding, the first Deserialize would find
        // no data.
        core.Position = 0;
        var formatter = new BinaryFormatter();
        // The addendum follows the session in the same entry, so the two Deserialize calls must
        // keep this order; tuple elements are evaluated left to right.
        return ((Session)formatter.Deserialize(core), (SessionAddendumV1)formatter.Deserialize(core), zip.Entries.Select(e => e.FullName).ToArray());
    }

    private static string Text(Harness h, string path)
    {
        var go = h.Find(path);
        // Tries Text, TMP_Text, InputField and TMP_InputField in that order and gives the first
        // text that is not null, or null if none has one.
        return go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<InputField>()?.text ?? go.GetComponent<TMP_InputField>()?.text;
    }

    private static bool Interactable(Harness h, string path) => h.Find<Selectable>(path).interactable;

    /// <summary>
    /// Invalid fields are marked by an exact Color.red on their Image.
    /// </summary>
    private static bool Red(Harness h, string path) => h.Find<Image>(path).color == Color.red;

    private static string Png(Harness h, string name, int width, int height)
    {
        string path = h.DataPath + "/" + name;
        // The given width and height are what later asserts check, such as a texture width of 3
        // for a 3 by 2 icon.
        File.WriteAllBytes(path, Sessions.Png(width, height));
        return path;
    }

    [Fact]
    public void NewSaveAsLoadAndSave()
    {
        using var h = Start();
        Assert.Equal("Torrador (v1.0)", Text(h, "Window/Title"));
        Assert.False(h.Find("Window/Features").activeSelf);
        Assert.False(Interactable(h, "Window/Ribbon/SaveAs"));
        h.Run("click Window/Ribbon/New", "wait 0.1");
        Assert.Equal("NewSession1", Text(h, F + "General/Name"));
        Assert.True(Interactable(h, "Window/Ribbon/SaveAs") && Interactable(h, "Window/Ribbon/Finalize"));
        h.Run("type " + F + "General/Name Calm", "wait 0.1");
        Assert.True(Interactable(h, "Window/Ribbon/Save"));
        // With no pick before them, Save As and Load do nothing: no file appears and the edited
        // title stays.
        h.Run("click Window/Ribbon/SaveAs", "click Window/Ribbon/Load", "wait 0.1");
        Assert.Empty(Directory.GetFiles(h.DataPath, "*.torrador"));
        Assert.Equal("Calm", CurrentSessionModel.Title);

        var (core, _, entries) = SaveNewLoad(h);
        Assert.Equal(("Calm", 1), (core.Name, core.formatVersion));
        // A session with no assets zips to its core entry plus an empty folder entry named after
        // the file.
        Assert.Equal(new[] { "X.mmmcore", "X/" }, entries);
        Assert.Equal("Calm", Text(h, F + "General/Name"));
        h.Run("type " + F + "General/Description Deep", "click Window/Ribbon/Save", "wait 0.1");
        Assert.Equal("Deep", Read(h.DataPath + "/X.torrador").Item1.Description);
        // A successful Save disables Save until the next edit.
        Assert.False(Interactable(h, "Window/Ribbon/Save"));
        // New leaves nothing to save and forgets the loaded file: Save asks for one, as Save As does, and X stays as it was.
        h.Run("click Window/Ribbon/New", "wait 0.1");
        Assert.False(Interactable(h, "Window/Ribbon/Save"));
        h.Run("type " + F + "General/Name Other", "pick " + h.DataPath + "/Y.torrador", "click Window/Ribbon/Save", "wait 0.1");
        Assert.Equal(("Calm", "Other"), (Read(h.DataPath + "/X.torrador").Item1.Name, Read(h.DataPath + "/Y.torrador").Item1.Name));
        Assert.False(Interactable(h, "Window/Ribbon/Save"));
    }

    [Fact]
    public void TitleDescriptionLooping()
    {
        using var h = Maker();
        // Clicking Looping switches it on from the new session's No.
        h.Run("type " + F + "General/Name Calm", "type " + F + "General/Description Deep", "click " + F + "General/Looping", "wait 0.1");
        Assert.Equal(("Calm", "Deep", true), (CurrentSessionModel.Title, CurrentSessionModel.Description, CurrentSessionModel.IsLooping));
        var core = SaveNewLoad(h).core;
        Assert.Equal(("Calm", "Deep", true), (core.Name, core.Description, core.IsLooping));
        Assert.Equal(("Calm", "Deep", true), (Text(h, F + "General/Name"), Text(h, F + "General/Description"), h.Find<Toggle>(F + "General/Looping").isOn));
    }

    [Fact]
    public void AudioFileWithItsLengthThenCleared()
    {
        using var h = Maker();
        // The tone is 65 seconds, shown as 1 minute, 5 seconds and stored as 65 in the addendum,
        // not in the core.
        h.Run("click " + F + "Tabs/Audio", "pick " + Sessions.Wav(h.DataPath, 65), "click " + F + "Audio/Browse", "wait 0.1");
        Assert.Equal(("tone.wav", "1 minute, 5 seconds"), (Text(h, F + "Audio/Filename"), Text(h, F + "Audio/Length")));
        var (core, addendum, entries) = SaveNewLoad(h);
        Assert.Equal(("tone.wav", 65f), (core.audiofile.Path, addendum.Audiolength));
        // The audio file itself is zipped into the folder named after the session file.
        Assert.Contains("X/tone.wav", entries);
        // Loaded first thing after the start, the session shows its audio file with the load itself.
        using var fresh = LoadFresh(h);
        Assert.Equal(("tone.wav", "1 minute, 5 seconds"), (Text(fresh, F + "Audio/Filename"), Text(fresh, F + "Audio/Length")));
        // An audio view that starts after the load shows the file too.
        var late = new GameObject("LateAudio").AddComponent<AudioTabViewFlat>();
        // The late view gets both text fields before the wait, so the frames that follow are its
        // first and it must fill them from the loaded session.
        late.Set("filename", late.gameObject.AddComponent<TextMeshProUGUI>()).Set("audioLength", new GameObject().AddComponent<TextMeshProUGUI>());
        fresh.Run("wait 0.1");
        Assert.Equal(("tone.wav", "1 minute, 5 seconds"), (((TMP_Text)late.Get("filename")).text, ((TMP_Text)late.Get("audioLength")).text));
        fresh.Run("click " + F + "Tabs/Audio", "click " + F + "Audio/Clear", "wait 0.1");
        Assert.Equal(("- None -", ""), (Text(fresh, F + "Audio/Filename"), CurrentSessionModel.AudioFileName));
        // Clearing the audio also empties the SessionMakerTemp folder under the data path.
        Assert.Empty(Directory.GetFiles(fresh.DataPath + "/SessionMakerTemp"));
    }

    [Fact]
    public void SessionIconSelectedThenCleared()
    {
        using var h = Maker();
        var icon = h.Find<Image>(F + "General/Icon");
        h.Run("pick " + Png(h, "icon.png", 3, 2), "click " + F + "General/Icon/Select", "wait 0.1");
        Assert.Equal(3, icon.sprite.texture.width);
        Assert.True(Interactable(h, F + "General/Icon/Clear"));
        // While an icon is set, Clear is enabled and the Select caption is hidden; clearing
        // reverses both.
        Assert.False(h.Find(F + "General/Icon/Select/Caption").activeSelf);
        var core = SaveNewLoad(h).core;
        var stored = new Texture2D(1, 1);
        // The PNG bytes live in the core, and decoding them gives back the width of 3.
        Assert.True(core.ContainsIconPng && stored.LoadImage(core.IconData) && stored.width == 3);
        Assert.Equal(3, icon.sprite.texture.width);
        // Loaded first thing after the start, the icon can be cleared at once.
        using var fresh = LoadFresh(h);
        fresh.Run("wait 0.1");
        Assert.True(Interactable(fresh, F + "General/Icon/Clear"));
        Assert.False(fresh.Find(F + "General/Icon/Select/Caption").activeSelf);
        fresh.Run("click " + F + "General/Icon/Clear", "wait 0.1");
        Assert.Null(fresh.Find<Image>(F + "General/Icon").sprite);
        Assert.False(Interactable(fresh, F + "General/Icon/Clear"));
        Assert.True(fresh.Find(F + "General/Icon/Select/Caption").activeSelf);
    }

    [Fact]
    public void PictureSubliminalsAddedPreviewedRemoved()
    {
        using var h = Maker();
        const string P = F + "PictureSubliminals/";
        // One pick with two space-separated paths adds both pictures in a single Add click, in the
        // order picked.
        h.Run("click " + F + "Tabs/PictureSubliminals", "pick " + Png(h, "a.png", 2, 2) + " " + Png(h, "b.png", 3, 1), "click " + P + "Add", "wait 0.1");
        Assert.True(Interactable(h, "Window/Ribbon/Save"));
        // List items count from 0, so Item1 is b.png.
        h.Run("click " + P + "List/Item1", "wait 0.1");
        Assert.Equal("b.png", h.Find<Image>(P + "Preview").sprite.name);
        Assert.True(Interactable(h, P + "Remove"));
        h.Run("click " + P + "Remove", "wait 0.1");
        Assert.Null(h.Find<Image>(P + "Preview").sprite);
        // Removing the previewed picture drops it from the model and clears the preview.
        Assert.Equal(new[] { "a.png" }, CurrentSessionModel.GetSublimPictures().Select(s => s.name));
        var entries = SaveNewLoad(h).entries;
        // Pictures are zipped under sublimpics in the session folder; the removed one is absent.
        Assert.Contains("X/sublimpics/a.png", entries);
        Assert.DoesNotContain("X/sublimpics/b.png", entries);
        h.Run("click " + F + "Tabs/PictureSubliminals", "wait 0.1");
        Assert.Equal("a.png", Text(h, P + "List/Item0"));
        Assert.Null(h.Find(P + "List/Item1"));
    }

    [Fact]
    public void NewSessionDropsThePreviousIconAndPictures()
    {
        using var h = Maker();
        h.Run("pick " + Png(h, "icon.png", 3, 2), "click " + F + "General/Icon/Select", "pick " + Png(h, "a.png", 2, 2),
            "click " + F + "Tabs/PictureSubliminals", "click " + F + "PictureSubliminals/Add");
        // Neither the icon nor the picture may carry into the new session: not in the model, the
        // view or the next saved file.
        h.Run("click Window/Ribbon/New", "wait 0.1");
        Assert.Null(CurrentSessionModel.SessionIcon);
        Assert.Empty(CurrentSessionModel.GetSublimPictures());
        Assert.Null(h.Find<Image>(F + "General/Icon").sprite);
        h.Run("pick " + h.DataPath + "/X.torrador", "click Window/Ribbon/SaveAs");
        Assert.False(Read(h.DataPath + "/X.torrador").Item1.ContainsIconPng);
    }

    [Fact]
    public void TextSubliminals()
    {
        using var h = Maker();
        // The typed \n sequence must reach the model as a real line break.
        h.Run("click " + F + "Tabs/TextSubliminals", "wait 0.1", "type " + F + "TextSubliminals/Text Relax\\nBreathe", "wait 0.1");
        Assert.Equal("Relax\nBreathe", CurrentSessionModel.TextSubliminals.Subliminals);
        Assert.Equal("Relax\nBreathe", SaveNewLoad(h).core.textSubliminals.Subliminals);
        Assert.Equal("Relax\nBreathe", Text(h, F + "TextSubliminals/Text"));
        // An edit marks the loaded session unsaved; a session file without text subliminals takes them.
        h.Run("click " + F + "Tabs/TextSubliminals", "type " + F + "TextSubliminals/Text Calm", "wait 0.1");
        Assert.True(Interactable(h, "Window/Ribbon/Save"));
        // Sessions.Make writes an Old session file whose text subliminals are null; typing after
        // loading it must still set them.
        h.Run("pick " + Sessions.Make(h.DataPath, "Old", s => s.textSubliminals = null), "click Window/Ribbon/Load", "click " + F + "Tabs/TextSubliminals", "type " + F + "TextSubliminals/Text Calm", "wait 0.1");
        Assert.Equal("Calm", CurrentSessionModel.TextSubliminals.Subliminals);
    }

    [Fact]
    public void SubliminalTimingsForTextAndPictures()
    {
        using var h = Maker();
        const string T = F + "TextSubliminals/Settings/", P = F + "PictureSubliminals/Settings/";
        // StayMax is typed before StayMin because a StayMin of 5 is only accepted once StayMax is
        // raised, as the next test shows.
        h.Run("click " + F + "Tabs/TextSubliminals", "wait 0.1", "type " + T + "StayMax 2", "type " + T + "StayMin 1.5");
        h.Run("click " + F + "Tabs/PictureSubliminals", "wait 0.1", "type " + P + "Opacity 0.8", "wait 0.1");
        Assert.Equal((1.5f, 2f), (CurrentSessionModel.TextSubliminalSettings.StayMin, CurrentSessionModel.TextSubliminalSettings.StayMax));
        Assert.Equal(0.8f, CurrentSessionModel.ImageSubliminalsSettings.MaxOpacity);
        var core = SaveNewLoad(h).core;
        // The text subliminals keep their own MaxOpacity of 0.3 while the picture opacity becomes
        // 0.8, so the two are stored apart.
        Assert.Equal((1.5f, 2f, 0.8f, 0.3f), (core.TextSubliminalsSettings.StayMin, core.TextSubliminalsSettings.StayMax,
            core.ImageSubliminalsSettings.MaxOpacity, core.TextSubliminalsSettings.MaxOpacity));
        // Loaded values come back in a short form: 2 with no decimals and 0.8 as .8.
        Assert.Equal(("1.5", "2", ".8"), (Text(h, T + "StayMin"), Text(h, T + "StayMax"), Text(h, P + "Opacity")));
    }

    [Fact]
    public void InvalidSubliminalTimingsAreMarkedAndNotStored()
    {
        using var h = Maker();
        const string T = F + "TextSubliminals/Settings/";
        // Four bad entries: StayMin 5 before StayMax is raised, an opacity of 2, a non-number and
        // a ScaleMax of 0.
        h.Run("click " + F + "Tabs/TextSubliminals", "wait 0.1", "type " + T + "StayMin 5", "type " + T + "Opacity 2", "type " + T + "Interval x", "type " + T + "ScaleMax 0");
        Assert.True(Red(h, T + "StayMin") && Red(h, T + "Opacity") && Red(h, T + "Interval") && Red(h, T + "ScaleMax"));
        Assert.False(Red(h, T + "FadeIn"));
        var settings = CurrentSessionModel.TextSubliminalSettings;
        // Each rejected entry leaves its setting at the value asserted here.
        Assert.Equal((0.1337f, 0.3f, 1f, 1f), (settings.StayMin, settings.MaxOpacity, settings.Interval, settings.ScaleMax));
        h.Run("type " + T + "StayMax 9", "type " + T + "StayMin 5");
        // settings was read before these edits, so the model is expected to update that same
        // object rather than replace it.
        Assert.Equal(5f, settings.StayMin);
        Assert.False(Red(h, T + "StayMin"));
    }

    [Fact]
    public void TextScriptLengthAndAutoAddedStartTimes()
    {
        using var h = Maker();
        const string S = F + "TextScript/";
        // Each line is start | stay | text; the second line ends at 2.5 + 63 = 65.5 seconds, shown
        // as 1 minute and 5 seconds.
        h.Run("click " + F + "Tabs/TextScript", "wait 0.1", "type " + S + "Input 0 | 2 | Hello\\n2.5 | 63 | World", "wait 0.1");
        Assert.Equal(("Length of Script: 1 minute and 5 seconds", ""), (Text(h, S + "Length"), Text(h, S + "Error")));
        Assert.Equal("0 | 2 | Hello\n2.5 | 63 | World", CurrentSessionModel.TextScript);
        Assert.Equal("0 | 2 | Hello\n2.5 | 63 | World", SaveNewLoad(h).core.textScript);
        using var fresh = LoadFresh(h);
        fresh.Run("click " + F + "Tabs/TextScript", "wait 0.1");
        Assert.Equal(("0 | 2 | Hello\n2.5 | 63 | World", "Length of Script: 1 minute and 5 seconds"), (Text(fresh, S + "Input"), Text(fresh, S + "Length")));
        // A load leaves nothing to save, even though the script view fills its input.
        Assert.False(Interactable(fresh, "Window/Ribbon/Save"));
        fresh.Run("click " + S + "AutoAdd", "wait 0.1");
        // Under de-DE, after a line ending at 0 + 2.5, AutoAdd starts the next line with 2.5
        // written with a point, not a comma.
        Harness.InCulture("de-DE", () => fresh.Run("type " + S + "Input 0 | 2.5 | Hello\\n", "wait 0.1"));
        Assert.Equal("0 | 2.5 | Hello\n2.5 | ", Text(fresh, S + "Input"));
        // An emptied script leaves the session.
        fresh.Run("type " + S + "Input", "wait 0.1");
        // An emptied script shows the unused message, blanks the summary length and saves as an
        // empty script.
        Assert.Equal(("Text is empty, feature is unused.", ""), (Text(fresh, S + "Length"), Text(fresh, "Window/Summary/Root/Length")));
        Assert.Empty(SaveNewLoad(fresh).core.textScript);
    }

    [Fact]
    public void TextScriptShowsItsFirstErrorAndIsNotStored()
    {
        using var h = Maker();
        const string S = F + "TextScript/";
        h.Run("click " + F + "Tabs/TextScript", "wait 0.1");
        foreach (var (script, error) in new[] {
            ("0 | 2 | a\\n1 | 1 | b\\nx", "Error in Line 2, Line begins before last line finishes at 2"),
            ("x | 1 | a\\n1 | 1", "Error in Line 1, could not parse StartTime"),
            ("0 | 1 | a\\n\\n3 | y | b", "Error in Line 3, could not parse StayTime"),
            ("0 | 1 | a\\n2 | 1", "Error in Line 2, invalid format"),
            ("0 | 1 | a\\n2 | 1 |  ", "Error in Line 2, TextToDisplay is empty") })
        {
            h.Run("type " + S + "Input " + script, "wait 0.1");
            Assert.Equal(("Text cannot be parsed.", error), (Text(h, S + "Length"), Text(h, S + "Error")));
        }
        // No script parsed, so the model's script is still null.
        Assert.Null(CurrentSessionModel.TextScript);
    }

    private const string M = F + "MindSync/";

    /// <summary>
    /// Turns binaural beats on and gives every field a valid value, the starting point of both
    /// MindSync tests.
    /// </summary>
    private static void ValidMindSync(Harness h) =>
        h.Run("click " + F + "Tabs/MindSync", "wait 0.1", "click " + M + "BinauralBeats", "type " + M + "BaseTone 200", "type " + M + "WakeFrequency 10",
            "type " + M + "TranceFrequency 4", "type " + M + "BringDownTime 60", "type " + M + "WakeUpTime 30", "wait 0.1");

    [Fact]
    public void MindSyncOptions()
    {
        using var h = Maker();
        ValidMindSync(h);
        var m = CurrentSessionModel.MindSyncSettings;
        Assert.Equal((true, 200f, 10f, 4f, 60, 30), (m.UseBinauralBeats, m.BinauralBaseFrequency, m.WakeFrequency, m.TranceFrequency, m.BringDownTime, m.WakeUpTime));
        m = SaveNewLoad(h).core.mindSyncSettings;
        Assert.False(Interactable(h, "Window/Ribbon/Save"));
        Assert.Equal((true, 200f, 4f, 60), (m.UseBinauralBeats, m.BinauralBaseFrequency, m.TranceFrequency, m.BringDownTime));
        Assert.True(h.Find<Toggle>(M + "BinauralBeats").isOn);
        Assert.Equal(("200", "4", "30"), (Text(h, M + "BaseTone"), Text(h, M + "TranceFrequency"), Text(h, M + "WakeUpTime")));
    }

    [Fact]
    public void InvalidMindSyncFieldsAreMarkedAndNotStored()
    {
        using var h = Maker();
        ValidMindSync(h);
        // A negative trance frequency and a non-number custom length are marked red and leave 4
        // and 0 in the model.
        h.Run("type " + M + "TranceFrequency -4", "type " + M + "CustomLength x");
        Assert.True(Red(h, M + "TranceFrequency") && Red(h, M + "CustomLength") && !Red(h, M + "BaseTone"));
        Assert.Equal((4f, 0f), (CurrentSessionModel.MindSyncSettings.TranceFrequency, CurrentSessionModel.MindSyncSettings.CustomLength));
        // The oscillation range must stay below half the trance frequency; a field turned off counts as valid.
        h.Run("type " + M + "TranceFrequency 4", "type " + M + "CustomLength 5", "click " + M + "Oscillate", "type " + M + "OscillateTime 5", "type " + M + "OscillateRange 2");
        // With a trance frequency of 4 the range must stay below 2, so 2 is rejected and
        // oscillation stays off; 1.5 then turns it on.
        Assert.True(Red(h, M + "OscillateRange"));
        Assert.False(CurrentSessionModel.MindSyncSettings.ShouldOscillateInTrance);
        h.Run("type " + M + "OscillateRange 1.5");
        Assert.Equal((true, 1.5f), (CurrentSessionModel.MindSyncSettings.ShouldOscillateInTrance, CurrentSessionModel.MindSyncSettings.OscillationFrequencyRange));
        // The second BinauralBeats click turns it off, so a base tone of -1 is not marked.
        h.Run("click " + M + "BinauralBeats", "type " + M + "BaseTone -1");
        Assert.False(Red(h, M + "BaseTone"));
    }

    [Fact]
    public void SpiralChoice()
    {
        using var h = Maker();
        var spirals = h.Find<SpiralChooser>("Window").Spirals;
        var preview = h.Find<Image>(F + "Spiral/Preview");
        // Two Next clicks give Twister with spirals[1] as preview; two Previous clicks after that
        // give Vortex with spirals[2].
        h.Run("click " + F + "Tabs/Spiral", "click " + F + "Spiral/Next", "click " + F + "Spiral/Next", "wait 0.1");
        Assert.Equal("Twister", CurrentSessionModel.HypnoticEffect);
        Assert.Same(spirals[1].image, preview.sprite);
        h.Run("click " + F + "Spiral/Previous", "click " + F + "Spiral/Previous", "wait 0.1");
        Assert.Equal("Vortex", SaveNewLoad(h).core.HypnoticEffect);
        Assert.Same(spirals[2].image, preview.sprite);
    }

    [Fact]
    public void SummaryAndFeatureTabs()
    {
        using var h = Maker();
        const string S = "Window/Summary/Root/";
        Assert.True(h.Find("Window/Summary/Root").activeSelf);
        Assert.Equal(("NewSession1", "", "No"), (Text(h, S + "Name"), Text(h, S + "Length"), Text(h, S + "Looping")));
        h.Run("click " + F + "Tabs/Audio", "pick " + Sessions.Wav(h.DataPath, 65), "click " + F + "Audio/Browse", "wait 0.1");
        // The summary length follows each source here: 65 s of audio, then a script ending at 0 +
        // 90, then a custom length of 200 s shown as 3 minutes, 20 seconds.
        Assert.Equal("1 minute, 5 seconds", Text(h, S + "Length"));
        h.Run("click " + F + "Tabs/TextScript", "wait 0.1", "type " + F + "TextScript/Input 0 | 90 | x", "wait 0.1");
        Assert.Equal("1 minute, 30 seconds", Text(h, S + "Length"));
        h.Run("click " + F + "Tabs/MindSync", "wait 0.1", "type " + M + "CustomLength 200", "wait 0.1");
        Assert.Equal("3 minutes, 20 seconds", Text(h, S + "Length"));
        Assert.True(h.Find(M).activeSelf);
        Assert.False(h.Find(F + "General").activeSelf || h.Find(F + "TextScript").activeSelf);
        SaveNewLoad(h);
        Assert.Equal("3 minutes, 20 seconds", Text(h, S + "Length"));
        // After a load the General panel shows again and MindSync is hidden, while the length
        // comes back from the file.
        Assert.True(h.Find(F + "General").activeSelf && !h.Find(M).activeSelf);
    }
}
