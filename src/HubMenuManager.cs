using UnityEngine;
using UnityEngine.SceneManagement;
using UIWidgets;

/**
 * Decides on which menu to show: if the warning was not shown this session and the player did not
 * check the "Do not show this anymore" checkbox, the health info sub menu is shown. Otherwise the
 * main menu is shown.
 */
public class HubMenuManager : MonoBehaviour
{
    [SerializeField]
    private GameObject MainMenuRoot;

    [SerializeField]
    private GameObject HealthInfoMenuRoot;

    // Use this for initialization
    void Start()
    {
        // All menus start hidden so that exactly one root is active afterwards, whatever state the
        // scene was saved in.
        DisableAllChildMenuRoots();
        // The warning appears only if it was not shown this session and the preference is greater
        // than 0. A missing preference defaults to 1, which shows it.
        if (
            // A scene's fresh copy of GeneralManager lives until the end of this frame, so any copy may
            // hold the flag.
            !System.Array.Exists(FindObjectsOfType<GeneralManager>(), manager => manager.HasShownWarningThisSession)
            && PlayerPrefs.GetInt(SettingsUiManager.startWithWarningPrefString, 1) > 0
        )
        {
            ShowHealthWarning();
        }
        else
        {
            ShowMainMenu();
        }

        // Throws if no TorradorVrManager is in the scene. Staredown is optional and only re-enabled
        // when found.
        FindObjectOfType<TorradorVrManager>().ShowControllers(true);
        Staredown staredown = FindObjectOfType<Staredown>();
        if (staredown != null) {
            staredown.gameObject.SetActive(true);
        }
    }

    private void ShowMainMenu() {
        MainMenuRoot.SetActive(true);
    }

    private void ShowHealthWarning() {
        HealthInfoMenuRoot.SetActive(true);
    }

    private void DisableAllChildMenuRoots()
    {
        Transform tf = transform;
        for (int i=0;i<tf.childCount;i++) {
            Transform childTf = tf.GetChild(i);
            // Matched by child name, so a menu root must contain "MenuRoot" in its name to be
            // hidden. Only direct children are checked.
            if (childTf.name.Contains("MenuRoot")) {
                childTf.gameObject.SetActive(false);
            }
        }
    }
}
