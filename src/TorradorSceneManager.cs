/*
 * Runs additive scene transitions behind a fading overlay and destroys the previous scene's
 * tracked objects before each new load. TransitionTo records the target scene. On the very first
 * call it loads straight away; later calls fade in the loading and blackness canvas groups, unload
 * the current scene when that fade completes, and let the sceneUnloaded handler start the additive
 * load. The sceneLoaded handler makes the new scene current and active, records its GameObjects as
 * weak references, configures the camera and fades the overlay back out. ShutDown fades in a quit
 * overlay and then quits the application.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TorradorSceneManager : MonoBehaviour
{
    /// <summary>
    /// Searches the loaded scenes on every call instead of caching, and returns null when no
    /// manager exists.
    /// </summary>
    public static TorradorSceneManager GetInstance()
    {
        return FindObjectOfType<TorradorSceneManager>();
    }

    [SerializeField]
    private float LoadingFadeInTime = 0.25f;

    [SerializeField]
    private float LoadingFadeOutTime = 0.25f;

    [SerializeField]
    private CanvasGroup LoadingCanvasGroup;

    [SerializeField]
    private CanvasGroup QuittingCanvasGroup;

    [SerializeField]
    private CanvasGroup BlacknessCanvasGroup;

    /// <summary>
    /// Stays null until the first load completes, and TransitionTo uses that to decide whether to
    /// fade first.
    /// </summary>
    private string currentScene;
    private string nextScene;
    /// <summary>
    /// Set true by TransitionTo; nothing shown sets it back to false.
    /// </summary>
    private bool sceneProgression;

    [SerializeField]
    private GameObject _playerObject;

    /// <summary>
    /// Hidden at start and shown again after each scene load.
    /// </summary>
    private Staredown GazerObject;
        

    private void Start()
    {
        DOTween.Init();

		// These handlers are subscribed before TransitionTo("splash"), so the first load's
		// sceneLoaded event already reaches SceneManagerOnSceneLoaded.
		SceneManager.sceneUnloaded += SceneManagerOnSceneUnloaded;
		SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
        GazerObject = FindObjectOfType<Staredown>();

		FindObjectOfType<TorradorVrManager>().ShowControllers(false);
        if (GazerObject == null)
        {
            GazerObject = FindObjectOfType<Staredown>();
        }

        if (GazerObject != null)
        { 
            GazerObject.SetActive(false); 
        }

        // currentScene is still null here, so the splash scene loads at once with no fade.
        TransitionTo("splash");

        if (_playerObject == null)
        {
            Debug.LogError("player object not Set");
            Debug.Break();

        }
    }

    /// <summary>
    /// Example: with currentScene "splash", TransitionTo("menu") fades in, unloads splash when the
    /// fade completes, the unload event loads menu additively, and the load event sets currentScene
    /// to "menu".
    /// </summary>
    public void TransitionTo(string sceneName)
    {
        nextScene = sceneName;
        sceneProgression = true;
        if (!string.IsNullOrEmpty(currentScene))
        {
            FadeInLoadingScreen();
        }
        else
        {
            LoadNextScene();
        }

        // Controllers are hidden and quality is reset right away, before the new scene has
        // finished loading.
        TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();
        vrManager.ShowControllers(false);
        vrManager.resetQuality();
    }

    public void AddDecorativeScene(string scenerySceneName)
    {

    }

    #region Fade Functions
    private void FadeInLoadingScreen()
    {
        LoadingCanvasGroup.gameObject.SetActive(true);
        BlacknessCanvasGroup.gameObject.SetActive(true);

        // Only the loading tween carries the completion callback; both tweens use the same
        // duration, so the blackness is fully opaque at the same moment.
        DOTween.To(() => LoadingCanvasGroup.alpha, (float alpha) => LoadingCanvasGroup.alpha = alpha, 1f, LoadingFadeInTime).OnComplete(OnFadeLoadingInCompleted);
        DOTween.To(() => BlacknessCanvasGroup.alpha, (float alpha) => BlacknessCanvasGroup.alpha = alpha, 1f, LoadingFadeInTime);
    }

    //just before unload happens, so we are blacked out
    private void OnFadeLoadingInCompleted()
    {
        if (sceneProgression)
        {
            // The unload raises SceneManagerOnSceneUnloaded, which continues the chain.
            SceneManager.UnloadSceneAsync(currentScene);
        }
    }

    //just after unload, so we are doing load now
    private void SceneManagerOnSceneUnloaded(Scene scene)
    {
        // Runs for every scene unload that SceneManager reports, not only the one started above.
        LoadNextScene();
    }

    private void LoadNextScene()
    {
        if (sceneProgression)
        {
            // The tracked list is emptied here, before the load, so AddAllNewSceneObjects refills
            // it only with the new scene's objects.
            CleanupRogueObjects();
            SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Records the scene's GameObjects so CleanupRogueObjects destroys them before the next load.
    /// </summary>
    private void AddAllNewSceneObjects(string sceneName)
    {
        foreach (var sceneObject in FindSceneObjects(sceneName))
        {
            SceneObjects.Add(new WeakReference(sceneObject));
        }

    }

    private List<GameObject> FindSceneObjects(string sceneName)
    {
        List<GameObject> foundSceneObjects = new List<GameObject>();

        // Checks active GameObjects in all loaded scenes and keeps those whose scene name matches,
        // so children are collected as well as roots.
        foreach (var SceneObject in FindObjectsOfType(typeof(GameObject)))
        {
            if (((GameObject)SceneObject).scene.name.Equals(sceneName))
            {
                foundSceneObjects.Add((GameObject) SceneObject);
            }
        }

        return foundSceneObjects;
    }
   
    //just after load, we need to get rid of canvas
    private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!sceneProgression)
        {
            return;
        }

        // Once nextScene is promoted here, the next TransitionTo sees a non-empty currentScene and
        // fades out before unloading.
        currentScene = nextScene;
        nextScene = "";

        if (GazerObject != null)
        {
            GazerObject.gameObject.SetActive(true);
            GazerObject.SetActive(true);    
        }


        var loadedScene = SceneManager.GetSceneByName(currentScene);
        var rootSceneObjects = loadedScene.GetRootGameObjects();

        AddAllNewSceneObjects(currentScene);
        

        // Making it the active scene means GameObjects created afterwards are placed in the new
        // scene.
        SceneManager.SetActiveScene(loadedScene);

        ManageCameraUpdate();
        
        FadeOutLoadingScreen();

        FindObjectOfType<TorradorVrManager>().resetQuality();

        

    }

    /// <summary>
    /// Expects exactly one TorradorCameraConfig. With none, the camera is left alone; with more
    /// than one, it warns, pauses the editor and skips setup. After setup, screen-space-camera
    /// canvases are pointed at Camera.main.
    /// </summary>
    private void ManageCameraUpdate()
    {
        TorradorCameraConfig[] cameraConfigs = FindObjectsOfType<TorradorCameraConfig>();
        if (cameraConfigs.Length == 0)
        {
            return;
        }
        else if (cameraConfigs.Length > 1)
        {
            Debug.LogWarning("More than one CameraConfig!");
            Debug.Break();
            return;
        }

        cameraConfigs[0].SetupCamera();

        var canvases = FindObjectsOfType<Canvas>();
        foreach (var canvas in canvases)
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                canvas.worldCamera = Camera.main;
            }
        }

    }

    private void FadeOutLoadingScreen()
    {
        DOTween.To(() => LoadingCanvasGroup.alpha, (float alpha) => LoadingCanvasGroup.alpha = alpha, 0f, LoadingFadeOutTime).OnComplete(OnLoadingScreenGone);
        DOTween.To(() => BlacknessCanvasGroup.alpha, (float alpha) => BlacknessCanvasGroup.alpha = alpha, 0f, LoadingFadeOutTime);
    }

    private void OnLoadingScreenGone()
    {
        // The overlay objects are deactivated only after their alpha reaches zero, so
        // FadeInLoadingScreen reactivates them first.
        LoadingCanvasGroup.gameObject.SetActive(false);
        BlacknessCanvasGroup.gameObject.SetActive(false);
    }
        
    #endregion 

    #region Keeping track of rogue GameObjects

    private List<WeakReference> SceneObjects = new List<WeakReference>();

    private void CleanupRogueObjects()
    {
        int count = 0;
        // Destroys each target that is still referenced and counts it for the log, then clears the
        // list no matter how many entries were alive.
        for (var i = 0; i < SceneObjects.Count; i++)
        {
            if (SceneObjects[i].IsAlive)
            {
                Destroy(SceneObjects[i].Target as Object);
                count++;
            }
        }
        SceneObjects.Clear();
        Debug.Log("cleaned up " + count +" 'rogue' objects");
    }

    /// <summary>
    /// Objects created through this method join the scene's tracked objects and are destroyed at
    /// the next transition.
    /// </summary>
    public GameObject InstantiateSceneObject(GameObject original, Vector3 position, Quaternion rotation)
    {
        var instantiateObj = Instantiate<GameObject>(original, position, rotation);
        SceneObjects.Add(new WeakReference(instantiateObj));
        return instantiateObj;
    }

    public void ShutDown()
    {
        BlacknessCanvasGroup.gameObject.SetActive(true);
        // Reuses LoadingFadeOutTime, and only the blackness object is activated here, not the
        // quitting one.
        DOTween.To(() => QuittingCanvasGroup.alpha, (float alpha) => QuittingCanvasGroup.alpha = alpha, 1f, LoadingFadeOutTime).OnComplete(OnQuitFadeOut);
        DOTween.To(() => BlacknessCanvasGroup.alpha, (float alpha) => BlacknessCanvasGroup.alpha = alpha, 1f, LoadingFadeOutTime);
    }

    private static void OnQuitFadeOut()
    {
        Application.Quit();
    }

    #endregion

    public GameObject GetPlayer()
    {
        return _playerObject;
    }
    
}
