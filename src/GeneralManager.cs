using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Security;
using System.IO;

/// <summary>
/// This Script manages most of the internal handling of information between different scenes.
/// Very impactful, it is a Singleton and a Persistent object
/// </summary>
public class GeneralManager : MonoBehaviour
{
    public string HubSceneName = "hub"; //name of the main lobby scene.
    public bool HasShownWarningThisSession; //flag that we dont show the strobing warning twice.
    private const string legaltextUrl = "http://downloads.example/torrador/legal.txt"; //url to a text file containing the legal notice
    public bool overrideIsSet;
    public bool overrideShouldLoop;
    public bool overrideNoMenu;


    /// <summary>
    /// Generic initialization, make sure to destroy any multiple instances that may exist on start
    /// </summary>
    void Start()
    {
        // The count includes this object, so below 2 means it is the only one. A later copy from a
        // scene reload destroys its whole GameObject.
        if(FindObjectsOfType<GeneralManager>().Length < 2)
        {
            DontDestroyOnLoad(this);
        } else
        {
            Destroy(gameObject);
        }
    }

    //pull an updated version of our legal stuff from the web
    public void DownloadLegalText()
    {
       // The coroutine runs on this persistent object, so the download carries on across scene
       // changes.
       StartCoroutine(DownloadLegalTextFile());
    }
    private IEnumerator DownloadLegalTextFile()
    {
        // The request is disposed only after the file is written and the legal UI has been
        // refreshed.
        using (WWW www = new WWW(legaltextUrl))
        {
            yield return www;
            while (!www.isDone)
            {
                yield return null;  //just wait here for the file to come in
            }
            //a failed download keeps the legal text stored before
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }
            //when there, save it to file
            File.WriteAllBytes(Application.persistentDataPath + "/legal.txt", www.bytes);
            //update the legal UI text in the options menu if currently showing
            ImpressManager impressManager = FindObjectOfType<ImpressManager>();
            if (impressManager != null && impressManager.gameObject.activeInHierarchy)
            {               
                impressManager.ReloadImpress();
            }
        }
    }
}
