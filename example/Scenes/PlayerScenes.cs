using CurvedUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SpatialTracking;
using UnityEngine.UI;

/// <summary>
/// The player's scenes as the engine would load them: "main" (persistent), "splash", "hub",
/// "SessionPlayer" and the built-in scene.
/// </summary>
public static partial class PlayerScenes
{
    public static void Register()
    {
        // Every scene is registered by name before any load, since loads look scenes up by that
        // name.
        EngineHost.RegisterScene("main", MainScene);
        EngineHost.RegisterScene("splash", Splash);
        EngineHost.RegisterScene("hub", Hub);
        EngineHost.RegisterScene("SessionPlayer", SessionPlayer);
        EngineHost.RegisterScene(BuiltInSceneName, BuiltInSession);
    }

    /// <summary>Builds the scenes and loads "main", as the player's start does.</summary>
    public static void Start()
    {
        Register();
        // Register must run first, or "main" has no builder.
        SceneManager.LoadScene("main");
    }

    /// <summary>The persistent scene: managers, the player with its camera, the gaze pointer and the loading canvases.</summary>
    private static void MainScene()
    {
        var player = Build.Go("Player");
        player.tag = "Player";
        player.AddComponent<PositionHandler>();
        var camera = Build.Go("Main Camera", player.transform);
        // The tag is what Camera.main finds, which Scenery relies on.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        foreach (var eye in new[] { SingleEyeCamera.Eye.Left, SingleEyeCamera.Eye.Right })
        {
            // Named "LeftEyeCamera" and "RightEyeCamera" from the enum value.
            var eyeCamera = Build.Go(eye + "EyeCamera", camera.transform);
            eyeCamera.AddComponent<Camera>();
            eyeCamera.AddComponent<SingleEyeCamera>().RenderOnlyToEye = eye;
        }

        var canvas = Build.Ui("LoadingCanvas", null, 0, 0, 1920, 1080);
        CanvasGroup Group(string name)
        {
            // Each overlay starts inactive and fully transparent.
            var g = Build.Ui(name, canvas.transform, 0, 0, 1920, 1080, active: false).AddComponent<CanvasGroup>();
            g.alpha = 0;
            return g;
        }
        var vr = Build.Go("VrManager").AddComponent<TorradorVrManager>();
        VrHandRepresentation Hand(string name)
        {
            var hand = Build.Go(name, vr.transform).AddComponent<VrHandRepresentation>();
            // Only the name "LeftHand" gets the left pose; any other name tracks the right.
            hand.gameObject.AddComponent<TrackedPoseDriver>().poseSource = name == "LeftHand" ? TrackedPoseDriver.TrackedPose.LeftPose : TrackedPoseDriver.TrackedPose.RightPose;
            foreach (var root in new[] { "OculusGoRemoteRoot", "GearVrRemoteRoot", "DaydreamRemoteRoot", "FallbackRemoteRoot" })
                hand.Set(root, Build.Go(root, hand.transform, active: false));
            return hand;
        }
        vr.Set("LeftRemote", Hand("LeftHand")).Set("RightRemote", Hand("RightHand")).Set("controllerFadeOutSeconds", 5f);

        var sceneManager = Build.Go("SceneManager").AddComponent<TorradorSceneManager>();
        sceneManager.Set("LoadingCanvasGroup", Group("Loading")).Set("QuittingCanvasGroup", Group("Quitting"))
            .Set("BlacknessCanvasGroup", Group("Blackness")).Set("_playerObject", player);

        var general = Build.Go("GeneralManager");
        general.AddComponent<GeneralManager>();
        general.AddComponent<GeneralTracker>();
        general.AddComponent<SleepManager>();

        var gazer = Build.Go("Gazer").AddComponent<Staredown>();
        var pointer = Build.Go("Pointer", gazer.transform);
        var progress = Build.Go("Progress", pointer.transform).AddComponent<MeshRenderer>();
        gazer.Set("Pointer", pointer.transform).Set("Laser", Build.Go("Laser", gazer.transform).transform)
            .Set("gazeProgressRenderer", progress).Set("_vrManager", vr).Set("MaxDistance", 10f)
            .Set("useExperimentalKeyboardControl", true);

        // Only the roots are listed; the cameras, hands, pointer and overlay groups follow as
        // their children.
        foreach (var root in new GameObject[] { player, canvas, vr.gameObject, sceneManager.gameObject, general, gazer.gameObject })
            Object.DontDestroyOnLoad(root);
    }

    private static void Splash()
    {
        var canvas = Build.Ui("SplashCanvas", null, 0, 0, 1920, 1080);
        var group = canvas.AddComponent<CanvasGroup>();
        group.alpha = 0;
        Build.Ui("Logo", canvas.transform).AddComponent<Text>().text = "Torrador";
        Build.Go("Splash").AddComponent<Splashscreen>().Set("OverallCanvasGroup", group);
    }
}
