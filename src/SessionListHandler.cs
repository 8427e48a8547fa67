/*
 * Builds the scrollable session library each time the component is enabled. It clears old buttons,
 * shows a spinner, then a coroutine collects the inspector-assigned sessions plus every .mmmcore
 * file in a dot-prefixed folder under the persistent data path. Each file is read as a session
 * core, optionally followed by an addendum; files that fail are re-read with an older layout and
 * rewritten in place. Each result becomes a descriptor with title, description, file name, icon
 * and length. Once all are gathered, a second coroutine creates one button per descriptor, one per
 * frame, and hides the spinner at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionListHandler : MonoBehaviour
{
    /// <summary>
    /// Rebuilt from scratch by LoadSessionList on every enable; RepopulateLibraryView reads it only
    /// after that coroutine has finished filling it.
    /// </summary>
    private List<SessionContainer.SessionDescriptor> sessionList;

    public List<SessionContainer.SessionDescriptor> hardcodedSessions;

    public List<SessionContainer.SessionDescriptor> purchasedSessions;

    public Transform ScrollviewContentRoot;

    public UnityEngine.Object SessionItemButtonPrefab;

    [SerializeField]
    private GameObject Spinner;

    /// <summary>
    /// Also used by SessionManager, which opens session files from the same dot-prefixed folder
    /// built from this value.
    /// </summary>
    public const string version1PathSuffixOld = "v1Sessions";

    private void OnEnable()
    {
        // Buttons from an earlier enable are destroyed first, so re-enabling does not stack a
        // second copy of the list.
        ClearList();
        Spinner.SetActive(true);
        StartCoroutine(LoadSessionList());
    }

    private IEnumerator RepopulateLibraryView()
    {
        for (var i = 0; i < sessionList.Count; i += 1)
        {
            // Yielding before each item spreads the work across frames, one button per frame, so a
            // long library does not stall a single frame.
            yield return null;
            var desc = sessionList[i];
            var newListItem = Instantiate(SessionItemButtonPrefab, ScrollviewContentRoot) as GameObject;
                                newListItem.SetActive(true);

            var sessionContainer = newListItem.GetComponent<SessionContainer>();
            sessionContainer.session = desc;

            // The prefab needs a child named Image with an Image component and a TextMeshProUGUI
            // below it; otherwise Find or GetComponent returns null and the next assignment
            // throws, ending the coroutine.
            var imageComponent = newListItem.transform.Find("Image").GetComponent<Image>();
            imageComponent.sprite = desc.Icon;
            var buttonText = newListItem.GetComponentInChildren<TextMeshProUGUI>();
            buttonText.text = desc.Title;
        }
        yield return null;
        Spinner.SetActive(false);
        yield return null;
    }

    private void ClearList()
    {
        for (var i = ScrollviewContentRoot.childCount - 1; i >= 0; i -= 1)
        {
            Destroy(ScrollviewContentRoot.GetChild(i).gameObject);
        }
    }

    private IEnumerator LoadSessionList()
    {
        sessionList = new List<SessionContainer.SessionDescriptor>();
        yield return null;

        //load the hardcoded sessions
        sessionList.AddRange(GetEmbeddedSession());

        // add backwards compatibility to the v1 folder
        var oldFolder = Application.persistentDataPath + "/" + version1PathSuffixOld;
        var newFolder = Application.persistentDataPath + "/." + version1PathSuffixOld;
        // Renames the older, non-hidden folder to the dot-prefixed name, so later runs find only
        // the new folder.
        if (Directory.Exists(oldFolder))
        {
            Directory.Move(oldFolder,newFolder);
            yield return null;
        }


        if (Directory.Exists(newFolder))
        {
            var sessionFiles = FileManagement.ListFiles(newFolder, true, false);
            foreach (string curPath in sessionFiles)
            {
                //this basically parsesd all sessions in the v1 folder which have the file ending ".mmmcore"
                if (".mmmcore".Equals(Path.GetExtension(curPath)))
                {
                    // The listed name is joined to the folder here, and that same relative name is
                    // stored as the descriptor's filename for SessionManager.initFromSessionFile.
                    string filepath = newFolder + "/" + curPath;
                    try
                    {
                        BinaryFormatter bf = new BinaryFormatter { Binder = new SessionFileBinder() };
                        var file = File.Open(filepath, FileMode.Open);

                        //owse to be able to read notes also made in alpha1
                        Session_1_1 data = null;
                        bool failed = false;
                        try
                        {
                            Session parsedSession = (Session)bf.Deserialize(file);
                            // A formatVersion of 1 means an addendum object was written right
                            // after the core in the same stream, so it must be read second.
                            if (parsedSession.formatVersion == 1)
                            {
                                SessionAddendumV1 addendum = (SessionAddendumV1)bf.Deserialize(file);
                                data = new Session_1_1(parsedSession, addendum);
                            }
                            else
                            {
                                data = new Session_1_1(parsedSession, null);
                            }
                        }
                        catch (Exception)
                        {
                            failed = true;
                        }
                        // Fallback for the older layout: rewinds, reads with a different binder,
                        // truncates the file and writes the core and addendum back in the current
                        // two-object layout, so the next load takes the normal path.
                        if (failed)
                        {
                            //Uity seems to allow an old version of the library - redo to make it creatr true sessions again
                            try
                            {
                                file.Position = 0;
                                Session_1_1 converted = ((Session_1_1_Alpha1)new BinaryFormatter() { Binder = new typeconvertor() }.Deserialize(file)).getFixedSession();
                                file.SetLength(0);
                                bf.Serialize(file, converted.getSessionCore());
                                bf.Serialize(file, converted.getAddedndumV1());
                                file.Position = 0;
                                Session loadedsession = (Session)bf.Deserialize(file);
                                SessionAddendumV1 addendumV1 = (SessionAddendumV1)bf.Deserialize(file);
                                data = new Session_1_1(loadedsession, addendumV1) ;
                                data = converted;
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("" + ex + ": " + ex.Message);

                            }
                        }


                        //this stream is no longer needed
                        file.Close();

                        var sessiondescr = new SessionContainer.SessionDescriptor();
                        sessiondescr.isStandAloneScene = false;
                        sessiondescr.Title = data.Name;
                        sessiondescr.Description = data.Description;
                        sessiondescr.filename = curPath;
                        sessiondescr.Icon = LoadIconFromSession(data.getSessionCore());
                        // -1 marks a session with no positive length from audio, the mind-sync
                        // custom length or the text script. Otherwise the largest of the three is
                        // used; for example audio 600, custom 0 and script 900 gives 900.
                        if (data.Audiolength <= 0 && (data.mindSyncSettings == null || data.mindSyncSettings.CustomLength <= 0) && data.textscriptLength <= 0) 
                        {
                            sessiondescr.Length = -1;
                        }
                        else
                        {
                            sessiondescr.Length = Mathf.Max(data.mindSyncSettings == null ? 0 : data.mindSyncSettings.CustomLength, Mathf.Max(data.Audiolength,data.textscriptLength));
                        }
                        sessionList.Add(sessiondescr);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }

                    // One frame per parsed file keeps the spinner animating during long scans.
                    yield return null;
                }
            }
            // clean up
            sessionFiles = null;
        }



        // Started only after every file is read, so the view is built from the complete list.
        StartCoroutine(RepopulateLibraryView());
    }



    /// <summary>
    /// Returns null when the session carries no PNG icon; otherwise decodes the bytes into a new
    /// texture and wraps the whole image in a sprite pivoted at its bottom-left corner.
    /// </summary>
    private Sprite LoadIconFromSession(Session data)
        {
        if (!data.ContainsIconPng)
        {
            return null;
        }
        byte[] imageBytes = data.IconData;

        Texture2D tex = null;
        tex = new Texture2D(2, 2); // No size needed, since it will be replaced by LoadImage
        tex.LoadImage(imageBytes);
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);

    }

    /// <summary>
    /// Returns a list of SessionDescriptors, which contain all information needed to load hardcoded sessions and display their icons.
    /// </summary>
    /// <returns></returns>
    private List<SessionContainer.SessionDescriptor> GetEmbeddedSession()
    {
        // Returns the inspector list itself; AddRange in LoadSessionList copies its entries into
        // sessionList.
        return hardcodedSessions;
    }
}
