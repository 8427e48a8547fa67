/*
 * Checkbox-style control for gaze or mouse input. Activate flips IsOn, shows or hides the Graphic
 * object to match, and passes the new value to OnValueChanged. TargetImage is tinted with
 * 0.25-second DOTween colour tweens for each state. Setting IsDisabled re-runs OnEnable to apply
 * the disabled or normal look.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VrUGuiToggle : MonoBehaviour, iVrGui {
    [SerializeField]
    private bool _isOn;
    [SerializeField]
    private bool _isDisabled;

    private enum ButtonState {
        Normal,
        GazeOver,
        Clicked,
        Disabled
    }
    /// <summary>
    /// Setting IsOn from code updates the Graphic but does not invoke OnValueChanged. Only Activate
    /// does that.
    /// </summary>
    public bool IsOn {
        get {
            return _isOn;
        }
        set {
            _isOn = value;
            UpdateGraphicVisibility(_isOn);
        }
    }

    public bool IsDisabled {
        get {
            return _isDisabled;
        }
        set {
            _isDisabled = value;
            OnEnable();
        }
    }

    public bool IsGazeable = true;
    public bool isMouseClickable;

    public Color ColorNormal = Color.white;
    public Color ColorGazeOver = Color.yellow;
    public Color ColorClicked = Color.blue;
    public Color ColorDisabled = Color.gray;

    private ButtonState currentState;
    public Image TargetImage;
    public Image Graphic;
    public Toggle.ToggleEvent OnValueChanged;

    // Use this for initialization
    private void Start() {
        DOTween.Init();
    }

    /// <summary>
    /// Unity has no LateStart message, so this runs only when some caller invokes it.
    /// </summary>
    public void LateStart() {
        UpdateGraphicVisibility(_isOn);
    }

    public void OnMouseDown() {
        if (!isMouseClickable)
            return;

        Activate();
    }

    public void OnEnable() {
        if (_isDisabled) {
            currentState = ButtonState.Disabled;

            ShowVisualForState(ButtonState.Disabled);
        } else {
            currentState = ButtonState.Normal;

            ShowVisualForState(ButtonState.Normal);
        }
        // The Graphic is re-synced with _isOn on every enable, covering values set in the
        // inspector.
        UpdateGraphicVisibility(_isOn);

    }

    public void Activate() {
        Debug.Log("Activate!");
        if (currentState != ButtonState.Disabled) {
            ChangeState(ButtonState.Clicked);
            // The value is flipped before invoking, so listeners receive the new state.
            IsOn = !IsOn;
            UpdateGraphicVisibility(IsOn);
            // The event can be null when it was never created or serialized, so it is checked
            // first.
            if (OnValueChanged != null) {
                OnValueChanged.Invoke(IsOn);
            }
        }
    }

    private void UpdateGraphicVisibility(bool isOn) {
        // Graphic must be assigned. This runs from OnEnable, so a missing reference fails as soon
        // as the object is enabled.
        Graphic.gameObject.SetActive(isOn);
    }

    public void OnGazeEnter() {
        if (currentState != ButtonState.Disabled)
            ChangeState(ButtonState.GazeOver);
    }

    public void OnGazeLeft() {
        if (currentState != ButtonState.Disabled)
            ChangeState(ButtonState.Normal);
    }

    public bool IsGazeActivatable() {
        return currentState != ButtonState.Disabled && IsGazeable;
    }

    private void ChangeState(ButtonState state) {
        currentState = state;

        ShowVisualForState(state);
    }

    /// <summary>
    /// A missing TargetImage only skips the tint. The state change has already been recorded.
    /// </summary>
    private void ShowVisualForState(ButtonState state) {
        var rend = TargetImage;
        if (rend == null) {
            return;
        }

        switch (state) {
            case ButtonState.Normal:
                DOTween.To(() => rend.color, x => rend.color = x, ColorNormal, 0.25f);
                break;
            case ButtonState.GazeOver:
                DOTween.To(() => rend.color, x => rend.color = x, ColorGazeOver, 0.25f);
                break;
            case ButtonState.Clicked:
                DOTween.To(() => rend.color, x => rend.color = x, ColorClicked, 0.25f);
                // After the click flash, gazeable toggles fade to the normal tint and others to
                // the gaze-over tint, starting once the 0.25 s flash ends.
                if (IsGazeable)
                    DOTween.To(() => rend.color, x => rend.color = x, ColorNormal, 0.25f)
                        .SetDelay(0.25f);
                else
                    DOTween.To(() => rend.color, x => rend.color = x, ColorGazeOver, 0.25f)
                        .SetDelay(0.25f);
                break;
            // The disabled look is only a grey tint. Unlike the UI button, this control has no
            // scale or depth change.
            case ButtonState.Disabled:
                DOTween.To(() => rend.color, x => rend.color = x, ColorDisabled, 0.25f);
                break;
        }
    }
}
