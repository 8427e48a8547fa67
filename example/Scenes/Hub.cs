using System.Collections.Generic;
using CurvedUI;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using static Widgets;

public static partial class PlayerScenes
{
    /// <summary>The built-in scene session the hub lists before the imported ones.</summary>
    public const string BuiltInSceneName = "BuiltInSession";

    /// <summary>Menus, session library, session details, delete, import, settings, legal text, quit.</summary>
    private static void Hub()
    {
        var hub = Build.Ui("Hub", null, 0, 0, 1920, 1080);
        hub.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        hub.AddComponent<CurvedUIRaycaster>();
        hub.AddComponent<QuitOnEscape>();
        var t = hub.transform;

        var fader = Build.Ui("Fader", t, 960, 540, 1920, 1080);
        fader.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        var spinner = Build.Ui("Spinner", fader.transform).AddComponent<CanvasGroup>();
        spinner.alpha = 0;
        var screenFader = fader.AddComponent<ScreenFader>().Set("LoadingSpinner", spinner);
        var scenes = hub.AddComponent<HubSceneManager>().Set("screenFader", screenFader);

        // Declared together so the back-target lambdas can capture them. Each target is read when
        // back is used, not when its menu is built.
        GameObject main = null, settings = null, library = null, delete = null;
        main = Menu("MainMenuRoot", t);
        var health = Menu("HealthInfoMenuRoot", t);
        settings = Menu("SettingsMenuRoot", t, () => main);
        library = Menu("LibraryMenuRoot", t, () => main);
        delete = Menu("DeleteMenuRoot", t, () => library);
        var import = Menu("ImportMenuRoot", t, () => main);
        var legal = Menu("LegalMenuRoot", t, () => main);
        var receive = Menu("ReceiveMenuRoot", t, () => main);
        hub.AddComponent<HubMenuManager>().Set("MainMenuRoot", main).Set("HealthInfoMenuRoot", health);

        Button("Receive", main.transform, 0, 260, () => Switch(main, receive));
        Button("Library", main.transform, 0, 200, () => Switch(main, library));
        Button("Import", main.transform, 0, 140, () => Switch(main, import));
        Button("Settings", main.transform, 0, 80, () => Switch(main, settings));
        Button("Legal", main.transform, 0, 20, () => Switch(main, legal));
        Button("Quit", main.transform, 0, -40, scenes.QuitToDesktop);
        var spiralButton = Build.Ui("Spiral", main.transform, -500, -300, 100, 100);
        spiralButton.AddComponent<MeshRenderer>();
        var nextSpiral = spiralButton.AddComponent<VrGuiButton>();
        nextSpiral.IsGazeable = true;
        // Looked up on each click because the SpiralChanger is built later, in Scenery.
        nextSpiral.OnClicked.AddListener(() => Object.FindObjectOfType<SpiralChanger>().NextSpiral());

        var healthInfo = Build.Ui("HealthInfo", health.transform).AddComponent<HealthInfoRoot>();
        Text("Warning", healthInfo.transform, "Health warning: flashing lights and sounds can cause seizures.");
        // Back returns to settings, where the health page is opened from; OK goes on to the main
        // menu.
        healthInfo.Set("BackButton", Button("Back", healthInfo.transform, -100, -100, () => Switch(health, settings)).gameObject)
            .Set("OkButton", Button("OK", healthInfo.transform, 100, -100, () => Switch(health, main)).gameObject);
        // The FIRE input activates OK too, without the pointer.
        healthInfo.transform.Find("OK").gameObject.AddComponent<ActivateVrUiGuiElementOnInput>().Set("vrUnifiedInput", TorradorVrManager.UnifiedInput.FIRE);

        var prefs = Build.Ui("Settings", settings.transform).AddComponent<SettingsUiManager>();
        // The toggle's new value is dropped; each update method is called with no argument.
        VrUGuiToggle SettingToggle(string name, float y, System.Action update) =>
            Toggle("Toggle", Build.Ui(name, prefs.transform, 0, y).transform, 0, 0, v => update());
        prefs.Set("GazeButtonsToggle", SettingToggle("GazeButtons", 300, prefs.UpdateGazeToggle))
            .Set("BrainSyncVfxToggle", SettingToggle("BrainSyncVfx", 250, prefs.UpdateBrainSyncVfxToggle))
            .Set("BrainSyncSfxToggle", SettingToggle("BrainSyncSfx", 200, prefs.UpdateBrainSyncSfxToggle))
            .Set("StartWithWarningToggle", SettingToggle("StartWithWarning", 150, prefs.UpdateStartWithWarningToggle))
            .Set("LockSpiralToHeadToggle", SettingToggle("LockSpiralToHead", 100, prefs.UpdateLockSpiralToggle));
        Button("Upright", prefs.transform, -300, 0, prefs.SetPositionUpright);
        Button("Laidback", prefs.transform, -300, -50, prefs.SetPositionLaidback);
        Button("Bed", prefs.transform, -300, -100, prefs.SetPositionBed);
        Button("Up", prefs.transform, 300, 0, prefs.AdjustPositionUp);
        Button("Down", prefs.transform, 300, -50, prefs.AdjustPositionDown);
        Button("HealthInfo", prefs.transform, 0, -150, () => Switch(settings, health));

        // Details stay enabled beside the menus, so the presenter finds its toggles once, when all are shown.
        var info = Build.Ui("SessionInfo", t, 1500, 540, 600, 800).AddComponent<SessionInfoPresenter>();
        info.HubScenManager = scenes;
        info.Set("titleText", Text("Title", info.transform, "", 0, 300)).Set("descriptionText", Text("Description", info.transform, "", 0, 250))
            .Set("iconImage", Image("Icon", info.transform)).Set("featuresText", Text("Features", info.transform, "", 0, 150))
            .Set("lengthText", Text("Length", info.transform, "", 0, 100));
        var custom = Build.Ui("CustomSettings", info.transform, 0, -100).transform;
        Toggle("Toggle_Override", custom, 0, 0, v => info.UpdateOverrideToggle());
        Toggle("Toggle_Loop", custom, 0, -50, v => info.UpdateLoopToggle());
        Toggle("Toggle_NoMenu", custom, 0, -100, v => info.UpdateNoMenuToggle());
        Button("Play", info.transform, 0, -300, info.OnPlayButton);

        var deleteInfo = Build.Ui("DeleteInfo", delete.transform).AddComponent<SessionDeleteInfoPresenter>();
        deleteInfo.HubScenManager = scenes;
        Text("Title", deleteInfo.transform);
        Image("Image", deleteInfo.transform);
        Button("Confirm", deleteInfo.transform, 0, -100, deleteInfo.OnDeleteButton);
        deleteInfo.OnDeleteFinished.AddListener(() => Switch(delete, library));
        info.Set("deleteButton", Button("Delete", info.transform, 0, -350, () =>
        {
            Switch(library, delete);
            info.OnDeleteButton(deleteInfo);
        }).gameObject);

        var list = Build.Ui("List", library.transform, 0, 0, 600, 400).AddComponent<SessionListHandler>();
        // The content is twice the viewport's height (800 against 400), so the list can scroll.
        list.ScrollviewContentRoot = Build.Ui("Content", list.transform, 0, 0, 600, 800).transform;
        list.ScrollviewContentRoot.gameObject.AddComponent<VerticalLayoutGroup>();
        list.Set("Spinner", Build.Ui("Spinner", list.transform));
        var scroll = list.gameObject.AddComponent<ScrollRect>();
        scroll.content = (RectTransform)list.ScrollviewContentRoot;
        scroll.viewport = (RectTransform)list.transform;
        var scroller = list.gameObject.AddComponent<AutoScroller>();
        void ScrollZone(string name, float y, System.Action<bool> scrollWhile)
        {
            // At x -350 the zones sit just left of the 600-wide list. Gazing on starts scrolling,
            // and gazing off stops it.
            var zone = Build.Ui(name, list.transform, -350, y, 60, 100).AddComponent<VrGuiGazeOver>();
            zone.OnGazeOn.AddListener(() => scrollWhile(true));
            zone.OnGazeOff.AddListener(scroller.StopScroll);
        }
        ScrollZone("ScrollUp", 150, scroller.SetScrollUp);
        ScrollZone("ScrollDown", -150, scroller.SetScrollDown);
        // Built inactive, so the template itself never shows in the library.
        var item = Build.Ui("SessionItem", library.transform, 0, 0, 600, 60, active: false);
        var container = item.AddComponent<SessionContainer>();
        item.AddComponent<Image>();
        Image("Image", item.transform);
        Text("Title", item.transform);
        var itemButton = item.AddComponent<VrUGuiButton>();
        itemButton.IsGazeable = itemButton.isMouseClickable = true;
        // Clicking any item fills the details presenter with that item's session.
        itemButton.OnClicked.AddListener(() => container.SetInfoToSessionPresenter(info));
        list.SessionItemButtonPrefab = item;
        list.hardcodedSessions = new List<SessionContainer.SessionDescriptor>
        {
            new SessionContainer.SessionDescriptor
            {
                // The filename is the name PlayerScenes.Register gives the built-in scene; the two
                // must stay equal.
                filename = BuiltInSceneName, Title = "Breathe and Relax", isStandAloneScene = true, Length = 497.4f,
                Description = "A built-in session with a text script and picture subliminals.", customSessionFeatures = "text script, picture subliminals"
            }
        };

        var browser = Build.Ui("Browser", import.transform).AddComponent<SessionFileBrowseManager>();
        browser.OpenResultStatus = Text("Status", browser.transform, "", 0, 400);
        browser.NoPermissionText = Text("NoPermission", browser.transform, "No permission to read the documents folder.", 0, 350);
        browser.ScrollviewContentRoot = Build.Ui("Content", browser.transform, 0, 0, 600, 800).transform;
        browser.ScrollviewContentRoot.gameObject.AddComponent<VerticalLayoutGroup>();
        var file = Build.Ui("FileItem", import.transform, 0, 0, 600, 60, active: false);
        var importable = file.AddComponent<ImportableFileButton>().Set("Name", Text("Name", file.transform)).Set("Status", Text("Status", file.transform));
        // One hidden image per import state, each named after its state.
        foreach (var state in new[] { "ImportSuccess", "ImportOngoing", "AlreadyPresent", "UpdatePossible", "NewFile", "ImportFailed" })
            importable.Set(state, Image(state, file.transform, active: false));
        file.AddComponent<Image>();
        var fileButton = file.AddComponent<VrUGuiButton>();
        fileButton.IsGazeable = fileButton.isMouseClickable = true;
        fileButton.OnClicked.AddListener(importable.OnClicked);
        browser.FileItemButtonPrefab = file;

        // The player listens on 47112 and asks the session maker at 47111, so both run on one machine.
        var panel = Build.Ui("Receive", receive.transform);
        var transfer = panel.AddComponent<FileTransferServer>();
        transfer.listenPort = 47112;
        transfer.remotePort = 47111;
        var client = panel.AddComponent<TorradorClient>();
        client.fileTransferServer = transfer;
        client.StatusText = Text("Status", panel.transform);
        // Loopback only, to match the session maker's server address.
        client.broadcastIp = "127.0.0.1";

        // A desktop-only bar that the mouse ray clicks on press; the gaze pointer keeps to the hub canvas (found first).
        var bar = Build.Ui("DesktopBar", null, 960, 540, 1920, 1080);
        bar.AddComponent<Canvas>();
        bar.AddComponent<MouseRayToCuiController>().CuiRaycaster = bar.AddComponent<CurvedUIRaycaster>();
        bar.AddComponent<VrPlatformDependentGameObject>()
            .Set("platformFilterMask", new List<TorradorVrManager.VrPlatform> { TorradorVrManager.VrPlatform.NONE }).Set("activeOnMaskInclusion", true);
        Text("Hint", bar.transform, "Click a button or choose one with the arrow keys.", 0, -500);
        Button("Quit", bar.transform, 860, -500, scenes.QuitToDesktop);

        Scenery(t);

        // Find picks up the "Impress" object made on the same line, so the legal text sits under
        // it.
        Build.Ui("Impress", legal.transform).AddComponent<ImpressManager>().Set("legalText", Text("Text", legal.transform.Find("Impress")));
        Button("Download", legal.transform, 0, -300, () => Object.FindObjectOfType<GeneralManager>().DownloadLegalText());
    }

    /// <summary>The hub's surroundings: attract-mode spirals, sky, water and a background that follow the viewer.</summary>
    private static void Scenery(Transform canvas)
    {
        var background = Build.Ui("Background", canvas, 960, 540, 1920, 1080);
        var image = background.AddComponent<Image>();
        image.material = new Material();
        background.AddComponent<SimpleUiTextureAnimator>().rotation = new Vector2(0.1f, 0.05f);

        var scenery = Build.Go("Scenery");
        scenery.AddComponent<SyncPositionWithMainCam>();
        var spirals = Build.Go("Spirals", scenery.transform).AddComponent<SpiralChanger>();
        // 1.6 up and 8 ahead of the scenery root, which keeps in step with the main camera.
        spirals.transform.localPosition = new Vector3(0, 1.6f, 8);
        foreach (var name in SpiralNames)
        {
            var spiral = Build.Go(name, spirals.transform, active: false);
            spiral.AddComponent<MeshRenderer>();
            spiral.AddComponent<SimpleRotator>().rotation = new Vector3(0, 0, 30);
        }
        // The first of SpiralNames; the list must not be empty.
        var colours = spirals.transform.GetChild(0).gameObject;
        colours.AddComponent<SpiralGenerator>();
        var slider = colours.AddComponent<ColorSliderTest>();
        slider.color1Start = Color.red;
        slider.color2Start = Color.blue;
        scenery.AddComponent<AttractModeManager>().Set("spiralChanger", spirals);

        var sky = Build.Go("Sky", scenery.transform);
        sky.AddComponent<MeshRenderer>();
        sky.AddComponent<SimpleTextureRotator>().rotation = new Vector2(0.02f, 0);
        var water = Build.Go("Water", scenery.transform);
        water.AddComponent<MeshRenderer>();
        water.AddComponent<Water>();
        water.AddComponent<WaterPerformance>();
        water.AddComponent<SimpleWaterHeightAnimator>().Set("HeightVariance", 0.4f).Set("WaveTime", 2f);
        // Camera.main is the camera tagged "MainCamera" in the persistent main scene, so that
        // scene must already be loaded.
        Build.Go("Horizon").AddComponent<FixPositionToObject>().TargetTransform = Camera.main.transform;
    }
}
