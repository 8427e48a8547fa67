using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// The host's input from stdin, one command a line: wait, click, type, key, pick, dump, mouse, axis, node ('#' starts a comment).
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
        // Everything from the first '#' on is dropped, so typed text and paths cannot contain '#'.
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        // At most two parts: the command word and the rest of the line, whose inner spaces are
        // kept.
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                // Invariant culture, so "0.5" parses the same under any locale. A malformed number
                // throws out of Run.
                EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                var target = Find(arg);
                // A missing object is already reported by Find, and Click ignores null. Only an
                // object that exists but is hidden gets this message.
                if (target != null && !target.activeInHierarchy) output.WriteLine(arg + " is not shown");
                else Click(target);
                break;
            case "type":
                // The path is the first word, so it cannot hold spaces. A literal backslash-n
                // becomes a newline: "type Form/Name a\nb" enters two lines.
                var typeArgs = arg.Split(' ', 2);
                Type(Find(typeArgs[0]), typeArgs.Length > 1 ? typeArgs[1].Replace("\\n", "\n") : "");
                break;
            case "key":
                // Case-insensitive, so "return" gives KeyCode.Return. A step after each edge lets
                // the frame see the press and then the release.
                var key = Enum.Parse<KeyCode>(arg, true);
                EngineHost.KeyDown(key);
                EngineHost.Step();
                EngineHost.KeyUp(key);
                EngineHost.Step();
                break;
            case "pick":
                // Each space-separated word is one file path.
                EngineHost.AnswerFileDialog(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                break;
            case "dump":
                Dump(Find(arg));
                break;
            case "mouse":
                // Needs at least two numbers; a third is ignored.
                var xy = Numbers(arg);
                EngineHost.SetMousePosition(new Vector3(xy[0], xy[1], 0));
                break;
            case "axis":
                // The axis name may contain spaces; the value follows the last one. "Mouse X 0.5"
                // sets "Mouse X" to 0.5. With no space this throws.
                int value = arg.LastIndexOf(' ');
                EngineHost.SetAxis(arg.Substring(0, value), Numbers(arg.Substring(value))[0]);
                break;
            case "node":
                var node = arg.Split(' ', 3);
                // Three zeros are appended so a bare position gets no rotation. "node Head on 0
                // 1.6 0" places the head at (0, 1.6, 0) with identity rotation. At least three
                // numbers are needed, and any state other than "on" counts as off.
                var pose = Numbers(node[2]).Concat(new float[3]).ToArray();
                EngineHost.SetNode(Enum.Parse<XRNode>(node[0], true), node[1] == "on", new Vector3(pose[0], pose[1], pose[2]), Quaternion.Euler(pose[3], pose[4], pose[5]));
                break;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    private static float[] Numbers(string text) =>
        text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();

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
            // Takes the first text found among the four component kinds, in this order.
            string text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<Text>()?.text ?? t.GetComponent<TMP_InputField>()?.text ?? t.GetComponent<InputField>()?.text;
            var sprite = t.GetComponent<Image>()?.sprite;
            bool? on = t.GetComponent<Toggle>()?.isOn ?? t.GetComponent<VrUGuiToggle>()?.IsOn;
            var shown = new[]
            {
                text?.Replace("\n", "\\n"), on == null ? null : on.Value ? "on" : "off",
                t.GetComponent<Selectable>()?.interactable == false ? "not interactable" : null,
                sprite == null ? null : "sprite " + sprite.rect.width + "x" + sprite.rect.height
            };
            foreach (var value in shown.Where(v => v != null))
                output.WriteLine(PathOf(t, go.transform) + (t.gameObject.activeInHierarchy ? "" : " (inactive)") + ": " + value);
        }
    }

    private static string PathOf(Transform t, Transform top)
    {
        string path = Step(t);
        // Stops at the dumped object, so paths start with its name. If top is not an ancestor, the
        // walk goes up to the root.
        while (t != top && t.parent != null) { t = t.parent; path = Step(t) + "/" + path; }
        return path;
    }

    /// <summary>The object's name, with [N] when siblings share it, as a PATH step takes it.</summary>
    private static string Step(Transform t)
    {
        // The index is 1-based among same-named siblings. Root objects never get one.
        var same = t.parent == null ? new List<Transform>() : t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList();
        return same.Count > 1 ? t.name + "[" + (same.IndexOf(t) + 1) + "]" : t.name;
    }
}
