// Stand-in for the Unity engine: the runtime core (object registry, scenes, message calls, frame loop, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class SceneData
        {
            internal int handle;
            internal string name;
            internal bool live;
        }

        internal class Invocation
        {
            internal MonoBehaviour target;
            internal string method;
            internal float time;
        }

        internal class SceneOp
        {
            internal AsyncOperation op;
            internal string name;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal bool immediate;
        }

        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<SceneOp> sceneOps = new List<SceneOp>();
        internal static SceneData ddolScene, assetScene, activeScene, buildingScene;
        internal static Action<MonoBehaviour, float[]> audioSink;
        internal static bool quitRequested;
        private static int suspended, nextHandle;
        private static float fixedAccumulator;

        static Engine() => Reset();

        /// <summary>Destroys what is left of the last run (its scripts get OnDisable and OnDestroy), then starts afresh.</summary>
        internal static void Reset()
        {
            if (objects != null)
                foreach (var root in objects.Where(g => !g.destroyed && g.transform.parentTransform == null).ToList()) DestroyNow(root);
            objects = new List<GameObject>();
            behaviours = new List<Behaviour>();
            scenes = new List<SceneData>();
            pendingDestroy = new List<Object>();
            coroutines = new List<Coroutine>();
            invokes = new List<Invocation>();
            sceneOps = new List<SceneOp>();
            ddolScene = NewScene("DontDestroyOnLoad", true);
            assetScene = NewScene(null, false);
            activeScene = buildingScene = null;
            audioSink = null;
            quitRequested = false;
            suspended = 0;
            fixedAccumulator = 0;
        }

        // ---------- registry ----------

        internal static SceneData SceneForNewObjects()
        {
            if (buildingScene != null) return buildingScene;
            if (activeScene == null)
            {
                activeScene = NewScene("Untitled", true);
                scenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static void Register(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            objects.Add(go);
        }

        internal static void AttachNew(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (c is Behaviour b) behaviours.Add(b);
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            var old = go.transform;
            t.owner = go;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentTransform = old.parentTransform;
            t.children.AddRange(old.children);
            foreach (var c in t.children) c.parentTransform = t;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
            go.components[0] = t;
            old.destroyed = true;
        }

        internal static Component CreateComponent(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var c = (Component)(ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type));
            InitSerializedFields(c, 0);
            return c;
        }

        /// <summary>Gives serialized fields the values Unity's serializer gives them: no null strings, lists, arrays, events or serializable classes.</summary>
        private static void InitSerializedFields(object target, int depth)
        {
            for (var t = target.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) value = Activator.CreateInstance(ft);
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft)
                             && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && IsScriptType(ft))
                    {
                        value = Activator.CreateInstance(ft);
                        InitSerializedFields(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && g.sceneData != null && g.sceneData.live).ToList();

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void Reparent(Transform t, Transform newParent)
        {
            t.parentTransform?.children.Remove(t);
            t.parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(t);
                if (newParent.gameObject.sceneData != t.gameObject.sceneData) MoveToScene(t.gameObject, newParent.gameObject.sceneData);
            }
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform c in go.transform) MoveToScene(c.gameObject, scene);
            if (go.transform.parentTransform == null) UpdateActivation(go);
        }

        // ---------- activation and messages ----------

        internal static void Suspend() => suspended++;

        internal static void Resume(IEnumerable<GameObject> roots)
        {
            if (--suspended > 0) return;
            foreach (var root in (roots ?? LiveObjects().Where(g => g.transform.parentTransform == null)).ToList()) UpdateActivation(root);
        }

        internal static void UpdateActivation(GameObject go, bool recurse = true)
        {
            if (suspended > 0 || go.destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                bool goActive = go.activeInHierarchy;
                if (goActive && !b.awoken && b is MonoBehaviour)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                bool should = go.activeInHierarchy && b.enabledValue && !b.destroyed;
                if (should && !b.enabledState)
                {
                    b.enabledState = true;
                    Call(b, "OnEnable");
                }
                else if (!should && b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                    if (!go.activeInHierarchy) (b as MonoBehaviour)?.StopAllCoroutines();
                }
            }
            if (recurse)
                foreach (var child in go.transform.children.ToArray()) UpdateActivation(child.gameObject);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount = 0)
        {
            var key = (type, name + "/" + parameterCount);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameterCount);
            methodCache[key] = m;
            return m;
        }

        internal static void Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m != null) Invoke(() => m.Invoke(target, args));
        }

        /// <summary>Runs script code as Unity does: an exception is logged and the frame goes on.</summary>
        internal static void Invoke(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        // ---------- frame ----------

        internal static void Step(float dt)
        {
            Time.deltaTime = Time.unscaledDeltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            ProcessSceneOps();
            RunStarts();
            XR.InputTracking.MoveCameras();
            fixedAccumulator += dt;
            // There is no cap on catch-up steps here, unlike Unity's Time.maximumDeltaTime, so one
            // long dt runs FixedUpdate about dt / fixedDeltaTime times.
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            foreach (var c in coroutines.ToArray()) c.Tick();
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!Object.Alive(inv.target)) continue;
                if (FindMethod(inv.target.GetType(), inv.method) == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.target, inv.method);
            }
            DG.Tweening.DOTween.UpdateAll(dt);
            Broadcast("LateUpdate");
            AudioPass(dt);
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = behaviours.Where(b => b.enabledState && !b.started && !b.destroyed && b is MonoBehaviour).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b.started || !b.enabledState || b.destroyed) continue;
                    b.started = true;
                    // An IEnumerator Start is invoked here but its returned enumerator is dropped,
                    // so its body never runs; Unity starts it as a coroutine.
                    Call(b, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.enabledState && b.started && !b.destroyed && FindMethod(b.GetType(), message) != null) Call(b, message);
        }

        private static void AudioPass(float dt)
        {
            // Unity calls OnAudioFilterRead on the audio thread in small DSP buffers. Here it is
            // called on the main thread once per frame, with the frame's whole span at 48000 Hz
            // and 2 interleaved channels. For example, dt 1/60 gives 800 frames, a 1600-float
            // buffer.
            int frames = (int)Math.Round(dt * 48000);
            if (frames <= 0) return;
            foreach (var b in behaviours.ToArray())
            {
                if (!b.enabledState || b.destroyed || FindMethod(b.GetType(), "OnAudioFilterRead", 2) == null) continue;
                var data = new float[frames * 2];
                Call(b, "OnAudioFilterRead", data, 2);
                var sink = audioSink;
                if (sink != null) Invoke(() => sink((MonoBehaviour)b, data));
            }
        }

        // ---------- destruction ----------

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var subtree = new List<GameObject>();
                Collect(go, subtree);
                foreach (var g in subtree)
                    foreach (var b in g.components.OfType<Behaviour>().ToArray())
                        if (b.enabledState) { b.enabledState = false; Call(b, "OnDisable"); }
                foreach (var g in subtree)
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                        if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                foreach (var g in subtree) Forget(g);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.enabledState) { b.enabledState = false; Call(b, "OnDisable"); }
                    if (b.awoken && b is MonoBehaviour) Call(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.owner.components.Remove(c);
                ForgetComponent(c);
            }
            else obj.destroyed = true;
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.children.ToArray()) Collect(c.gameObject, list);
        }

        private static void Forget(GameObject go)
        {
            foreach (var c in go.components) ForgetComponent(c);
            foreach (var b in go.components.OfType<Behaviour>()) behaviours.Remove(b);
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void ForgetComponent(Component c)
        {
            c.destroyed = true;
            (c as MonoBehaviour)?.StopAllCoroutines();
            invokes.RemoveAll(i => i.target == (object)c);
        }

        // ---------- scenes ----------

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool immediate)
        {
            if (name == null || !sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            sceneOps.Add(new SceneOp { op = op, name = name, mode = mode, immediate = immediate });
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            if (scene == null || !scene.live || scene == ddolScene)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            sceneOps.Add(new SceneOp { op = op, unload = scene });
            return op;
        }

        private static void ProcessSceneOps()
        {
            if (sceneOps.Count == 0) return;
            var o = sceneOps[0];
            if (o.unload != null)
            {
                sceneOps.RemoveAt(0);
                Unload(o.unload);
                o.op.Finish();
                return;
            }
            if (o.op.progress < 0.9f)
            {
                o.op.progress = 0.9f;
                if (!o.immediate) return;
            }
            if (!o.op.allowSceneActivation) return;
            sceneOps.RemoveAt(0);
            if (o.mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToList()) Unload(s);
            var scene = NewScene(o.name, true);
            scenes.Add(scene);
            if (o.mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
            buildingScene = scene;
            Suspend();
            try { Invoke(sceneBuilders[o.name]); }
            finally
            {
                buildingScene = null;
                Resume(null);
            }
            o.op.Finish();
            SceneManager.RaiseLoaded(new Scene(scene.handle), o.mode);
        }

        private static void Unload(SceneData scene)
        {
            if (!scene.live) return;
            foreach (var root in objects.Where(g => g.sceneData == scene && g.transform.parentTransform == null).ToList()) DestroyNow(root);
            scene.live = false;
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(scene.handle));
        }

        private static readonly Dictionary<int, SceneData> knownScenes = new Dictionary<int, SceneData>();

        internal static SceneData NewScene(string name, bool live)
        {
            var s = new SceneData { handle = ++nextHandle, name = name, live = live };
            knownScenes[s.handle] = s;
            return s;
        }

        internal static SceneData SceneByHandle(int handle) => knownScenes.TryGetValue(handle, out var s) ? s : null;

        // ---------- cloning ----------

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Non-scene objects get a shallow memberwise copy in this stub; Unity rebuilds them
            // from their serialized data, so lists and serializable classes inside are shared here
            // but separate in Unity.
            if (!(original is GameObject) && !(original is Component))
                return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Suspend();
            GameObject root;
            try
            {
                var scene = parent != null ? parent.gameObject.sceneData : SceneForNewObjects();
                root = CloneTree(srcRoot, map, scene);
                root.name = srcRoot.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map, 0);
                if (parent != null) Reparent(root.transform, parent);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { Resume(Array.Empty<GameObject>()); }
            UpdateActivation(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, SceneData scene)
        {
            var go = new GameObject(bare: true) { name = src.name, tag = src.tag, layer = src.layer, activeSelfValue = src.activeSelfValue };
            go.hideFlags = src.hideFlags;
            map[src] = go;
            Register(go, scene);
            foreach (var c in src.components)
            {
                // Every field is copied here, serialized or not; Unity copies only serialized
                // fields and leaves the rest as the constructor and field initializers set them.
                var copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                copy.instanceId = Object.NewId();
                if (copy is Behaviour b) { b.awoken = b.started = b.enabledState = false; }
                if (copy is Transform t)
                {
                    typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, new List<Transform>());
                    t.parentTransform = null;
                }
                map[c] = copy;
                AttachNew(go, copy);
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map, scene);
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        private static void RemapFields(object target, Dictionary<object, object> map, int depth)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.FieldType.IsPrimitive) continue;
                    var v = f.GetValue(target);
                    var r = Remap(v, map, depth);
                    if (!ReferenceEquals(v, r)) f.SetValue(target, r);
                }
        }

        internal static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object) return v;
            if (depth > 8) return v;
            if (v is UnityEventBase ev) return ev.CloneRemapped(map);
            if (v is Delegate d) return RemapDelegate(d, map, depth);
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(Remap(item, map, depth + 1));
                return list;
            }
            if (type.IsClass && (type.IsSerializable || type.IsDefined(typeof(CompilerGeneratedAttribute))) && IsScriptType(type))
            {
                var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                map[v] = copy;
                RemapFields(copy, map, depth + 1);
                return copy;
            }
            return v;
        }

        private static bool IsScriptType(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return !n.StartsWith("System") && !n.StartsWith("Microsoft") && n != "mscorlib" && n != "netstandard";
        }

        internal static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map, int depth)
        {
            var parts = d.GetInvocationList();
            var result = new List<Delegate>();
            foreach (var p in parts)
            {
                var target = p.Target;
                var newTarget = target == null ? null : Remap(target, map, depth + 1);
                result.Add(ReferenceEquals(newTarget, target) ? p : Delegate.CreateDelegate(p.GetType(), newTarget, p.Method));
            }
            return Delegate.Combine(result.ToArray());
        }
    }
}
