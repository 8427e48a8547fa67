/*
 * Button on a UI Image that reacts to gaze or mouse input. Each state tweens the Image colour and,
 * on a VR platform, also the scale and local Z offset. Init runs once, from whichever of OnEnable
 * or Start comes first, and records the starting scale and position that every tween target is
 * relative to. Setting IsDisabled re-runs OnEnable, so the disabled or normal look is applied at
 * once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VrUGuiButton : MonoBehaviour, iVrGui {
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

    /// <summary>
    /// Offsets added to the starting local Z: Normal -5 targets originalPos.z - 5. ZPosDisabled
    /// defaults to 0, so disabled buttons return to the start depth.
    /// </summary>
    public float ZPosNormal = -5f;
    public float ZPosGazeOver = -15f;
    public float ZPosClicked = -10f;
    public float ZPosDisabled;

    /// <summary>
    /// Multipliers applied per axis to the starting scale: a start of (2, 2, 1) with ScaleGazeOver
    /// gives (2.2, 2.2, 1.1).
    /// </summary>
    public Vector3 ScaleNormal = new Vector3(1f, 1f, 1f);
    public Vector3 ScaleGazeOver = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 ScaleClicked = new Vector3(1.05f, 1.05f, 1.05f);
    public Vector3 ScaleDisabled = new Vector3(0.9f, 0.9f, 0.9f);

    /// <summary>
    /// Serialized so the disabled state can be set in the inspector. OnEnable reads it to choose
    /// the starting state.
    /// </summary>
    [SerializeField]
    private bool _isDisabled;

    private ButtonState currentState;
    private Vector3 originalScale;
    private Vector3 originalPos;
    public UnityEvent OnClicked;
    private bool initialized;
    private bool shouldScalAndMove;

    public bool IsDisabled {
        get {
            return _isDisabled;
        }
        set {
            _isDisabled = value;
            // Re-running OnEnable applies the new state right away. It also drops any gaze-over or
            // clicked state back to Normal or Disabled.
            OnEnable();
        }
    }

    private void Start() {
        if (!initialized) {
            Init();
        }
    }

    /// <summary>
    /// The initialized flag makes this run once, so the baseline is taken before any tween moves or
    /// scales the transform. Taking it later would make offsets stack on each other.
    /// </summary>
    private void Init() {
        DOTween.Init();

        originalScale = transform.localScale;
        originalPos = transform.localPosition;

        var manager = FindObjectOfType<TorradorVrManager>();
        // Scale and movement are turned on only with a VR platform; this needs an TorradorVrManager
        // in the scene, since manager is used without a null check.
        shouldScalAndMove = manager.CurrentVrPlatform != TorradorVrManager.VrPlatform.NONE;
        initialized = true;
    }

    public void OnMouseDown() {
        if (!isMouseClickable)
            return;

        Activate();
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so Init usually runs here. The state is set directly
    /// here, not through ChangeState.
    /// </summary>
    public void OnEnable() {
        if (!initialized) {
            Init();
        }

        if (_isDisabled) {
            currentState = ButtonState.Disabled;

            ShowVisualForState(ButtonState.Disabled);
        } else {
            currentState = ButtonState.Normal;

            ShowVisualForState(ButtonState.Normal);
        }
    }

    public void Activate() {
        if (currentState != ButtonState.Disabled) {
            ChangeState(ButtonState.Clicked);
            OnClicked.Invoke();
        }
    }

    public void OnGazeEnter() {
        if (currentState != ButtonState.Disabled)
            ChangeState(ButtonState.GazeOver);
    }

    public void OnGazeLeft() {
        if (currentState != ButtonState.Disabled)
            ChangeState(ButtonState.Normal);
    }

    /// <summary>
    /// Gaze-based activation is only offered when the button is enabled and IsGazeable is set.
    /// </summary>
    public bool IsGazeActivatable() {
        return currentState != ButtonState.Disabled && IsGazeable;
    }

    /// <summary>
    /// Storing the state is what lets the gaze and Activate handlers skip a disabled button.
    /// </summary>
    private void ChangeState(ButtonState state) {
        currentState = state;

        ShowVisualForState(state);
    }

    private void ShowVisualForState(ButtonState state) {
        var rend = GetComponent<Image>();

        var pos = transform.localPosition;
        pos.z = originalPos.z;

        // Without an Image on this object nothing is tweened, including scale and position, but
        // the state has still been recorded.
        if (rend == null) {
            return;
        }

        switch (state) {
            case ButtonState.Normal:
                DOTween.To(() => rend.color, x => rend.color = x, ColorNormal, 0.25f);
                if (shouldScalAndMove) {
                    transform.DOScale(Vector3.Scale(originalScale, ScaleNormal), 0.25f);
                    transform.DOLocalMoveZ(originalPos.z + ZPosNormal, 0.25f);
                }
                break;
            case ButtonState.GazeOver:
                DOTween.To(() => rend.color, x => rend.color = x, ColorGazeOver, 0.25f);
                if (shouldScalAndMove) {
                    transform.DOScale(Vector3.Scale(originalScale, ScaleGazeOver), 0.25f);
                    transform.DOLocalMoveZ(originalPos.z + ZPosGazeOver, 0.25f);
                }
                break;
            // Click tweens to the clicked look, then after 0.25 s to the normal look if gazeable,
            // otherwise to the gaze-over look. Scale and depth follow the colour when enabled.
            case ButtonState.Clicked:
                DOTween.To(()=> rend.color, x => rend.color = x, ColorClicked, 0.25f);
                if (shouldScalAndMove) {
                    transform.DOScale(Vector3.Scale(originalScale, ScaleClicked), 0.25f);
                    transform.DOLocalMoveZ(originalPos.z + ZPosClicked, 0.25f);
                }
                if (IsGazeable) {
                    DOTween.To(()=> rend.color, x => rend.color = x, ColorNormal, 0.25f).SetDelay(0.25f);
                    if (shouldScalAndMove) {
                        transform.DOScale(Vector3.Scale(originalScale, ScaleNormal), 0.25f).SetDelay(0.25f);
                        transform.DOLocalMoveZ(originalPos.z + ZPosNormal, 0.25f).SetDelay(0.25f);
                    }
                } else {
                    DOTween.To(()=> rend.color, x => rend.color = x, ColorGazeOver, 0.25f).SetDelay(0.25f);
                    if (shouldScalAndMove) {
                        transform.DOScale(Vector3.Scale(originalScale, ScaleGazeOver), 0.25f).SetDelay(0.25f);
                        transform.DOLocalMoveZ(originalPos.z + ZPosGazeOver, 0.25f).SetDelay(0.25f);
                    }
                }
                break;
            case ButtonState.Disabled:
                DOTween.To(()=> rend.color, x => rend.color = x, ColorDisabled, 0.25f);
                if (shouldScalAndMove) {
                    transform.DOScale(Vector3.Scale(originalScale, ScaleDisabled), 0.25f);
                    transform.DOLocalMoveZ(originalPos.z + ZPosDisabled, 0.25f);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Looks for the 3D TextMeshPro component in children, which does not match the UGUI variant.
    /// If none is found, it only logs.
    /// </summary>
    public void SetText(string text) {
        TextMeshPro t = GetComponentInChildren<TextMeshPro>();
        if (t != null) {
            t.text = text;
        } else {
            Debug.Log("Todo: set text");
        }
    }
}
