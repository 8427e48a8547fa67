// Stand-in for the FileTransferServer component (to be completed: declarations only).
using System.Collections.Generic;
using UnityEngine;

public class FileTransferServer : MonoBehaviour
{
    /// <summary>The folder this server serves; Application.persistentDataPath when empty.</summary>
    public string servedFolder = "";
    public string ServedFolder => string.IsNullOrEmpty(servedFolder) ? Application.persistentDataPath : servedFolder;

    public void CheckServerStatus(string ip) { }
    public List<string> GetServerList() => new List<string>();
    public void RequestFile(int serverIndex, string fileName, string folder, bool fullPath) { }
    public string GetCurrentFile() => "";
    public float GetCurrentPartialProgress() => -1;
    public void AbortDownloadInProgress() { }
}
