/*
 * Lists session archives that can be imported. On enable it picks a starting folder under the
 * user's Documents folder, scans it recursively for .torrador files, and marks each file whose
 * base name matches a .mmmcore file already in the session library. A coroutine then clears the
 * scroll view and adds one button per file, one per frame. Reload rescans and relists. CallbackYes
 * unpacks a chosen file through TorradorFileHandler and reports the result in the status text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

public class SessionFileBrowseManager : MonoBehaviour
{
    public FileChooser myFilechooser;

    public TextMeshProUGUI OpenResultStatus;

    public TextMeshProUGUI NoPermissionText;

    public Transform ScrollviewContentRoot;

    public Object FileItemButtonPrefab;

    private string dir;

    private static string SLASH = "/";

    /// <summary>
    /// Built by ScanFiles and read by ListFiles, so a scan must run before each listing.
    /// </summary>
    private List<ImportableFile> _importableFiles;

    /// <summary>
    /// One scanned archive. existsInLibrary is set during the scan; isNewer is not set in this
    /// class.
    /// </summary>
    public class ImportableFile
    {
        public string name;

        public string path;

        public bool existsInLibrary;

        public bool isNewer;
    }

    private void OnEnable()
    {
        EnableFileBrowser();
    }

    private void EnableFileBrowser()
    {
        // The status and no-permission texts are hidden on each enable, so results from a previous
        // visit are not shown.
        OpenResultStatus.gameObject.SetActive(false);
        NoPermissionText.gameObject.SetActive(false);
        SetStartingDirectory();
        ScanFiles();
        StartCoroutine(ListFiles());
    }

    public void Reload()
    {
        // A listing still adding buttons would add them after the new list's clear.
        StopAllCoroutines();
        ScanFiles();
        StartCoroutine(ListFiles());
    }

    private IEnumerator ListFiles()
    {
        // Clears the list first, then yields one frame before each new button so that long lists
        // build up over several frames.
        ClearList();
        if (_importableFiles != null)
        {
            for (int index = 0; index < _importableFiles.Count; index++)
            {
                yield return null;
                var importableFile = _importableFiles[index];
                // FileItemButtonPrefab is typed as Object, so the result is cast; the prefab must
                // be a GameObject carrying an ImportableFileButton.
                var fileItemButton = Instantiate(FileItemButtonPrefab, ScrollviewContentRoot) as GameObject;
                fileItemButton.SetActive(true);
                fileItemButton.GetComponent<ImportableFileButton>().ImportableFile = importableFile;
            }
        }

        yield return null;
    }

    private void ClearList()
    {
        // Destroys every child of the scroll view; Unity removes them at the end of the frame.
        for (int index = ScrollviewContentRoot.childCount - 1; index >= 0; --index)
        {
            Destroy(ScrollviewContentRoot.GetChild(index).gameObject);
        }
    }

    private void ScanFiles()
    {
        // Matching is by base name without case: "Relax.torrador" matches "relax.mmmcore" in the
        // library. When the library folder is missing, no file is marked as existing.
        ArrayList list = GetFilesRecursively(dir, "*.torrador");

        var sessionPath = Application.persistentDataPath + "/.v1Sessions";
        string[] existingCoreFiles = null;
        if (Directory.Exists(sessionPath))
        {
            existingCoreFiles = Directory.GetFiles(sessionPath, "*.mmmcore");
        }

        _importableFiles = new List<ImportableFile>();
        foreach (var entry in list)
        {
            var path = entry as string;
            var name = Path.GetFileNameWithoutExtension(path);
            var alreadyOpened = false;
            
            if(existingCoreFiles != null)
            {
                    foreach (var coreFile in existingCoreFiles)
                    {
                        var coreName = Path.GetFileNameWithoutExtension(coreFile);
                        // The loop keeps running after a match, but any single match is enough to
                        // set the flag.
                        if (name.Equals(coreName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            alreadyOpened = true;
                        }
                    }
            }

            var importableFile = new ImportableFile();
            importableFile.path = path;
            importableFile.name = name;
            importableFile.existsInLibrary = alreadyOpened;
            _importableFiles.Add(importableFile);
        }
    }

    /// <summary>
    /// Depth-first search that returns the matches in startDir first, then the matches of each
    /// subfolder in turn.
    /// </summary>
    private ArrayList GetFilesRecursively(string startDir, string searchPattern)
    {
        ArrayList theList = new ArrayList();

        // Add all files at the current directory level.
        theList.AddRange(Directory.GetFiles(startDir, searchPattern));

        string[] dirList = Directory.GetDirectories(startDir);
        for (int i = 0; i < dirList.Length; i++)
        {
            // Call myself to begin recursive search of
            // these directories.
            theList.AddRange(GetFilesRecursively(dirList[i], searchPattern));
        }

        return theList;
    }

    private void CallbackYes(string path)
    {
        Debug.Log("Open clicked: " + path);
        OpenResultStatus.gameObject.SetActive(true);
        UpdateStatus("Opening " + path);

        // The returned bool alone decides which status message is shown.
        var result = TorradorFileHandler.UnzipTemporaryFile(path);

        if (result)
        {
            UpdateStatus("Done. Session added successfully");
        }
        else
        {
            UpdateStatus("Opening file failed, error while reading file");
        }
    }

    private void UpdateStatus(string status)
    {
        OpenResultStatus.text = "Status: " + status;
    }

    private void SetStartingDirectory()
    {
        // dir starts at the Documents folder and moves to its torrador_imports subfolder, which is
        // created when missing. If creation reports failure, dir stays at Documents and the whole
        // Documents tree is scanned.
        dir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var importFolderPath = dir + SLASH + "torrador_imports";

        if (!Directory.Exists(importFolderPath))
        {
            var folder = Directory.CreateDirectory(importFolderPath);
            if (folder != null && folder.Exists)
            {
                Debug.Log(folder.Name + "successfully created");
                dir = importFolderPath;
            }
            else
            {
                Debug.LogError("failed to create torrador_imports subfolder");
            }
        }
        else
        {
            dir = importFolderPath;
        }
    }

    // ReSharper disable once UnusedMember.Local
    private string GetAndroidStartingFolder()
    {
        Debug.Log("LORBEVO: GetAndroidStartingFolder");
        var path = "";
        Debug.Log("LORBEVO: path is " + path);
        return path;
    }

    // ReSharper disable once UnusedMember.Local
    private string GetIosStartingFolder()
    {
        Debug.Log("LORBEVO: GetIosStartingFolder");
        // Returns persistentDataPath with a trailing slash.
        var path = Application.persistentDataPath + SLASH;
        Debug.Log("LORBEVO: path is " + path);
        return path;
    }
}
