using UnityEngine;
using UnityEngine.SceneManagement;
using UIWidgets;

/**
 * Alwys shows the warning message if this is the first time this session. On subsequent
 * calls the settings screen with a back button is shown instead.
 */
public class HealthInfoRoot : MonoBehaviour
{

    [SerializeField]
    private GameObject BackButton;

    [SerializeField]
    private GameObject OkButton;

    public float DelayForOkButton = 5f;

    // Use this for initialization
    void Start()
    {
        // A scene's fresh copy of GeneralManager lives until the end of this frame, so every copy is
        // asked and told. The first visit shows the warning with a locked OK button. Later visits show
        // the settings view with Back.
        GeneralManager[] managers = FindObjectsOfType<GeneralManager>();
        if (System.Array.Exists(managers, manager => manager.HasShownWarningThisSession)) {
            SetupScreenForSettings();
        } else {
            SetupScreenForWarningSplash();
        }
        // Set after choosing the layout, so only the first Start of a session sees false.
        foreach (GeneralManager manager in managers) manager.HasShownWarningThisSession = true;
    }

    private void SetupScreenForSettings() {
        BackButton.SetActive(true);
        OkButton.SetActive(false);
    }

    private void SetupScreenForWarningSplash() {
        BackButton.SetActive(false);
        OkButton.SetActive(true);
        // The OK button stays visible but disabled, so the warning cannot be skipped straight
        // away.
        OkButton.GetComponent<VrUGuiButton>().IsDisabled = true;
        // Called by method name through Invoke, so renaming EnableOkButton silently breaks the
        // unlock. A delay of 0 or less unlocks on the next frame.
        Invoke("EnableOkButton", DelayForOkButton);
    }

    private void EnableOkButton() {
        OkButton.GetComponent<VrUGuiButton>().IsDisabled = false;
    }

}
