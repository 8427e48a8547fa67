using Ez.Binding;
using Ez.Binding.Vars;
using OldSessionmaker;
using TMPro;
using TorradorSessionMaker;
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using static DatabindingViewBehavior;
using static SubliminalSettingsViewModel;

/// <summary>
/// The session maker's scene "sessionmaker". Pieces whose Start only registers on the EventBus sit with
/// the window (started before any session); views that read the session when they start wait under
/// the features root, which MainViewFlat shows during the first SessionLoadedEvent.
/// </summary>
public static class SessionMakerScene
{
    /// <summary>Builds the scene and loads it, as the session maker's start does.</summary>
    public static void Start()
    {
        EngineHost.RegisterScene("sessionmaker", Build);
        SceneManager.LoadScene("sessionmaker");
    }

    private static void Build()
    {
        // global:: is needed because the Build method hides the Build class.
        var window = global::Build.Ui("Window", null, 0, 0, 1280, 800);
        var main = window.AddComponent<MainViewFlat>();
        // On the window, these start before any session, so they only register for events then.
        var audioView = window.AddComponent<AudioTabViewFlat>();
        var spirals = window.AddComponent<SpiralChooser>();

        var ribbon = Go("Ribbon", window).AddComponent<RibbonMenuViewFlat>();
        ribbon.Set("ButtonNew", Button("New", ribbon.gameObject, main.OnButtonNewSession))
            .Set("ButtonLoad", Button("Load", ribbon.gameObject, main.OnButtonLoadSession))
            .Set("ButtonSave", Button("Save", ribbon.gameObject, main.OnButtonSaveSession))
            .Set("ButtonSaveAs", Button("SaveAs", ribbon.gameObject, main.OnButtonSaveAs))
            .Set("ButtonTransfer", Button("Transfer", ribbon.gameObject, main.OnButtonTransfer))
            .Set("ButtonFinalize", Button("Finalize", ribbon.gameObject, null));

        var summary = Go("Summary", window).AddComponent<SummaryViewFlat>();
        var summaryRoot = Go("Root", summary.gameObject);
        summary.Set("textName", Label<Text>("Name", summaryRoot)).Set("textDescription", Label<Text>("Description", summaryRoot))
            .Set("textLength", Label<Text>("Length", summaryRoot)).Set("textIsLooping", Label<Text>("Looping", summaryRoot));
        var textSettings = Go("TextSubliminalSettings", window).AddComponent<SubliminalSettingsViewModel>();
        // Same view-model type as the text settings; only this flag marks it as the one for
        // pictures.
        var pictureSettings = Go("PictureSubliminalSettings", window).AddComponent<SubliminalSettingsViewModel>().Set("isForImageSubliminals", true);

        var features = Go("Features", window);
        var tabs = features.AddComponent<FeaturesTabManager>();
        // Started with the features root, before its handler on the MindSync tab first asks it for the settings;
        // a handler served before that start would push its empty fields over the session's.
        var mindSyncModel = features.AddComponent<MindSyncOptionsViewModel>();
        var tabButtons = Go("Tabs", features);
        var tabNames = new[] { "General", "Audio", "PictureSubliminals", "TextSubliminals", "TextScript", "MindSync", "Spiral" };
        var tabRoots = new GameObject[tabNames.Length];
        for (int i = 0; i < tabNames.Length; i++)
        {
            // A copy per pass, so each button's lambda keeps its own tab. The enum cast means
            // tabNames must follow FeatureTab's order.
            var tab = (FeaturesTabManager.FeatureTab)i;
            // Only General starts shown.
            tabRoots[i] = Go(tabNames[i], features, i == 0);
            Button(tabNames[i], tabButtons, () => tabs.SetTab(tab));
        }
        tabs.Set("tabRoots", tabRoots);
        main.Set("titleText", Label<Text>("Title", window)).Set("SummaryRoot", summaryRoot).Set("featuresRoot", features)
            .Set("featuresTabManager", tabs).Set("transmissionStatusText", Label<Text>("TransmissionStatus", window));

        // General: title, description, looping and the icon.
        var general = tabRoots[0];
        general.AddComponent<CommonInfoViewFlat>().Set("InputName", Input<InputField>("Name", general))
            .Set("InputDescription", Input<InputField>("Description", general)).Set("ToggleLooping", Toggle("Looping", general, null));
        var iconObject = Go("Icon", general);
        var iconModel = iconObject.AddComponent<SessionIconViewModel>();
        var iconView = iconObject.AddComponent<SessionIconViewFlat>();
        iconView.viewModel = iconModel;
        var select = Button("Select", iconObject, iconView.OnClickSelectIcon);
        var clear = Button("Clear", iconObject, iconModel.OnClearIconClicked);
        // Starts off until the bound key makes it interactable.
        clear.interactable = false;
        Bound<DataBindingSpriteToImage>(iconView, "imageIcon", SessionIconViewModel.KEY_SESSIONICON).image = iconObject.AddComponent<Image>();
        Bound<DataBindingBoolToButtonInteractable>(iconView, "buttonInteractable", SessionIconViewModel.KEY_CLEARBUTTON_INTERACTABLE).button = clear;
        // Inverted: the "Select icon" caption shows while Clear is not interactable.
        var caption = Bound<DataBindingBoolToGameObjectActive>(iconView, "buttonCaptionActive", SessionIconViewModel.KEY_CLEARBUTTON_INTERACTABLE);
        caption.gameObject = Label<Text>("Caption", select.gameObject, "Select icon").gameObject;
        caption.inverted = true;

        // Audio: the view listens with the window, its widgets sit on the tab.
        var audio = tabRoots[1];
        audioView.Set("filename", Label<TextMeshProUGUI>("Filename", audio)).Set("audioLength", Label<TextMeshProUGUI>("Length", audio));
        Button("Browse", audio, audioView.OnBrowseButtonClicked);
        Button("Clear", audio, audioView.OnClearButtonClicked);

        // Picture subliminals: list, preview, add and remove, and their timings.
        var pictures = tabRoots[2];
        var picturesModel = pictures.AddComponent<PictureSubliminalsViewModel>();
        var picturesView = pictures.AddComponent<PictureSubliminalsViewFlat>();
        picturesView.viewModel = picturesModel;
        var list = Go("List", pictures).AddComponent<ListViewIcons>();
        list.OnSelect.AddListener((index, item) => picturesView.OnListItemSelected(index));
        list.OnDeselect.AddListener((index, item) => picturesView.OnListItemDeselected());
        Bound<DataBindingSpriteListToListViewIconsSource>(picturesView, "subliminalPictures", PictureSubliminalsViewModel.KEY_PICTURE_SUBLIMINALS).listViewIcons = list;
        Button("Add", pictures, picturesView.OnClickAddPicture);
        var remove = Button("Remove", pictures, picturesView.OnClickRemovePicture);
        // Starts off; Remove is not enabled here.
        remove.interactable = false;
        var preview = Go("Preview", pictures).AddComponent<Image>();
        // Transparent, so the empty preview shows nothing.
        preview.color = Color.clear;
        picturesView.Set("previewImage", preview).Set("removeButton", remove).Set("listViewIcons", list);
        SubliminalSettings(pictures, pictureSettings);

        // Text subliminals: one input, and their timings.
        var texts = tabRoots[3];
        var textsModel = texts.AddComponent<TextSubliminalsViewModel>();
        var textsView = texts.AddComponent<TextSubliminalsViewBehaviorFlat>();
        textsView.viewModel = textsModel;
        var textsBinding = Bound<DataBindingStringToTMPInput>(textsView, "textSubliminals", TextSubliminalsViewModel.KEY_TEXTSUBLIMINALS);
        textsBinding.input = Input<TMP_InputField>("Text", texts);
        textsBinding.onEndEdit.AddListener(textsModel.OnEndEditTextSubliminals);
        SubliminalSettings(texts, textSettings);

        // Text script: the input, the toggle and the two texts reach the view model through binds.
        var script = tabRoots[4];
        var scriptModel = script.AddComponent<TextScriptViewModel>();
        var binds = script.AddComponent<EzBindLocalBinds>();
        var scriptInput = Input<InputField>("Input", script);
        // The view model's text reaches the input first, so a script loaded before the tab first shows is not
        // replaced by the empty input.
        binds.localBindsData.Add(Bind("ScriptToInput", scriptModel, "string ScriptingInput", scriptInput, "string text"));
        // The reverse bind carries edits back and reports each change to the view model.
        var fromInput = Bind("InputToScript", scriptInput, "string text", scriptModel, "string ScriptingInput");
        fromInput.OnValueChanged.AddListener(scriptModel.OnInputValueChanged);
        binds.localBindsData.Add(fromInput);
        binds.localBindsData.Add(Bind("AutoAdd", Toggle("AutoAdd", script, null), "bool isOn", scriptModel, "bool AutoAddSecondsToggle"));
        binds.localBindsData.Add(Bind("LengthInfo", scriptModel, "string LengthInfo", Label<Text>("Length", script), "string text"));
        binds.localBindsData.Add(Bind("ErrorMessage", scriptModel, "string ErrorMessage", Label<Text>("Error", script), "string text"));

        // Mind sync: toggles update the fields' states, inputs are checked when their edit ends.
        var mindSync = tabRoots[5];
        var handler = mindSync.AddComponent<MindSyncOptionsHandler>().Set("viewModel", mindSyncModel);
        foreach (var toggle in new[] { "BinauralBeatsToggle", "SlowStrobeToggle", "UseIsochronicsToggle", "OscillateToggle" })
            handler.Set(toggle, Toggle(toggle.Replace("Toggle", ""), mindSync, value => handler.UpdateUiElementsBasedOnToggles()));
        foreach (var field in new[] { "BaseToneInput", "WakeFrequencyInput", "TranceFrequencyInput", "BringDownTimeInput", "WakeUpTimeInput", "OscillateRangeInput", "OscillateTimeInput", "CustomLengthInput" })
        {
            // "BaseToneInput" gives an input named "BaseTone", checked only when its edit ends.
            var input = Input<TMP_InputField>(field.Replace("Input", ""), mindSync);
            input.onEndEdit.AddListener(text => handler.ValidateInputs());
            handler.Set(field, input);
        }

        // Spiral: the chooser listens with the window, its preview and buttons sit on the tab.
        var spiral = tabRoots[6];
        var none = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        // One 2x2 sprite per name in PlayerScenes.SpiralNames, in the same order as the player's
        // spirals.
        spirals.Spirals = System.Array.ConvertAll(PlayerScenes.SpiralNames,
            n => new SpiralChooser.SpiralPrefab { name = n, image = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero) });
        var spiralPreview = Go("Preview", spiral).AddComponent<Image>();
        spiralPreview.sprite = none;
        spirals.Set("spiralPreviewImage", spiralPreview);
        Button("Next", spiral, spirals.NextSpiral);
        Button("Previous", spiral, spirals.PreviousSpiral);

        Go("Dispatcher", null).AddComponent<Dispatcher>();
        var server = Go("TORRADORServer", null).AddComponent<TORRADORServer>();
        // On an inactive child, so the file server does not start with the scene.
        server.fileTransferServer = Go("FileTransferServer", server.gameObject, false).AddComponent<FileTransferServer>();
        server.broadcastIP = "127.0.0.1";
        // The maker serves its data folder on 47111 and asks the player at 47112, so both run on one machine.
        server.fileTransferServer.listenPort = 47111;
        server.fileTransferServer.remotePort = 47112;
        main.Set("torradorServer", server);
    }

    /// <summary>A SubliminalSettingsViewFlat under "Settings" whose eight inputs report to the view model.</summary>
    private static void SubliminalSettings(GameObject tab, SubliminalSettingsViewModel model)
    {
        var settings = Go("Settings", tab);
        var view = settings.AddComponent<SubliminalSettingsViewFlat>();
        view.viewModel = model;
        // Binds the value and its invalid flag to the same input. The flag colours the background
        // Image that Input adds.
        void Field(string name, string field, string key, string invalidKey, UnityAction<string> onChange, UnityAction<string> onEndEdit)
        {
            var value = Bound<DataBindingFloatToTMPInput>(view, field, key);
            value.input = Input<TMP_InputField>(name, settings);
            value.onValueChanged.AddListener(onChange);
            value.onEndEdit.AddListener(onEndEdit);
            Bound<DataBindingBoolToTMPInputBackgroundColor>(view, "Invalid" + field, invalidKey).input = value.input;
        }
        Field("StayMin", "StayTimeMin", KEY_STAYTIME_MIN, KEY_STAYTIME_MIN_INVALID, model.OnChangeStayTimeMin, model.OnEndEditStayTimeMin);
        Field("StayMax", "StayTimeMax", KEY_STAYTIME_MAX, KEY_STAYTIME_MAX_INVALID, model.OnChangeStayTimeMax, model.OnEndEditStayTimeMax);
        Field("ScaleMin", "ScaleMin", KEY_SCALING_MIN, KEY_SCALING_MIN_INVALID, model.OnChangeScalingMin, model.OnEndEditcalingMin);
        Field("ScaleMax", "ScaleMax", KEY_SCALING_MAX, KEY_SCALING_MAX_INVALID, model.OnChangeScalingMax, model.OnEndEditcalingMax);
        Field("FadeIn", "FadeTimeIn", KEY_FADETIME_IN, KEY_FADEIN_TIME_INVALID, model.OnChangeFadeInTime, model.OnEndEditFadeInTime);
        Field("FadeOut", "FadeTimeOut", KEY_FADETIME_OUT, KEY_FADEOUT_TIME_INVALID, model.OnChangeFadeOutTime, model.OnEndEditFadeOutTime);
        Field("Opacity", "Opacity", KEY_OPACITY, KEY_OPACITY_INVALID, model.OnChangeOpacity, model.OnEndEditOpacity);
        Field("Interval", "Interval", KEY_INTERVALL, KEY_INTERVAL_INVALID, model.OnChangeInterval, model.OnEndEditInterval);
    }

    /// <summary>The view's serialized binding of that field, named with the view model's key.</summary>
    private static T Bound<T>(DatabindingViewBehavior view, string field, string key) where T : DataBindingBase
    {
        // The field must already hold a T, or the cast throws InvalidCastException.
        var binding = (T)view.Get(field);
        binding.name = key;
        return binding;
    }

    /// <summary>A bind copying the source's variable ("Type name") to the observer's.</summary>
    private static BindData Bind(string name, Component source, string sourceVariable, Component observer, string observerVariable)
    {
        var data = new BindData { bindName = name };
        data.source = new BindVariable { gameObject = source.gameObject, component = source, variableName = sourceVariable };
        // Exactly one observer per bind.
        data.observers.Add(new BindVariable { gameObject = observer.gameObject, component = observer, variableName = observerVariable });
        return data;
    }

    private static GameObject Go(string name, GameObject parent, bool active = true) =>
        global::Build.Go(name, parent?.transform, true, active);

    private static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var button = Go(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    private static T Label<T>(string name, GameObject parent, string text = "") where T : Graphic
    {
        var label = Go(name, parent).AddComponent<T>();
        // Only a Text gets the text; other graphics, such as TextMeshProUGUI, ignore it.
        if (label is Text t) t.text = text;
        return label;
    }

    /// <summary>An input over an Image, its background, which invalid values colour.</summary>
    private static T Input<T>(string name, GameObject parent) where T : Component
    {
        var go = Go(name, parent);
        // The Image goes on first, so the input has a background to colour.
        go.AddComponent<Image>();
        return go.AddComponent<T>();
    }

    private static Toggle Toggle(string name, GameObject parent, UnityAction<bool> onChange)
    {
        var toggle = Go(name, parent).AddComponent<Toggle>();
        if (onChange != null) toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }
}
