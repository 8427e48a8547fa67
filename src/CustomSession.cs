/*
 * Persists across scene loads and, after each load, hands its session file path to the scene's
 * SessionManager if both exist.
 */
using UnityEngine;

public class CustomSession : MonoBehaviour {

    public string sessionfile;

    private void OnEnable()
    {
        DontDestroyOnLoad(this);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        SessionManager sessionManager = FindObjectOfType<SessionManager>();

        if (sessionManager == null)
        {
            // Clearing the path when a scene lacks a SessionManager means a later scene that has
            // one won't reuse it.
            sessionfile = null;
        }

        if (sessionfile == null)
        {
            return;
        }
        sessionManager.initFromSessionFile(sessionfile);
    }
}
