// Stand-in for the Unity engine: the host's side (settings, scenes, frames, input, devices, dialog answers).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace UnityEngine
{
    /// <summary>What the program that runs the scripts does in Unity's place.</summary>
    public static class EngineHost
    {
        internal static readonly Queue<string[]> dialogAnswers = new Queue<string[]>();

        /// <summary>A fresh engine: no objects, scenes, tweens, input or devices; prefs read from the given folder.</summary>
        public static void Reset(string persistentDataPath = null, string dataPath = null)
        {
            Engine.Reset();
            DG.Tweening.DOTween.Clear();
            SceneManager.ClearHandlers();
            Input.Clear();
            InputTracking.Clear();
            XRSettings.enabled = XRSettings.isDeviceActive = XRDevice.isPresent = false;
            XRSettings.loadedDeviceName = XRDevice.model = "";
            XRSettings.supportedDevices = new string[0];
            XRSettings.eyeTextureResolutionScale = XRSettings.renderViewportScale = 1f;
            XRDevice.refreshRate = 0;
            SetScreen(1920, 1080, 60);
            Time.time = 0;
            Time.frameCount = 0;
            Application.persistentDataPath = persistentDataPath;
            if (dataPath != null) Application.dataPath = dataPath;
            Application.targetFrameRate = -1;
            Application.isPlaying = true;
            PlayerPrefs.Forget();
            dialogAnswers.Clear();
            Engine.sceneBuilders.Clear();
            RealTime = false;
        }

        public static void Configure(string productName, string version, string companyName)
        {
            Application.productName = productName;
            Application.version = version;
            Application.companyName = companyName;
        }

        public static void RegisterScene(string name, Action build) => Engine.sceneBuilders[name] = build;

        /// <summary>Makes a root object an asset, as a prefab is: in no scene, found by nothing, sent no messages.</summary>
        public static T Prefab<T>(T obj) where T : Object
        {
            var go = obj as GameObject ?? (obj as Component).gameObject;
            Engine.MoveToScene(go, Engine.assetScene);
            return obj;
        }

        /// <summary>An object by its path from a scene root, active or not; a step NAME[N] takes the N-th object of that name.</summary>
        public static GameObject FindAny(string path) =>
            Find(Engine.LiveObjects().Where(g => g.transform.parentTransform == null).Select(g => g.transform), path.Trim('/').Split('/'), 0)?.gameObject;

        private static Transform Find(IEnumerable<Transform> candidates, string[] steps, int i)
        {
            var step = Regex.Match(steps[i], @"^(.*)\[(\d+)\]$");
            var named = candidates.Where(t => Object.Alive(t) && t.name == (step.Success ? step.Groups[1].Value : steps[i]));
            if (step.Success) named = named.Skip(int.Parse(step.Groups[2].Value) - 1).Take(1);
            foreach (var t in named)
            {
                var found = i == steps.Length - 1 ? t : Find(t.children, steps, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        public static void Step(float dt = 1f / 60f) => Engine.Step(dt);

        /// <summary>Frames of dt for that long; in real time each frame waits for the clock.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            var clock = Stopwatch.StartNew();
            for (float t = 0; t < seconds - dt / 2 && !QuitRequested; t += dt)
            {
                Engine.Step(dt);
                var ahead = TimeSpan.FromSeconds(t + dt) - clock.Elapsed;
                if (RealTime && ahead > TimeSpan.Zero) Thread.Sleep(ahead);
            }
        }

        /// <summary>Run paces its frames to the clock, as the engine does; Reset turns it off.</summary>
        public static bool RealTime { get; set; }

        public static bool QuitRequested => Engine.quitRequested;

        /// <summary>Play mode (true) or the editor outside it (false), as Application.isPlaying reports.</summary>
        public static bool Playing { set => Application.isPlaying = value; }

        public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
        public static void KeyUp(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;

        /// <summary>Every buffer the audio pass fills, with the behaviour that filled it.</summary>
        public static Action<MonoBehaviour, float[]> AudioSink { set => Engine.audioSink = value; }

        /// <summary>The next native file dialog answers with these paths; none means canceled.</summary>
        public static void AnswerFileDialog(params string[] paths) => dialogAnswers.Enqueue(paths);

        internal static string[] NextDialogAnswer() => dialogAnswers.Count > 0 ? dialogAnswers.Dequeue() : new string[0];

        /// <summary>A headset: XR enabled with that device loaded.</summary>
        public static void SetHeadset(string deviceName, string model, float refreshRate)
        {
            XRSettings.supportedDevices = new[] { deviceName };
            XRSettings.loadedDeviceName = deviceName;
            XRSettings.enabled = XRSettings.isDeviceActive = XRDevice.isPresent = true;
            XRDevice.model = model;
            XRDevice.refreshRate = refreshRate;
        }

        /// <summary>Sets a tracked node's state; a new node raises nodeAdded, a change of tracking raises trackingAcquired or trackingLost.</summary>
        public static void SetNode(XRNode node, bool tracked, Vector3 position, Quaternion rotation)
        {
            var state = new XRNodeState { nodeType = node, tracked = tracked, position = position, rotation = rotation };
            int i = InputTracking.states.FindIndex(s => s.nodeType == node);
            if (i < 0)
            {
                InputTracking.states.Add(state);
                InputTracking.Raise("added", state);
                return;
            }
            bool wasTracked = InputTracking.states[i].tracked;
            InputTracking.states[i] = state;
            if (wasTracked != tracked) InputTracking.Raise(tracked ? "acquired" : "lost", state);
        }

        public static void SetScreen(int width, int height, int refreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.currentResolution = new Resolution { width = width, height = height, refreshRate = refreshRate };
        }
    }
}
