/*
 * Button for gaze or mouse input that tints its Renderer's material colour with DOTween, using
 * 0.25-second tweens for each state. Gaze enter and leave switch between the gaze-over and normal
 * tints. Activate flashes the click tint, tweens back, and invokes OnClicked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class VrGuiButton : MonoBehaviour, iVrGui {
    private enum ButtonState {
        Normal,
        GazeOver,
        Clicked,
        Disabled
    }


    public bool IsGazeable;
    public bool isMouseClickable;

    public Color ColorNormal = Color.white;
    public Color ColorGazeOver = Color.yellow;
    public Color ColorClicked = Color.blue;
    public Color ColorDisabled = Color.gray;

    private ButtonState currentState;
    public UnityEvent OnClicked;

    // Use this for initialization
    private void Start() {
        DOTween.Init();
    }

    /// <summary>
    /// Unity calls this when the object's collider is clicked. Clicks are ignored unless
    /// isMouseClickable is set.
    /// </summary>
    public void OnMouseDown() {
        if (!isMouseClickable)
            return;

        Activate();
    }

    /// <summary>
    /// Each enable tweens back to the normal tint, so a button hidden mid-gaze does not come back
    /// highlighted.
    /// </summary>
    public void OnEnable() {
        ShowVisualForState(ButtonState.Normal);
    }

    public void Activate() {
        if (currentState != ButtonState.Disabled) {
            ShowVisualForState(ButtonState.Clicked);
            OnClicked.Invoke();
        }
    }

    public void OnGazeEnter() {
        if (currentState != ButtonState.Disabled)
            ShowVisualForState(ButtonState.GazeOver);
    }

    public void OnGazeLeft() {
        if (currentState != ButtonState.Disabled)
            ShowVisualForState(ButtonState.Normal);
    }

    public bool IsGazeActivatable() {
        return IsGazeable;
    }

    private void ShowVisualForState(ButtonState state) {
        // A Renderer on the same object is required. Reading rend.material gives this object its
        // own material instance, so tinting does not change other buttons.
        var rend = GetComponent<Renderer>();
        var originalColor = rend.material.color;

        switch (state) {
            case ButtonState.Normal:
                DOTween.To(() => rend.material.color, x => rend.material.color = x, ColorNormal, 0.25f);
                break;
            case ButtonState.GazeOver:
                DOTween.To(() => rend.material.color, x => rend.material.color = x, ColorGazeOver, 0.25f);
                break;
            case ButtonState.Clicked:
                DOTween.To(() => rend.material.color, x => rend.material.color = x, ColorClicked, 0.25f);
                // The second tween waits 0.25 s, which is the click tween's length, then returns
                // to the normal tint for gaze buttons and to the gaze-over tint otherwise.
                if (IsGazeable)
                    DOTween.To(() => rend.material.color, x => rend.material.color = x, ColorNormal, 0.25f)
                        .SetDelay(0.25f);
                else
                    DOTween.To(() => rend.material.color, x => rend.material.color = x, ColorGazeOver, 0.25f)
                        .SetDelay(0.25f);
                break;
            default:
                break;
        }
    }
}
