using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's input from stdin, one command a line: wait, click, type, key, pick, dump ('#' starts a comment).
/// </summary>
public class HostCommands
{
    private readonly TextWriter output;

    public HostCommands(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Runs until end of input or until the program quits.</summary>
    public void Run(TextReader input)
    {
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null) Execute(line);
    }

    public void Execute(string line)
    {
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(Find(arg));
                break;
            case "type":
                var typeArgs = arg.Split(' ', 2);
                Type(Find(typeArgs[0]), typeArgs.Length > 1 ? typeArgs[1].Replace("\\n", "\n") : "");
                break;
            case "key":
                var key = Enum.Parse<KeyCode>(arg, true);
                EngineHost.KeyDown(key);
                EngineHost.Step();
                EngineHost.KeyUp(key);
                EngineHost.Step();
                break;
            case "pick":
                EngineHost.AnswerFileDialog(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                break;
            case "dump":
                Dump(Find(arg));
                break;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    private GameObject Find(string path)
    {
        var go = EngineHost.FindAny(path);
        if (go == null) output.WriteLine("no object at " + path);
        return go;
    }

    /// <summary>What the pointer does: the iVrGui's Activate, else an interactable Button's onClick, else flip an interactable Toggle.</summary>
    public static void Click(GameObject go)
    {
        if (go == null) return;
        var gui = go.GetComponent<iVrGui>();
        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<Toggle>();
        if (gui != null) gui.Activate();
        else if (button != null && button.interactable) button.onClick.Invoke();
        else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
    }

    public static void Type(GameObject go, string text)
    {
        if (go == null) return;
        var tmp = go.GetComponent<TMP_InputField>();
        var field = go.GetComponent<InputField>();
        if (tmp != null) { tmp.text = text; tmp.onEndEdit?.Invoke(text); }
        else if (field != null) { field.text = text; field.onEndEdit?.Invoke(text); }
    }

    private void Dump(GameObject go)
    {
        if (go == null) return;
        foreach (var t in go.GetComponentsInChildren<Transform>(true))
        {
            string text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<Text>()?.text ?? t.GetComponent<TMP_InputField>()?.text ?? t.GetComponent<InputField>()?.text;
            if (text == null) continue;
            output.WriteLine(PathOf(t, go.transform) + (t.gameObject.activeInHierarchy ? "" : " (inactive)") + ": " + text.Replace("\n", "\\n"));
        }
    }

    private static string PathOf(Transform t, Transform top)
    {
        string path = t.name;
        while (t != top && t.parent != null) { t = t.parent; path = t.name + "/" + path; }
        return path;
    }
}
