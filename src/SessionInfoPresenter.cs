/*
 * Shows details of one session in the hub and sends the user's choices onward. SetInfo fills the
 * texts and icon from a SessionDescriptor. For library sessions, it also reads the stored session
 * file to list the features it contains. Three toggles set override flags on the scene's
 * GeneralManager. The play button hands the filename to HubSceneManager, and the delete button
 * passes the descriptor to a SessionDeleteInfoPresenter.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionInfoPresenter : MonoBehaviour
{
    public HubSceneManager HubScenManager;

    [SerializeField] private GameObject deleteButton;

    [SerializeField] private TextMeshProUGUI titleText;

    [SerializeField] private TextMeshProUGUI descriptionText;

    [SerializeField] private Image iconImage;

    [SerializeField] private TextMeshProUGUI featuresText;

    [SerializeField] private TextMeshProUGUI lengthText;

    private GameObject toggleOverrideGameObject;

    private GameObject toggleLoopGameObject;

    private GameObject toggleNoMenuGameObject;

    private VrUGuiToggle toggleOverride;

    private VrUGuiToggle toggleLoop;

    private VrUGuiToggle toggleNoMenu;

    private string filename;

    private bool isStandAloneScene;

    private SessionContainer.SessionDescriptor session;

    /// <summary>
    /// The toggles are found by child names under "CustomSettings", so SetInfo and the update
    /// methods need OnEnable to have run first.
    /// </summary>
    public void OnEnable()
    {
        var toggles = transform.Find("CustomSettings");
        toggleOverrideGameObject = toggles.Find("Toggle_Override").gameObject;
        toggleLoopGameObject = toggles.Find("Toggle_Loop").gameObject;
        toggleNoMenuGameObject = toggles.Find("Toggle_NoMenu").gameObject;

        toggleOverride = toggleOverrideGameObject.GetComponentInChildren<VrUGuiToggle>();
        toggleLoop = toggleLoopGameObject.GetComponentInChildren<VrUGuiToggle>();
        toggleNoMenu = toggleNoMenuGameObject.GetComponentInChildren<VrUGuiToggle>();
    }

    public void SetInfo(SessionContainer.SessionDescriptor info)
    {
        // session must be stored before CreateFeaturesText, which reads it.
        session = info;
        titleText.text = info.Title;
        descriptionText.text = info.Description;
        iconImage.sprite = info.Icon;
        filename = info.filename;
        isStandAloneScene = info.isStandAloneScene;

        lengthText.text = info.getLengthFormatted();
        featuresText.text = CreateFeaturesText();
        deleteButton.SetActive(!isStandAloneScene);
        // All toggles are reset to off for each session. Loop and no-menu stay hidden until the
        // override toggle is turned on, and the reset is pushed to GeneralManager so overrides
        // from the previous session do not carry over.
        toggleOverride.IsOn = false;
        toggleLoop.IsOn = false;
        toggleNoMenu.IsOn = false;
        toggleOverrideGameObject.SetActive(!isStandAloneScene);
        toggleLoopGameObject.SetActive(false);
        toggleNoMenuGameObject.SetActive(false);
        UpdateOverrideSettingsInGeneralManager();
    }

    /// <summary>
    /// Standalone scenes return their stored feature text. Library sessions deserialize the session
    /// file from .v1Sessions with SessionFileBinder and collect one label per feature found.
    /// </summary>
    private string CreateFeaturesText()
    {
        if (session.isStandAloneScene)
        {
            return session.customSessionFeatures;
        }

        string name = session.filename;
        string path = Application.persistentDataPath + "/.v1Sessions";
        string filepath = path + "/" + name;
        string folderpath = path + "/" + Path.GetFileNameWithoutExtension(filepath) + "/";

        BinaryFormatter bf = new BinaryFormatter { Binder = new SessionFileBinder() };
        using FileStream stream = File.Open(filepath, FileMode.Open);

        Session sessionData = (Session)bf.Deserialize(stream);

        stream.Close();

        List<string> features = new List<string>();

        if (!string.IsNullOrEmpty(sessionData.textScript))
        {
            features.Add("text script");
        }

        if (sessionData.mindSyncSettings != null)
        {
            if (sessionData.mindSyncSettings.UseSlowStrobe)
            {
                features.Add("strobe effect");
            }

            if (sessionData.mindSyncSettings.UseBinauralBeats)
            {
                features.Add("binaural beats");
            }

            if (sessionData.mindSyncSettings.UseIsochronicTones)
            {
                features.Add("isochronic tones");
            }
        }

        if (sessionData.audiofile != null)
        {
            features.Add("recorded audiofile");
        }

        if (sessionData.textSubliminals != null && !string.IsNullOrEmpty(sessionData.textSubliminals.Subliminals))
        {
            features.Add("text subliminals");
        }

        // Picture subliminals count only when the session's sublimpics folder holds at least one
        // file.
        if (Directory.Exists(folderpath + "sublimpics/"))
        {
            List<string> files = new List<string>();
            files.AddRange(Directory.GetFiles(folderpath + "sublimpics/"));
            if (files.Count > 0)
            {
                features.Add("picture subliminals");
            }
        }

        if (features.Count == 0)
        {
            return "None";
        }

        // Joins the labels with commas: ["text script", "binaural beats"] gives "text script,
        // binaural beats".
        StringBuilder sb = new StringBuilder();
        sb.Append(features[0]);
        if (features.Count > 1)
        {
            for (int i = 1; i < features.Count; i++)
            {
                sb.Append(", " + features[i]);
            }
        }

        return sb.ToString();
    }

    public void OnPlayButton()
    {
        // Standalone scenes and library sessions are started through different HubSceneManager
        // methods, each given the filename.
        if (isStandAloneScene)
        {
            HubScenManager.LoadSession(filename);
        }
        else
        {
            HubScenManager.LoadPlayer(filename);
        }
    }

    public void OnDeleteButton(SessionDeleteInfoPresenter sdip)
    {
        sdip.SetInfo(session);
    }

    /// <summary>
    /// Loop and no-menu are shown only while override is on, but their current values are always
    /// sent to GeneralManager.
    /// </summary>
    public void UpdateOverrideToggle()
    {
        var enable = toggleOverride.IsOn;
        toggleLoopGameObject.SetActive(enable);
        toggleNoMenuGameObject.SetActive(enable);
        UpdateOverrideSettingsInGeneralManager();
    }

    private void UpdateOverrideSettingsInGeneralManager()
    {
        // Looked up on each call; the scene must contain a GeneralManager for this to work.
        GeneralManager generalManager = FindObjectOfType<GeneralManager>();
        generalManager.overrideIsSet = toggleOverride.IsOn;
        generalManager.overrideNoMenu = toggleNoMenu.IsOn;
        generalManager.overrideShouldLoop = toggleLoop.IsOn;
    }

    public void UpdateNoMenuToggle()
    {
        UpdateOverrideSettingsInGeneralManager();
    }

    public void UpdateLoopToggle()
    {
        UpdateOverrideSettingsInGeneralManager();
    }
}
