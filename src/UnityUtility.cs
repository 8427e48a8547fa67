using UnityEngine;
using UnityEngine.Events;


public static class UnityUtility
{
    /// <summary>
    /// Built once in the static initializer. Callers append file names without a leading slash.
    /// </summary>
    public static readonly string StreamingPath = "file://" + Application.streamingAssetsPath + "/";

    static public string GetStreamingPath(string fileName)
    {
        return StreamingPath + fileName;
    }

    static public string GetDataPath(string fileName)
    {
        // No separator is added, so fileName should start with "/".
        return Application.dataPath + fileName;
    }
}
