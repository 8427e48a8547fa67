// Stand-in for the Unity engine: Time, Input, PlayerPrefs, Application, Debug, Screen, Resources, Physics, LayerMask, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0, Mouse1, Mouse2
    }

    /// <summary>Input is what the host sets; a key's Down and Up each last one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.Mouse0, KeyCode.LeftControl } },
            { "Fire2", new[] { KeyCode.Mouse1, KeyCode.LeftAlt } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
            { "Cancel", new[] { KeyCode.Escape } },
        };

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// A button name with no entry gives no keys, so GetButtonDown and GetButtonUp return
        /// false; Unity throws an ArgumentException for a button that is not set up.
        /// </summary>
        private static KeyCode[] Button(string name) => buttons.TryGetValue(name, out var k) ? k : new KeyCode[0];
        public static bool GetButtonDown(string name) => Button(name).Any(down.Contains);
        public static bool GetButtonUp(string name) => Button(name).Any(up.Contains);

        /// <summary>
        /// Horizontal and Vertical come straight from held keys as -1, 0 or 1 with no smoothing,
        /// unlike Unity's gradual values, and an unknown axis gives 0 where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static float GetAxis(string name)
        {
            if (axes.TryGetValue(name, out var v)) return v;
            if (name == "Horizontal") return (held.Contains(KeyCode.RightArrow) || held.Contains(KeyCode.D) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) || held.Contains(KeyCode.A) ? 1 : 0);
            if (name == "Vertical") return (held.Contains(KeyCode.UpArrow) || held.Contains(KeyCode.W) ? 1 : 0) - (held.Contains(KeyCode.DownArrow) || held.Contains(KeyCode.S) ? 1 : 0);
            return 0;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each Set writes the whole file at once, whereas Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        internal static void Forget() => values = null;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        private static string persistentPath;
        public static string productName { get; internal set; } = "Product";
        public static string companyName { get; internal set; } = "Company";
        public static string version { get; internal set; } = "1.0";
        public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        /// <summary>
        /// Always LinuxPlayer here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying { get; internal set; } = true;
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                var p = persistentPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
            internal set => persistentPath = value;
        }

        public static void Quit() => Engine.quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        /// <summary>
        /// Break and DrawRay do nothing here; in Unity they pause the Editor and draw a line in the
        /// Scene view.
        /// </summary>
        public static void Break() { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static int sleepTimeout { get; set; } = -2;
        public static Resolution currentResolution { get; internal set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
    }

    /// <summary>Loads image files from a Resources folder under Application.dataPath.</summary>
    public static class Resources
    {
        /// <summary>
        /// Reads .png, .jpg and .jpeg files from disk as Texture2D in ordinal name order, and
        /// returns nothing for a type Texture2D cannot be assigned to; Unity loads imported assets
        /// of any type from the build's Resources folders.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Application.dataPath, "Resources", path);
            if (!Directory.Exists(dir) || !systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) return new Object[0];
            var result = new List<Object>();
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext != ".png" && ext != ".jpg" && ext != ".jpeg") continue;
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                if (tex.LoadImage(File.ReadAllBytes(file))) result.Add(tex);
            }
            return result.ToArray();
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Transform transform;
    }

    /// <summary>There is no physics here: a ray meets nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "LeftEye", "RightEye" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
