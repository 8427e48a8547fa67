/*
 * Drives the hub and the VR manager through the test engine. Each test sets the mouse position,
 * the camera position that stands for head direction, keys, XR hand nodes or controller axes on
 * EngineHost or through harness commands. It then advances engine time and checks highlight
 * colours, click counts, preferences, platform choice and render settings. Many asserts bracket a
 * timing threshold by checking just before and just after it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;
using static TorradorVrManager;
using Object = UnityEngine.Object;

public class VrTests
{
    private static void Mouse(float x, float y) => EngineHost.SetMousePosition(new Vector3(x, y, 0));

    /// <summary>The head turned so that the gaze meets the hub canvas at that screen point.</summary>
    private static void Look(Harness h, float x, float y) => h.Find("Player/Main Camera").transform.position = new Vector3(x, y, -100);

    /// <summary>
    /// Name of the object the gaze currently selects, read from its currentVrGuiObject field; null
    /// when nothing is selected.
    /// </summary>
    private static string Selected(Staredown gaze) => ((Component)gaze.Get("currentVrGuiObject"))?.name;

    [Fact]
    public void MouseAndFirePointAndClickInTheHub()
    {
        using var h = Harness.AtHub(warning: true);
        // With warning: true the first click shows HealthInfoMenuRoot, and the main menu appears
        // only for a click after waiting 5 s.
        h.Run("key Mouse0");
        Assert.True(h.Find("Hub/HealthInfoMenuRoot").activeSelf);
        h.Run("wait 5", "key Mouse0");
        Assert.True(h.Find("Hub/MainMenuRoot").activeSelf);

        var spiral = h.Find<Renderer>("Hub/MainMenuRoot/Spiral").material;
        int spirals = 0;
        h.Find<VrGuiButton>("Hub/MainMenuRoot/Spiral").OnClicked.AddListener(() => spirals++);
        Mouse(460, 240);
        h.Run("wait 0.5");
        Assert.Equal(Color.yellow, spiral.color);
        // Mouse hover highlights yellow within 0.5 s but does not click even after 3.5 s; only
        // Mouse0 clicks, briefly turning the spiral blue before it returns to white.
        h.Run("wait 3");
        Assert.Equal(0, spirals);
        h.Run("key Mouse0", "wait 0.2");
        Assert.Equal(1, spirals);
        Assert.True(spiral.color.b > 0.9f && spiral.color.r < 0.1f);
        h.Run("wait 0.5");
        Assert.Equal(Color.white, spiral.color);

        var library = h.Find<Image>("Hub/MainMenuRoot/Library");
        Mouse(960, 740);
        h.Run("wait 0.5");
        Assert.Equal(Color.yellow, library.color);
        Mouse(400, 1000);
        h.Run("wait 0.5");
        Assert.Equal(Color.white, library.color);
        h.Run("click Hub/MainMenuRoot/Settings", "wait 0.1");
        Mouse(1260, 540);
        h.Run("key Mouse0");
        Assert.Equal(-5, PlayerPrefs.GetInt(SettingsUiManager.PositionAnglePrefString));
        Mouse(1820, 40);
        // Here the key is held down through EngineHost instead of the key command, and quitting is
        // requested within 0.3 s.
        EngineHost.KeyDown(KeyCode.Mouse0);
        h.Run("wait 0.3");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void GazeDwellActivatesOnceWithCooldownButNotWhenGazeIsOffOrTheButtonDisabled()
    {
        using var h = Harness.AtHub(headset: true);
        h.Run("click Hub/MainMenuRoot/Settings");
        var upright = h.Find<VrUGuiButton>("Hub/SettingsMenuRoot/Settings/Upright");
        int clicks = 0;
        upright.OnClicked.AddListener(() => clicks++);
        Look(h, 660, 540);
        h.Run("wait 0.5");
        Assert.Equal(new Vector3(1.1f, 1.1f, 1.1f), upright.transform.localScale);
        Assert.Equal(-15f, upright.transform.localPosition.z, 3);
        // Dwell totals 1.9 s here with no click and 2.1 s after the next wait with one, so the
        // threshold lies between them; 3 more seconds of gaze add none.
        h.Run("wait 1.4");
        Assert.Equal(0, clicks);
        h.Run("wait 0.2");
        Assert.Equal(1, clicks);
        h.Run("wait 3");
        Assert.Equal(1, clicks);
        // Two presses in a row add one click while a press 0.3 s later adds another, showing a
        // cooldown after each activation.
        h.Run("key Mouse0", "key Mouse0");
        Assert.Equal(2, clicks);
        h.Run("wait 0.3", "key Mouse0", "wait 0.5");
        Assert.Equal(3, clicks);

        upright.IsDisabled = true;
        // Looking away and back restarts the gaze, so the unchanged count after 3 s and a click
        // shows a disabled button ignores both; it is also drawn gray.
        Look(h, 400, 300);
        h.Run("wait 0.1");
        Look(h, 660, 540);
        h.Run("wait 3", "key Mouse0");
        Assert.Equal(3, clicks);
        Assert.Equal(Color.gray, upright.GetComponent<Image>().color);
        upright.IsDisabled = false;

        var gazeToggle = h.Find<VrUGuiToggle>("Hub/SettingsMenuRoot/Settings/GazeButtons/Toggle");
        Look(h, 960, 840);
        // The toggle itself activates by dwell and stores 1; clicking it off then stops Upright
        // from activating by gaze.
        h.Run("wait 2.2");
        Assert.True(gazeToggle.IsOn && gazeToggle.Graphic.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(SettingsUiManager.gazeButtonsPrefString));
        h.Run("click Hub/SettingsMenuRoot/Settings/GazeButtons/Toggle");
        Look(h, 660, 540);
        h.Run("wait 3");
        Assert.Equal(3, clicks);

        // Play, activated by gaze, goes with the hub; in the hub shown again the first button looked at still activates by gaze.
        h.Run("click Hub/SettingsMenuRoot/Settings/GazeButtons/Toggle", "click Hub/SettingsMenuRoot/Back", "click Hub/MainMenuRoot/Library",
            "wait 1", "click Hub/LibraryMenuRoot/List/Content/SessionItem(Clone)");
        Look(h, 1500, 240);
        h.Run("wait 4");
        Assert.NotNull(h.Find("SessionManager"));
        Look(h, 960, 740);
        TorradorSceneManager.GetInstance().TransitionTo("hub");
        h.Run("wait 4.5");
        Assert.True(h.Find("Hub/LibraryMenuRoot").activeSelf);
    }

    [Fact]
    public void ArrowKeysSelectTheNearestElementWrapAndScrollTheList()
    {
        using var h = Harness.AtHub();
        foreach (var name in new[] { "A", "B" }) Sessions.Imported(h, name, null);
        var gaze = Object.FindObjectOfType<Staredown>();
        Mouse(400, 1000);
        string Key(string key) { h.Run("key " + key); return Selected(gaze); }
        // Down, Down, Up, Up select Receive, Library, Receive and Spiral; Mouse0 then clicks the
        // selected Spiral once.
        Assert.Equal(new[] { "Receive", "Library", "Receive", "Spiral" }, new[] { "DownArrow", "DownArrow", "UpArrow", "UpArrow" }.Select(Key));
        int spirals = 0;
        h.Find<VrGuiButton>("Hub/MainMenuRoot/Spiral").OnClicked.AddListener(() => spirals++);
        h.Run("key Mouse0", "click Hub/MainMenuRoot/Library", "wait 1");
        Assert.Equal(1, spirals);

        var scroll = h.Find<ScrollRect>("Hub/LibraryMenuRoot/List");
        // At y 390 for 2 s the list scrolls to 0.875, at y 690 for 4 s back to 1, the top in
        // ScrollRect terms; after another 2 s at y 390, moving off keeps 0.875.
        Mouse(610, 390);
        h.Run("wait 2");
        Assert.Equal(0.875f, scroll.verticalNormalizedPosition, 3);
        Mouse(610, 690);
        h.Run("wait 4");
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        Mouse(610, 390);
        h.Run("wait 2");
        Mouse(400, 1000);
        h.Run("wait 1");
        Assert.Equal(0.875f, scroll.verticalNormalizedPosition, 3);
        // Selecting the first item by arrow key scrolls the list back to the top, and the next
        // Down reaches the second clone.
        Assert.Equal("SessionItem(Clone)", Key("DownArrow"));
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        Key("DownArrow");
        Assert.Same(h.Find("Hub/LibraryMenuRoot/List/Content/SessionItem(Clone)[2]"), ((Component)gaze.Get("currentVrGuiObject")).gameObject);
    }

    [Fact]
    public void PlatformControllersAndGazeFollowTheHeadset()
    {
        using (var h = Harness.AtHub())
        {
            var vr = Object.FindObjectOfType<TorradorVrManager>();
            // Without a headset the platform is NONE at 60 fps, a tracked right hand adds no
            // controller root, the mouse drives the gaze, the desktop bar shows and the water
            // refracts.
            Assert.Equal(VrPlatform.NONE, vr.CurrentVrPlatform);
            Assert.Equal(60, Application.targetFrameRate);
            EngineHost.SetNode(XRNode.RightHand, true, new Vector3(0.3f, 1, 0.2f), Quaternion.identity);
            h.Run("wait 0.1");
            Assert.DoesNotContain(h.Find("VrManager").GetComponentsInChildren<Transform>(), t => t.name.EndsWith("RemoteRoot"));
            Assert.True(Object.FindObjectOfType<Staredown>().DebugUseMouse);
            Assert.True(h.Find("DesktopBar").activeSelf);
            Assert.Equal(UnityStandardAssets.Water.Water.WaterMode.Refractive, Object.FindObjectOfType<UnityStandardAssets.Water.Water>().waterMode);
            Assert.Equal(StereoTargetEyeMask.Left, h.Find<Camera>("Player/Main Camera/LeftEyeCamera").stereoTargetEye);
            Assert.Equal(StereoTargetEyeMask.Right, h.Find<Camera>("Player/Main Camera/RightEyeCamera").stereoTargetEye);
        }
        using var v = Harness.AtHub(headset: true);
        var gaze = Object.FindObjectOfType<Staredown>();
        // With a headset the platform is VIVE at 90 fps and the gaze hangs from the camera until a
        // hand is tracked.
        Assert.Equal(VrPlatform.VIVE, Object.FindObjectOfType<TorradorVrManager>().CurrentVrPlatform);
        Assert.Equal(90, Application.targetFrameRate);
        Assert.False(v.Find("DesktopBar").activeSelf);
        Assert.Equal(UnityStandardAssets.Water.Water.WaterMode.Reflective, Object.FindObjectOfType<UnityStandardAssets.Water.Water>().waterMode);
        Assert.Equal("Main Camera", gaze.transform.parent.name);
        // The hand placed where Look would put the camera aims at the Library button, so one
        // trigger press and release opens the library.
        EngineHost.SetNode(XRNode.RightHand, true, new Vector3(960, 740, -100), Quaternion.identity);
        v.Run("wait 0.1");
        Assert.True(v.Find("VrManager/RightHand/FallbackRemoteRoot").activeSelf);
        Assert.Equal("RightHand", gaze.transform.parent.name);
        v.Run("axis Oculus_TriggerRight 1", "wait 0.1", "axis Oculus_TriggerRight 0", "wait 0.1");
        Assert.True(v.Find("Hub/LibraryMenuRoot").activeSelf);
        // A newly tracked left hand does not take the gaze; it moves only after that hand's
        // trigger is pressed and released.
        EngineHost.SetNode(XRNode.LeftHand, true, new Vector3(-0.3f, 1, 0.2f), Quaternion.identity);
        v.Run("wait 0.1");
        Assert.Equal("RightHand", gaze.transform.parent.name);
        EngineHost.SetAxis("Oculus_TriggerLeft", 1);
        v.Run("wait 0.1");
        EngineHost.SetAxis("Oculus_TriggerLeft", 0);
        v.Run("wait 0.1");
        Assert.Equal("LeftHand", gaze.transform.parent.name);
    }

    [Fact]
    public void TriggerAxisGivesEdgesWithHysteresisAndIdleControllersHide()
    {
        using var h = Harness.AtHub(headset: true);
        var vr = Object.FindObjectOfType<TorradorVrManager>();
        bool Fire(float axis) { EngineHost.SetAxis("Oculus_TriggerRight", axis); EngineHost.Step(); return vr.GetInput(UnifiedInput.FIRE); }
        // Trace: 0.5 and 0.2 give nothing; 0.95 arms, 0.5 and 0.3 stay armed without firing, 0.2
        // fires, 0.1 is false again. Firing needs a rise above a value between 0.5 and 0.95, then
        // a fall to between 0.3 and 0.2, and lasts one step.
        Assert.Equal(new[] { false, false, false, false, false, true, false }, new[] { 0.5f, 0.2f, 0.95f, 0.5f, 0.3f, 0.2f, 0.1f }.Select(Fire));

        var root = h.Find("VrManager/RightHand/FallbackRemoteRoot");
        EngineHost.SetNode(XRNode.RightHand, true, new Vector3(0.3f, 1, 0.2f), Quaternion.identity);
        h.Run("wait 4");
        EngineHost.SetNode(XRNode.RightHand, true, new Vector3(0.3f, 1.2f, 0.2f), Quaternion.identity);
        h.Run("wait 2");
        EngineHost.SetNode(XRNode.RightHand, true, new Vector3(0.3f, 1.25f, 0.2f), Quaternion.identity);
        // The controller is still shown 2.9 s after its last small move and hidden by 3.1 s, which
        // is 5.1 s after the 0.2 m move; the gaze then returns to the camera.
        h.Run("wait 2.9");
        Assert.True(root.activeSelf);
        h.Run("wait 0.2");
        Assert.False(root.activeSelf);
        Assert.Equal("Main Camera", Object.FindObjectOfType<Staredown>().transform.parent.name);
    }

    [Fact]
    public void SteadyLowFrameRatesLowerTheEyeResolutionUntilResetQuality()
    {
        using var h = Harness.AtHub(headset: true);
        var vr = Object.FindObjectOfType<TorradorVrManager>();
        vr.resetQuality();
        // After ten 90 Hz steps, the following EngineHost.Run periods keep the scale at 1 through
        // 2.9 s and lower it to 0.75 by 3.1 s. After 3.1 s more it is 0.5625, which is 0.75
        // squared.
        for (int i = 0; i < 10; i++) EngineHost.Step(1f / 90);
        EngineHost.Run(2.9f);
        Assert.Equal(1f, XRSettings.eyeTextureResolutionScale);
        EngineHost.Run(0.2f);
        Assert.Equal(0.75f, XRSettings.eyeTextureResolutionScale);
        EngineHost.Run(3.1f);
        Assert.Equal(0.5625f, XRSettings.eyeTextureResolutionScale);
        vr.resetQuality();
        Assert.Equal(1f, XRSettings.eyeTextureResolutionScale);
    }

    [Fact]
    public void PlatformFollowsTheDeviceNameAndTheHandShowsItsControllerRoot()
    {
        using var h = Harness.AtHub();
        var vr = Object.FindObjectOfType<TorradorVrManager>();
        EngineHost.SetNode(XRNode.RightHand, true, Vector3.zero, Quaternion.identity);
        string Shown(string device, string model)
        {
            EngineHost.SetHeadset(device, model, 90);
            vr.UpdateVrPlatform();
            vr.ShowControllers(true);
            // SingleOrDefault throws if more than one RemoteRoot is under the hand, so each case
            // also checks that at most one root is shown; none gives an empty name.
            var root = h.Find("VrManager/RightHand").GetComponentsInChildren<Transform>().SingleOrDefault(t => t.name.EndsWith("RemoteRoot"));
            return vr.CurrentVrPlatform + " " + root?.name;
        }
        // With the Oculus device the model picks Go or Gear VR, and with OpenVR the model picks
        // Oculus, Vive or Mixed Reality; None also leaves XR disabled.
        Assert.Equal("CARDBOARD ", Shown("cardboard", ""));
        Assert.Equal("DAYDREAM DaydreamRemoteRoot", Shown("daydream", ""));
        Assert.Equal("OCULUS OculusGoRemoteRoot", Shown("Oculus", "Oculus Go"));
        Assert.Equal("OCULUS GearVrRemoteRoot", Shown("Oculus", "Galaxy S8"));
        Assert.Equal("OCULUS OculusGoRemoteRoot", Shown("OpenVR", "Oculus Rift CV1"));
        Assert.Equal("VIVE FallbackRemoteRoot", Shown("OpenVR", "Vive MV"));
        Assert.Equal("MIXED_REALITY FallbackRemoteRoot", Shown("OpenVR", "Windows Mixed Reality"));
        Assert.Equal("NONE ", Shown("None", ""));
        Assert.False(XRSettings.enabled);
    }

    [Fact]
    public void SessionSceneMovesThePlayerToItsCameraAndTheOldGazeMissesToMaxDistance()
    {
        using var h = Harness.AtHub();
        TorradorSceneManager.GetInstance().TransitionTo(PlayerScenes.BuiltInSceneName);
        h.Run("wait 3");
        // After 3 s the player stands at the scene's camera, the field of view is 70 and
        // CameraConfig is off. The old gazer's pointer rests 10 units ahead when it hits nothing.
        Assert.Equal(new Vector3(0, 1.6f, 0), h.Find("Player").transform.position);
        Assert.Equal(70f, Camera.main.fieldOfView);
        Assert.False(h.Find("CameraConfig").activeSelf);
        Assert.Equal(new Vector3(0, 0, 10), h.Find("OldGazer/Pointer").transform.localPosition);
    }
}
