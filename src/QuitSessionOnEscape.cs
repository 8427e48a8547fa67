/*
 * Leaves the current session for the hub scene, either from Escape (only when checkInput is set)
 * or by a direct call to ExitSession.
 */
using UnityEngine;

public class QuitSessionOnEscape : MonoBehaviour
{
    public bool checkInput;

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && checkInput)
        {
            ExitSession();
        }
    }

    public void ExitSession()
    {
        Object.FindObjectOfType<ScreenFader>();
        var SceneToLoad = "hub";
        // The scene name falls back to "hub" when the scene has no GeneralManager.
        var generalManager = Object.FindObjectOfType<GeneralManager>();
        if (generalManager != null)
        {
            SceneToLoad = generalManager.HubSceneName;
        }

        TorradorSceneManager.GetInstance().TransitionTo(SceneToLoad);
    }
}
