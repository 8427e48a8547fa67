// Stand-in for the native file dialog plugin: the host answers each dialog with the paths it queued; none means canceled.
using System;
using UnityEngine;

public static class NativeFileDialog
{
    public static void OpenFilePanel(string title, string directory, string[] extensions, Action<bool, string> callback)
    {
        var answer = EngineHost.NextDialogAnswer();
        callback(answer.Length == 0, answer.Length == 0 ? null : answer[0]);
    }

    public static void OpenMultipleFilesPanel(string title, string directory, string[] extensions, Action<bool, string[]> callback)
    {
        var answer = EngineHost.NextDialogAnswer();
        callback(answer.Length == 0, answer.Length == 0 ? null : answer);
    }

    public static void SaveFilePanel(string title, string message, string directory, string defaultName, string[] extensions, Action<bool, string> callback)
    {
        var answer = EngineHost.NextDialogAnswer();
        callback(answer.Length == 0, answer.Length == 0 ? null : answer[0]);
    }
}
