/*
 * Shows the title and icon of a session that is about to be deleted, and removes its stored data
 * when the delete button is pressed. Listeners are notified before and after each delete attempt.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SessionDeleteInfoPresenter : MonoBehaviour
{
    public HubSceneManager HubScenManager;

    private TextMeshProUGUI titleText;

    private Image iconImage;

    private string filename;

    private bool isStandAloneScene;

    public UnityEvent OnDeleteStart;

    public UnityEvent OnDeleteFinished;

    public void OnEnable()
    {
        // The Text and Image are found by the child names "Title" and "Image" on each enable, so
        // SetInfo must come after OnEnable.
        titleText = transform.Find("Title").GetComponent<TextMeshProUGUI>();
        iconImage = transform.Find("Image").GetComponent<Image>();
    }

    public void SetInfo(SessionContainer.SessionDescriptor info)
    {
        titleText.text = info.Title;
        iconImage.sprite = info.Icon;
        filename = info.filename;
        isStandAloneScene = info.isStandAloneScene;
    }

    public void OnDeleteButton()
    {
        OnDeleteStart.Invoke();

        // Session library folder inside persistentDataPath.
        string path = Application.persistentDataPath + "/.v1Sessions";

        if (!Directory.Exists(path))
        {
            // OnDeleteFinished fires on every path, including when the library folder is missing,
            // so listeners waiting on OnDeleteStart are always released.
            OnDeleteFinished.Invoke();
            return;
        }

        string filepath = path + "/" + filename;
        // The data folder shares the session file's base name: for filename "calm.mmmcore" the
        // code deletes .v1Sessions/calm.mmmcore and the folder .v1Sessions/calm.
        string folderpath = path + "/" + Path.GetFileNameWithoutExtension(filepath);

        // Both the file and the folder must exist; otherwise nothing is deleted.
        if (File.Exists(filepath) && Directory.Exists(folderpath))
        {
            Debug.Log("correctly identified files");
            Debug.Log("TODO: remove core file and path for " + filename);
            File.Delete(filepath);
            // The second argument deletes the folder together with everything in it.
            Directory.Delete(folderpath, true);
        }
        else
        {
            Debug.Log("NOT correctly identified files");
        }

        OnDeleteFinished.Invoke();
    }
}
