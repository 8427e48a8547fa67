/*
 * Builds the UI widgets the scenes use, each through Build.Ui at a fixed size: a 200 by 40 button
 * whose label child shows its name, a 40 by 40 toggle with a 30 by 30 checkmark, a 400 by 30 text
 * and a 64 by 64 image. Menu makes an inactive 1920 by 1080 root centred at (960, 540). It can add
 * a Back button that uses Switch to hide the menu and show the target.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's UI pieces as its scenes hold them: gaze buttons, gaze toggles and texts.
/// </summary>
public static class Widgets
{
    public static VrUGuiButton Button(string name, Transform parent, float x, float y, Action onClicked = null, bool active = true)
    {
        var go = Build.Ui(name, parent, x, y, 200, 40, active);
        go.AddComponent<Image>();
        var button = go.AddComponent<VrUGuiButton>();
        button.IsGazeable = true;
        button.isMouseClickable = true;
        // The callback is wrapped in a lambda for the listener; a null callback adds none.
        if (onClicked != null) button.OnClicked.AddListener(() => onClicked());
        Text("Label", go.transform, name);
        return button;
    }

    public static VrUGuiToggle Toggle(string name, Transform parent, float x, float y, Action<bool> onValueChanged = null)
    {
        var go = Build.Ui(name, parent, x, y, 40, 40);
        var toggle = go.AddComponent<VrUGuiToggle>();
        toggle.TargetImage = go.AddComponent<Image>();
        toggle.Graphic = Build.Ui("Checkmark", go.transform, 0, 0, 30, 30).AddComponent<Image>();
        toggle.isMouseClickable = true;
        if (onValueChanged != null) toggle.OnValueChanged.AddListener(v => onValueChanged(v));
        return toggle;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        var t = Build.Ui(name, parent, x, y, 400, 30).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, bool active = true) => Build.Ui(name, parent, 0, 0, 64, 64, active).AddComponent<Image>();

    /// <summary>A menu root with a Back button to the given root.</summary>
    public static GameObject Menu(string name, Transform parent, Func<GameObject> backTo = null)
    {
        var menu = Build.Ui(name, parent, 960, 540, 1920, 1080, active: false);
        // backTo is called on each click, not now, so the target may be built after this menu.
        if (backTo != null) Button("Back", menu.transform, -800, -450, () => Switch(menu, backTo()));
        return menu;
    }

    public static void Switch(GameObject from, GameObject to)
    {
        // from is hidden before to is shown, so passing the same object twice leaves it active.
        from.SetActive(false);
        to.SetActive(true);
    }
}
