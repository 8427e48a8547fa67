/*
 * Builds the object trees of two player scenes in code: a session played from a file, and the
 * hub's hard-coded built-in session. Both call Effects first, because SessionManagerObject needs
 * the effects root and spiral changer it returns. SessionPlayer then adds text subliminals,
 * escape-to-quit and a gaze menu that drives MenuManager. BuiltInSession instead sets the
 * hard-coded flags and adds lock, realign, look and any-input quit parts. Both end with Fader and
 * CameraConfig.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Widgets;

public static partial class PlayerScenes
{
    /// <summary>
    /// Effects makes one inactive child with a MeshRenderer under Spirals for each entry, in this
    /// order.
    /// </summary>
    public static readonly string[] SpiralNames = { "Classic", "Twister", "Vortex" };

    /// <summary>A session played from a file: SessionManager with its subscripts, the in-session menu, effects and fader.</summary>
    private static void SessionPlayer()
    {
        var fx = Effects("Effects", out var spirals);
        var manager = SessionManagerObject("SessionManager", fx, spirals);
        manager.TextSubliminalsManager = Build.Go("TextSubliminals", manager.transform).AddComponent<TextSubliminalsManager>();
        // The prefab comes from a parentless text subliminal with 0.4 fades, the same fade a new
        // Session.SubliminalSettings holds.
        manager.TextSubliminalsManager.SublimTextPrefab = EngineHost.Prefab(TextSubliminal("SublimText", null, 0.4f)).gameObject;

        Build.Go("QuitSession").AddComponent<QuitSessionOnEscape>();
        Fader();
        CameraConfig();

        var menu = Build.Go("Menu", null);
        // The menu sits 2 in front of the camera config at (0, 1.6, 0), at the same height, and 3
        // closer than the effects root at z 5.
        menu.transform.position = new Vector3(0, 1.6f, 2);
        var menuManager = menu.AddComponent<MenuManager>();
        var canvas = Build.Ui("MenuCanvas", menu.transform, 0, 0, 800, 600);
        canvas.AddComponent<CanvasGroup>().alpha = 0;
        canvas.AddComponent<CurvedUI.CurvedUIRaycaster>();
        var hook = Build.Go("Hook", fx.transform);
        // Unity rejects a tag that is not defined in the project's tag settings, so this string
        // must exist there.
        hook.tag = "Spiral-Lock-Hook";
        hook.AddComponent<ParticleSystem>();
        // Layout in canvas units: Next and Previous at x ±200 on y 200, the lock toggle at y 100,
        // Realign at the centre and Quit at y -200.
        Button("Next", canvas.transform, 200, 200, menuManager.OnClickNextSpiral);
        Button("Previous", canvas.transform, -200, 200, menuManager.OnClickPrevSpiral);
        var realign = Button("Realign", canvas.transform, 0, 0, menuManager.StartRealign);
        Button("Quit", canvas.transform, 0, -200, menuManager.OnClickQuit);
        menuManager.MenuGameObject = canvas;
        // Set is called with field names and returns its target, so the calls chain; the toggle's
        // bool is ignored and UpdateLock runs on each change.
        menuManager.Set("LockSpiralToHeadToggle", Toggle("Toggle", Build.Ui("Lock", canvas.transform, 0, 100).transform, 0, 0, v => menuManager.UpdateLock()))
            .Set("RealignButton", realign).Set("TapToSetText", Text("TapToSet", canvas.transform, "Tap to set the spiral").gameObject);
        // Find searches only the canvas's direct children, where Text created the object named
        // TapToSet, so the hint is built and then hidden.
        canvas.transform.Find("TapToSet").gameObject.SetActive(false);
    }

    /// <summary>The hub's built-in entry: a hard-coded session with the built-in script and pictures; any input ends it.</summary>
    private static void BuiltInSession()
    {
        var fx = Effects("Effects", out var spirals);
        var manager = SessionManagerObject("SessionManager", fx, spirals);
        // Hard-coded mode is switched on in three places: the manager, its script presenter and
        // its picture subliminal manager.
        manager.Set("OverrideForHardCodedSession", true);
        manager.HypnoScript.UseHardcodedSessionText = true;
        manager.PictureSubliminalManager.OverrideForHardcoded = true;
        // Both components share the one FxPositionManager that Effects added to this root.
        fx.AddComponent<LockEffects>().positionManager = fx.GetComponent<FxPositionManager>();
        fx.AddComponent<RealignOnButtonPress>().positionManager = fx.GetComponent<FxPositionManager>();
        var retro = Build.Go("Retro", fx.transform).AddComponent<HypnoScriptManagerRetro1>();
        retro.HypnoText = TextSubliminal("RetroText", retro.transform, 0.5f);
        Build.Go("QuitSession").AddComponent<QuitSessionOnAnyInput>();
        Build.Go("Tunnel").AddComponent<TunnelEffect.FreeCameraMove>();
        Build.Go("Viewer").AddComponent<MouseLook>();
        var oldGaze = Build.Go("OldGazer").AddComponent<OldStaredown>();
        oldGaze.Pointer = Build.Go("Pointer", oldGaze.transform).transform;
        Build.Go("Progress", oldGaze.Pointer).AddComponent<MeshRenderer>();
        oldGaze.MaxDistance = 10;
        Fader();
        CameraConfig();
    }

    /// <summary>The effects root with its position manager and the spirals (blank placeholders).</summary>
    private static GameObject Effects(string name, out SpiralChanger spirals)
    {
        var fx = Build.Go(name);
        fx.transform.position = new Vector3(0, 1.6f, 5);
        fx.AddComponent<FxPositionManager>().FxRootObject = fx;
        spirals = Build.Go("Spirals", fx.transform).AddComponent<SpiralChanger>();
        // active: false creates each spiral inactive.
        foreach (var spiral in SpiralNames) Build.Go(spiral, spirals.transform, active: false).AddComponent<MeshRenderer>();
        return fx;
    }

    private static SessionManager SessionManagerObject(string name, GameObject fx, SpiralChanger spirals)
    {
        var go = Build.Go(name);
        var manager = go.AddComponent<SessionManager>();
        manager.AudioFile = go.AddComponent<AudioSource>();
        manager.SpiralChanger = spirals;
        // The presenter lives under the effects root rather than under the manager, and EffectRoot
        // points at that root.
        manager.HypnoScript = Build.Go("HypnoScript", fx.transform).AddComponent<HypnoScriptPresenter>();
        manager.HypnoScript.EffectRoot = fx;
        manager.HypnoScript.HypnoText = TextSubliminal("HypnoText", manager.HypnoScript.transform, 0.5f);
        manager.PictureSubliminalManager = Build.Go("PictureSubliminals", go.transform).AddComponent<PictureSubliminalManager>();
        var pic = Build.Go("SublimPic");
        pic.AddComponent<MeshRenderer>();
        pic.AddComponent<PictureSubliminal>();
        // pic is built with no parent; the manager keeps whatever EngineHost.Prefab returns for
        // it.
        manager.PictureSubliminalManager.SublimPicPrefab = EngineHost.Prefab(pic);

        var sync = Build.Go("BrainSync", go.transform).AddComponent<BrainSyncDown>();
        var tones = Build.Go("Tones", sync.transform);
        tones.AddComponent<AudioSource>();
        // A 1920 by 1080 UI with a 2D and a stereo pair of images; alphaOn is 0.4.
        var strobe = Build.Ui("Strobe", sync.transform, 0, 0, 1920, 1080).AddComponent<BlinkManager>();
        strobe.alphaOn = 0.4f;
        strobe.LeftImage2D = Image("Left2D", strobe.transform);
        strobe.RightImage2D = Image("Right2D", strobe.transform);
        strobe.LeftImageStereo = Image("LeftStereo", strobe.transform);
        strobe.RightImageStereo = Image("RightStereo", strobe.transform);
        sync.Set("binauralEmitter", tones.AddComponent<Sinus>()).Set("blinker", strobe);
        // Frequency starts at 14 and moves toward 6, with TimeToReachTarget 60 and WakeUpTime 30.
        sync.StartingFrequency = 14;
        sync.TargetFrequency = 6;
        sync.TimeToReachTarget = 60;
        sync.WakeUpTime = 30;
        manager.MindSyncManager = sync;
        return manager;
    }

    /// <summary>A text subliminal drawn as a 3D text mesh.</summary>
    private static TextSubliminal TextSubliminal(string name, Transform parent, float fade)
    {
        var text = Build.Go(name, parent).AddComponent<TextSubliminal>();
        // global:: is needed because, inside this class, the name TextSubliminal first finds this
        // method rather than the type that holds Mode.
        text.RenderMode = global::TextSubliminal.Mode.Mode_3dMesh;
        text.FadeInTime = text.FadeOutTime = fade;
        // A TextMeshPro mesh on a child named Text, matching Mode_3dMesh.
        Build.Go("Text", text.transform).AddComponent<TextMeshPro>();
        return text;
    }


    private static void Fader()
    {
        var fader = Build.Ui("Fader", null, 0, 0, 1920, 1080);
        // Black at alpha 0, so the fader starts invisible over the whole 1920 by 1080 UI.
        fader.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        fader.AddComponent<ScreenFader>().Set("LoadingSpinner", Build.Ui("Spinner", fader.transform).AddComponent<CanvasGroup>());
    }

    private static void CameraConfig()
    {
        var config = Build.Go("CameraConfig");
        config.transform.position = new Vector3(0, 1.6f, 0);
        // With its default rotation the camera faces +z, toward the menu at z 2 and the effects at
        // z 5.
        config.AddComponent<Camera>().fieldOfView = 70;
        config.AddComponent<TorradorCameraConfig>();
    }
}
