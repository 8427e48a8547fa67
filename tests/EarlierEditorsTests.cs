/*
 * Checks the session model's save and load paths and four editor panels: pictures, subliminal
 * timing settings, text script and session icon. EditorsScene builds the panels' object tree by
 * hand and wires each handler's references and listeners, and LoadEditors loads that tree so the
 * UI tests can look objects up by paths under Editors. The tests then drive the UI with harness
 * command strings or direct handler calls and check the resulting component state. Blank Picture
 * textures of chosen sizes let the assertions follow sizes through PNG bytes.
 */
using System.IO;
using System.Linq;
using OldSessionmaker;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Session;

public class EarlierEditorsTests
{
    /// <summary>
    /// Order matters: each name is both a child object and a manager member given to Set, and the
    /// colour check reads the first five as StayTimeMin, StayTimeMax, ScalingMin, ScalingMax and
    /// FadeIn.
    /// </summary>
    private static readonly string[] SettingFields = { "StayTimeMinInput", "StayTimeMaxInput", "ScalingMinInput", "ScalingMaxInput", "FadeInInput", "FadeOutInput", "MaxOpacityInput", "IntervalInput" };

    /// <summary>The earlier editors as a scene holds them, with the references and listeners the editor sets.</summary>
    private static void EditorsScene()
    {
        // The root is named Editors, so every UI path the tests use starts with Editors/.
        var canvas = Build.Ui("Editors", null, 0, 0, 1920, 1080);
        // A root outside the canvas; the delete test reads its picture list back to see the
        // removal reach it.
        var screen = Build.Go("MainScreen").AddComponent<MainscreenViewModel>();

        var pictures = Build.Ui("Pictures", canvas.transform).AddComponent<PictureSubliminalsHandler>();
        var list = Build.Ui("List", pictures.transform).AddComponent<ListViewIcons>();
        list.OnSelect.AddListener(pictures.OnItemSelected);
        // Starts inactive; the pictures test expects a selection to show it and a delete to hide
        // it again.
        var preview = Build.Ui("Preview", pictures.transform, 0, 0, 100, 100, active: false).AddComponent<Image>();
        Build.Ui("Add", pictures.transform).AddComponent<Button>().onClick.AddListener(pictures.OnClickAddPicture);
        Build.Ui("Delete", pictures.transform).AddComponent<Button>().onClick.AddListener(pictures.OnClickDeletePicture);
        pictures.Set("listViewIcons", list).Set("PreviewImage", preview).Set("mainscreenViewModel", screen);

        var settings = Build.Ui("TextSettings", canvas.transform).AddComponent<SubliminalSettingsManager>();
        foreach (var field in SettingFields)
        {
            var input = Build.Ui(field, settings.transform).AddComponent<TMP_InputField>();
            // The input's own Image shows the validity mark: the tests read its colour, red for a
            // bad value, white for a good or ignored one.
            input.gameObject.AddComponent<Image>();
            // Any change revalidates all fields, so typing into one can mark another: StayTimeMin
            // 3 against StayTimeMax 2 turns both red.
            input.onValueChanged.AddListener(_ => settings.ValidateInputs());
            settings.Set(field, input);
        }

        var script = Build.Ui("Script", canvas.transform).AddComponent<TextScriptHandler>();
        var scriptInput = Build.Ui("Input", script.transform).AddComponent<TMP_InputField>();
        scriptInput.onValueChanged.AddListener(_ => script.OnInputValueChanged());
        scriptInput.onEndEdit.AddListener(_ => script.OnEndEdit());
        var autoAdd = Build.Ui("AutoAdd", script.transform).AddComponent<Toggle>();
        // Auto-add starts on; the script test needs it for the next start to be filled in after
        // Enter.
        autoAdd.isOn = true;
        script.Set("ScriptingInput", scriptInput).Set("AutoAddSecondsToggle", autoAdd)
            .Set("LengthInfo", Build.Ui("Length", script.transform).AddComponent<TextMeshProUGUI>())
            .Set("ErrorMessage", Build.Ui("Error", script.transform).AddComponent<TextMeshProUGUI>());

        var icon = Build.Ui("Icon", canvas.transform).AddComponent<SessionIconHandler>();
        var iconButton = Build.Ui("IconButton", icon.transform);
        iconButton.AddComponent<Image>();
        iconButton.AddComponent<Button>();
        var buttonView = iconButton.AddComponent<SessionIconButton>();
        buttonView.Set("IconImage", Build.Ui("IconImage", iconButton.transform).AddComponent<Image>())
            .Set("NoneText", Build.Ui("None", iconButton.transform).AddComponent<Text>());
        icon.Set("iconButton", buttonView).Set("clearButton", Build.Ui("Clear", icon.transform).AddComponent<Button>());
    }

    private static void LoadEditors()
    {
        EngineHost.RegisterScene("editors", EditorsScene);
        SceneManager.LoadScene("editors");
        EngineHost.Step();
        EngineHost.Step();
    }

    /// <summary>
    /// A blank texture of the given size passed through EncodeToPNG and LoadImage; the tests rely
    /// only on its size and its PNG bytes.
    /// </summary>
    private static Texture2D Picture(int width, int height)
    {
        var texture = new Texture2D(width, height);
        texture.LoadImage(texture.EncodeToPNG());
        return texture;
    }

    private static Sprite Icon(int width, int height) => Sprite.Create(Picture(width, height), new Rect(0, 0, width, height), Vector2.zero);

    [Fact]
    public void SessionDataCarriesEveryFieldBothWays()
    {
        using var h = new Harness();
        var mindSync = new MindSyncSettings { UseBinauralBeats = true, WakeFrequency = 12, BringDownTime = 300 };
        var textTimings = new SubliminalSettings { Interval = 3 };
        var pictureTimings = new SubliminalSettings { MaxOpacity = 0.8f };
        var model = new SessionModel
        {
            Title = "Calm", Description = "Evening", AudioFile = "calm.ogg", Subliminals = "relax\nbreathe",
            HypnoticEffect = "Spiral2", IsLooping = true, TextScript = "0 | 5 | hello", IconSprite = Icon(3, 2),
            MindSyncSettings = mindSync, TextSubliminalsSettings = textTimings, ImageSubliminalsSettings = pictureTimings,
        };

        var data = model.CreateSessionData();
        var loaded = new SessionModel();
        loaded.LoadSessionFromData(data);

        Assert.True(data.ContainsIconPng);
        Assert.Equal(new object[] { "Calm", "Evening", "calm.ogg", "relax\nbreathe", "Spiral2", true, "0 | 5 | hello" },
            new object[] { loaded.Title, loaded.Description, loaded.AudioFile, loaded.Subliminals, loaded.HypnoticEffect, loaded.IsLooping, loaded.TextScript });
        // Same, not Equal: the three settings objects must come back as the very instances put in.
        Assert.Same(mindSync, loaded.MindSyncSettings);
        Assert.Same(textTimings, loaded.TextSubliminalsSettings);
        Assert.Same(pictureTimings, loaded.ImageSubliminalsSettings);
        // The icon travels as PNG bytes and must decode back to 3 by 2.
        Assert.Equal((3, 2), (loaded.IconSprite.texture.width, loaded.IconSprite.texture.height));
    }

    [Fact]
    public void MissingPartsAndTheFinalDescription()
    {
        using var h = new Harness();
        // With no mind sync settings on the model, the data still carries a settings object; with
        // no icon, it carries neither bytes nor flag.
        var data = new SessionModel { MindSyncSettings = null }.CreateSessionData();
        Assert.NotNull(data.mindSyncSettings);
        Assert.False(data.ContainsIconPng);
        Assert.Null(data.IconData);

        var model = new SessionModel { IconSprite = Icon(2, 2) };
        // Null subliminal text must load as an empty string, and data without an icon must clear
        // the 2 by 2 icon the model already had.
        data.textSubliminals = null;
        model.LoadSessionFromData(data);
        Assert.Equal("", model.Subliminals);
        Assert.Null(model.IconSprite);

        model.TextScript = "0 | 5 | kept";
        // Final data sets title, description and icon, width 4 from the 4 by 1 picture, but leaves
        // the text script alone.
        model.LoadSessionFromFinalData(new FinalSessionDescription { Name = "Final", Description = "Sealed", ContainsIconPng = true, IconData = Picture(4, 1).EncodeToPNG() });
        Assert.Equal(("Final", "Sealed", "0 | 5 | kept", 4), (model.Title, model.Description, model.TextScript, model.IconSprite.texture.width));
    }

    [Fact]
    public void PicturesAddedThroughTheDialogAreListedPreviewedAndDeleted()
    {
        using var h = new Harness();
        LoadEditors();
        string folder = Directory.CreateDirectory(Path.Combine(h.DataPath, "pictures")).FullName;
        string wide = Path.Combine(folder, "wide.png"), tall = Path.Combine(folder, "tall.png");
        File.WriteAllBytes(wide, Picture(200, 100).EncodeToPNG());
        File.WriteAllBytes(tall, Picture(50, 100).EncodeToPNG());
        var list = h.Find<ListViewIcons>("Editors/Pictures/List");
        var preview = h.Find("Editors/Pictures/Preview");

        // Wide is picked first, yet tall.png is listed first, so the list is sorted by name; the
        // 0.1 second wait runs the host before the list is read.
        h.Run($"pick {wide} {tall}", "click Editors/Pictures/Add", "wait 0.1");
        Assert.Equal(new[] { "tall.png", "wide.png" }, list.DataSource.Select(i => i.Name));
        Assert.Equal(folder, PlayerPrefs.GetString("lastImagesPath"));

        h.Run("click Editors/Pictures/List/Item1");
        Assert.True(preview.activeSelf);
        // Item1 is wide.png; the preview keeps the aspect within 100 by 100, so 200 by 100 halves
        // to 100 by 50, while 50 by 100 stays as it is.
        Assert.Equal(new Vector2(100, 50), ((RectTransform)preview.transform).sizeDelta);
        h.Run("click Editors/Pictures/List/Item0");
        Assert.Equal(new Vector2(50, 100), ((RectTransform)preview.transform).sizeDelta);

        // Item0, tall.png, was selected last, so Delete removes it from the list and from the main
        // screen's pictures.
        h.Run("click Editors/Pictures/Delete", "wait 0.1");
        Assert.Equal(new[] { "wide.png" }, list.DataSource.Select(i => i.Name));
        Assert.Equal(new[] { "wide.png" }, h.Find<MainscreenViewModel>("MainScreen").GetSublimPictures().Select(Path.GetFileName));
        Assert.False(preview.activeSelf);
    }

    [Fact]
    public void SubliminalSettingsMarkInvalidFieldsAndRoundTrip()
    {
        using var h = new Harness();
        LoadEditors();
        var manager = h.Find<SubliminalSettingsManager>("Editors/TextSettings");
        Color Mark(string field) => h.Find<Image>("Editors/TextSettings/" + field).color;
        var settings = new SubliminalSettings { StayMin = 0.5f, StayMax = 2, ScaleMin = 1, ScaleMax = 1.25f, FadeInTime = 0.25f, FadeOutTime = 0, MaxOpacity = 0.3f, Interval = 4 };

        manager.SetSettings(settings);
        Assert.Equivalent(settings, manager.GetSettings());
        Assert.Equal("", h.Find<TMP_InputField>("Editors/TextSettings/FadeOutInput").text);
        // A zero fade out shows as an empty field, and that field is marked red.
        Assert.Equal(Color.red, Mark("FadeOutInput"));

        h.Run("type Editors/TextSettings/StayTimeMinInput 3", "type Editors/TextSettings/FadeInInput abc");
        // StayTimeMin 3 exceeds StayTimeMax 2, so both turn red; the scaling fields stay white and
        // the unparsable abc marks FadeIn.
        Assert.Equal(new[] { Color.red, Color.red, Color.white, Color.white, Color.red }, SettingFields.Take(5).Select(Mark));

        // With the stay times both 3 and FadeIn no longer interactable, every mark clears,
        // FadeIn's too, although it still holds abc.
        h.Find<TMP_InputField>("Editors/TextSettings/FadeInInput").interactable = false;
        h.Run("type Editors/TextSettings/StayTimeMaxInput 3");
        Assert.Equal(new[] { Color.white, Color.white, Color.white }, new[] { "StayTimeMinInput", "StayTimeMaxInput", "FadeInInput" }.Select(Mark));

        manager.SetSettings(null);
        // Null settings give defaults in which only the stay times, both 0.134, differ from a
        // fresh SubliminalSettings.
        Assert.Equivalent(new SubliminalSettings { StayMin = 0.134f, StayMax = 0.134f }, manager.GetSettings());
    }

    [Fact]
    public void TextScriptShowsLengthOrFirstErrorAndAddsTheNextStartAfterEnter()
    {
        using var h = new Harness();
        LoadEditors();
        var input = h.Find<TMP_InputField>("Editors/Script/Input");
        string Length() => h.Find<TextMeshProUGUI>("Editors/Script/Length").text;
        string Error() => h.Find<TextMeshProUGUI>("Editors/Script/Error").text;

        h.Run("type Editors/Script/Input 0 | 90 | hello");
        // 90 seconds reads with a singular minute.
        Assert.Equal("Length of Script: 1 minute and 30 seconds", Length());

        // In German culture decimals use a comma, so parsing 90.5 and writing the next start must
        // not follow the current culture; Return is held around the appended newline, and after
        // the step the last line's end, 0 plus 90.5, follows as the next start.
        Harness.InCulture("de-DE", () =>
        {
            h.Run("type Editors/Script/Input 0 | 90.5 | hello");
            EngineHost.KeyDown(KeyCode.Return);
            input.text += "\n";
            EngineHost.KeyUp(KeyCode.Return);
            EngineHost.Step();
        });
        Assert.Equal("0 | 90.5 | hello\n90.5 | ", input.text);

        // The doubled backslash must reach the type command as a line break: the second line
        // starts at 90 and lasts 45, ending at 135, which is 2 minutes and 15 seconds.
        h.Run("type Editors/Script/Input 0 | 90 | hello\\n90 | 45 | world");
        Assert.Equal(("Length of Script: 2 minutes and 15 seconds", ""), (Length(), Error()));

        h.Run("type Editors/Script/Input 10 | 5 | a\\n14 | 1 | b\\nx");
        Assert.Equal(("Text cannot be parsed.", "Error in Line 2, Line begins before last line finishes at 15"), (Length(), Error()));
    }

    [Fact]
    public void SessionIconShowsTheIconOrNoneAndHidesClearWhenLocked()
    {
        using var h = new Harness();
        LoadEditors();
        var handler = h.Find<SessionIconHandler>("Editors/Icon");
        var buttonImage = h.Find<Image>("Editors/Icon/IconButton");
        var model = new SessionModel();
        model.LoadSessionFromFinalData(new FinalSessionDescription { Name = "Final", ContainsIconPng = true, IconData = Picture(8, 8).EncodeToPNG() });

        handler.SetIcon(model.IconSprite);
        Assert.Same(model.IconSprite, h.Find<Image>("Editors/Icon/IconButton/IconImage").sprite);
        // With an icon, IconImage shows, None hides and the button image stops filling its centre;
        // null reverses all three.
        Assert.Equal((true, false, false), (h.Find("Editors/Icon/IconButton/IconImage").activeSelf, h.Find("Editors/Icon/IconButton/None").activeSelf, buttonImage.fillCenter));

        handler.SetIcon(null);
        Assert.Null(handler.GetIcon());
        Assert.Equal((false, true, true), (h.Find("Editors/Icon/IconButton/IconImage").activeSelf, h.Find("Editors/Icon/IconButton/None").activeSelf, buttonImage.fillCenter));

        handler.SetInteractable(false);
        // Locking disables the icon button and also hides the clear button beside it.
        Assert.False(h.Find<Button>("Editors/Icon/IconButton").interactable);
        Assert.False(h.Find("Editors/Icon/Clear").activeSelf);
    }
}
