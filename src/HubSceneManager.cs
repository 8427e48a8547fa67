/*
 * Moves the player between scenes through TorradorSceneManager and logs a "LoadSession" tracking
 * event for each move. A custom session reuses any CustomSession already in the scene or creates
 * one, then hands it the session file name before the transition. LoadSceneAsync loads a scene in
 * the background with activation held back, hides the spinner, then lets the scene activate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UIWidgets;
using System.Collections;
using System.Collections.Generic;

/**
 * Handles the switches from each scene in the Hub universe to any other scene.
 */
public class HubSceneManager : MonoBehaviour
{
    [SerializeField]
    private ScreenFader screenFader;

    [SerializeField]
    private string scenerySceneName;

    public void Start()
    {
    }

    public void LoadPlayer(string sessionName)
    {
        LoadPlayerInternal(sessionName);
    }

    private void LoadPlayerInternal(string sessionName)
    {
        // The same CustomSession object is reused, so only its sessionfile changes from one call
        // to the next.
        CustomSession sess = FindObjectOfType<CustomSession>();
        if (sess == null)
        {
            GameObject sessionObject = new GameObject();
            sessionObject.AddComponent<CustomSession>();
            sess = sessionObject.GetComponent<CustomSession>();
        }
        sess.sessionfile = sessionName;

        // Custom sessions are logged under the fixed name "CustomSession" rather than the session
        // file name.
        TrackingManager.TrackEvent("LoadSession", new Dictionary<string, object>
        {
            {"scene", "CustomSession"}
        });
        TorradorSceneManager.GetInstance().TransitionTo("SessionPlayer");
    }

    public void LoadSession(string scene)
    {
        LoadSessionInternal(scene);
    }

    public void LoadSessionInternal(string scene)
    {
        screenFader.ShowLoadingSpinner();

        TrackingManager.TrackEvent("LoadSession", new Dictionary<string, object>
        {
            {"scene", scene}
        });
        TorradorSceneManager.GetInstance().TransitionTo(scene);
    }

    /// <summary>
    /// Coroutine: it waits 1.5 s before loading, and another 0.5 s after hiding the spinner, before
    /// the scene may activate.
    /// </summary>
    public static IEnumerator LoadSceneAsync(string scene, ScreenFader screenFader)
    {
        yield return new WaitForSeconds(1.5f);
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;

        Debug.Log("waiting for progress>89%");
        // Unity holds progress at 0.9 while allowSceneActivation is false, so this loop ends once
        // the scene is fully loaded but not yet shown.
        while (async.progress < 0.89f)
        {
            yield return null;
        }
        Debug.Log("progress>89% reached");
        if (screenFader != null)
        {
            screenFader.HideLoadingSpinner();
            yield return new WaitForSeconds(0.5f);
        }
        async.allowSceneActivation = true;
        Debug.Log("done!");
    }

    public void QuitToDesktop()
    {
        TorradorSceneManager.GetInstance().ShutDown();
    }
}
