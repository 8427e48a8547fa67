// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes built by the host's registered builders).
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        private readonly int sceneHandle;
        internal Scene(int handle) { sceneHandle = handle; }
        private Engine.SceneData Data => sceneHandle == 0 ? null : Engine.SceneByHandle(sceneHandle);
        public int handle => sceneHandle;
        public string name => Data?.name;
        public bool isLoaded => Data != null && Data.live;

        public GameObject[] GetRootGameObjects()
        {
            var data = Data;
            if (data == null || !data.live) throw new ArgumentException("The scene is not loaded.");
            return Engine.objects.Where(g => !g.destroyed && g.sceneData == data && g.transform.parentTransform == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.sceneHandle == b.sceneHandle;
        public static bool operator !=(Scene a, Scene b) => a.sceneHandle != b.sceneHandle;
        public override bool Equals(object o) => o is Scene s && s.sceneHandle == sceneHandle;
        public override int GetHashCode() => sceneHandle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode, true);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode, false);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.QueueUnload(Engine.scenes.FirstOrDefault(s => s.name == sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.QueueUnload(Engine.SceneByHandle(scene.handle));

        public static Scene GetSceneByName(string name)
        {
            var s = Engine.scenes.FirstOrDefault(x => x.name == name);
            return s == null ? default : new Scene(s.handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            var data = Engine.SceneByHandle(scene.handle);
            if (data == null || !data.live || data == Engine.ddolScene || data == Engine.assetScene) throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            Engine.activeScene = data;
            return true;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            foreach (var d in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                Engine.Invoke(() => ((UnityAction<Scene, LoadSceneMode>)d)(scene, mode));
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            foreach (var d in sceneUnloaded?.GetInvocationList() ?? new Delegate[0])
                Engine.Invoke(() => ((UnityAction<Scene>)d)(scene));
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
