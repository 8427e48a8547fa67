/*
 * Gaze and pointer selector for curved world-space UI. While activated, each frame either casts a
 * ray along this transform or reads the mouse position, and takes the first hit object that has an
 * `iVrGui` as the current target. It sends OnGazeEnter and OnGazeLeft as the target changes. It
 * activates the target on FIRE input or, when gazing is on, after `GazeToActivateTime` of steady
 * gaze. A separate physics raycast only places the Pointer and Laser visuals. Optional arrow-key
 * navigation picks targets by direction, and a short cooldown stops repeated activations.
 */
using System.Collections.Generic;
using CurvedUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

public class Staredown : MonoBehaviour, iSettingsDependency
{
    public float MaxDistance;

    public LayerMask LayerMask;

    public Transform Pointer;

    public Transform Laser;

    [SerializeField]
    private Renderer gazeProgressRenderer;

    public float GazeToActivateTime = 2f;

    /// <summary>
    /// The pointer is moved along the hit normal by this amount. With -0.01 it sits 0.01 units
    /// against the normal direction.
    /// </summary>
    public float InFrontModifier = -0.01f;

    /// <summary>
    /// Counts down from `GazeToActivateTime` while the same gaze-activatable target stays hit.
    /// </summary>
    private float currentGazeTimeLeft;

    /// <summary>
    /// Gaze progress from 0 to 1 toward activation, which drives the progress renderer.
    /// </summary>
    public float gazeProgress;

    private iVrGui currentVrGuiObject;

    /// <summary>
    /// Set once the target is activated. It stops dwell from firing again until the target is
    /// cleared.
    /// </summary>
    private bool currentVrObjectAlreadyActivated;

    public bool UseGazing = true;

    public CurvedUIRaycaster CuiRaycaster;

    [SerializeField]
    private bool _debugUseMouse;

    [SerializeField]
    private bool useExperimentalKeyboardControl = false;

    private Transform customParent;

    [SerializeField]
    private TorradorVrManager _vrManager;

    private bool _showLaser;

    /// <summary>
    /// When true, a frame where the ray hits nothing keeps the keyboard-chosen target instead of
    /// clearing it.
    /// </summary>
    private bool lastSelectionThroughCursorNavigation;

    private float coolDownTime = 0.25f;

    /// <summary>
    /// Seconds left in which activation is ignored; set to `coolDownTime` (0.25 s) after each
    /// activation.
    /// </summary>
    private float coolDownTimer;

    private bool _isActivated;

    /// <summary>
    /// Setting this also hides the pointer in mouse mode and reloads settings, which forces gazing
    /// off while mouse mode is on.
    /// </summary>
    public bool DebugUseMouse
    {
        get
        {
            return _debugUseMouse;
        }
        set
        {
            _debugUseMouse = value;
            UpdateGazingPointerVisibility(_isActivated && !_debugUseMouse);
            ReloadPlayerSettings();
        }
    }

    /// <summary>
    /// Pointer visibility follows the new value, but the pointer stays hidden in mouse mode.
    /// </summary>
    private bool isActivated
    {
        get
        {
            return _isActivated;
        }
        set
        {
            if (_isActivated != value && _isActivated)
            {
                OnEnable();
            }
            _isActivated = value;
            UpdateGazingPointerVisibility(_isActivated && !_debugUseMouse);
        }
    }

    /// <summary>
    /// A null parent switches to mouse mode and attaches to the "Player"-tagged object if one
    /// exists. The `customParent` field stays null in that case, so a Start that has not yet run
    /// will then reparent to the main camera. The local pose is zeroed so the ray starts at the
    /// parent's origin and looks along its forward.
    /// </summary>
    public void SetNewParent(Transform customParent, bool showLaser)
    {
        this.customParent = customParent;
        DebugUseMouse = customParent == null;
        if (DebugUseMouse)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                customParent = player.transform;
            }
        }
        transform.parent = customParent;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        _showLaser = showLaser;
        gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        _vrManager.OnStareDownStart();
    }

    /// <summary>
    /// Without a parent set beforehand, the selector falls back to mouse mode and follows the main
    /// camera.
    /// </summary>
    private void Start()
    {
        if (customParent == null)
        {
            DebugUseMouse = true;
            transform.parent = Camera.main.transform;
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
        }
        ReloadPlayerSettings();
    }

    /// <summary>
    /// The cooldown ticks down even on frames that return early.
    /// </summary>
    private void Update()
    {
        if (!isActivated)
        {
            return;
        }
        if (coolDownTimer > 0f)
        {
            coolDownTimer -= Time.deltaTime;
        }
        // Keyboard handling returns true only when it activated something, which skips raycasting
        // for that frame.
        if (useExperimentalKeyboardControl && HandleKeyboardControls())
        {
            return;
        }
        if (CuiRaycaster == null || !CuiRaycaster.enabled)
        {
            // Without an enabled raycaster, this frame only searches for one; normal input resumes
            // on the next frame.
            SearchForCuiRaycaster();
            return;
        }
        // When a headset is present and XR is enabled, mouse mode is turned off automatically,
        // which also reloads the settings.
        if (XRDevice.isPresent && XRSettings.enabled && DebugUseMouse)
        {
            DebugUseMouse = false;
        }
        HandleRaycastingInput();
    }

    /// <summary>
    /// Mouse mode reads UI hits at the screen mouse position and leaves the pointer alone. Ray mode
    /// reads UI hits along the forward ray. On a physics miss, the pointer is parked `MaxDistance`
    /// straight ahead and the laser is hidden.
    /// </summary>
    private void HandleRaycastingInput()
    {
        Ray ray = new Ray(transform.position, transform.forward);
        Debug.DrawRay(transform.position, transform.forward * 10f);
        RaycastHit hitInfo = default(RaycastHit);
        bool clickInput = GetClickInput();
        iVrGui hitVrGuiObject = null;
        List<GameObject> hitObjects = null;
        if (DebugUseMouse)
        {
            hitObjects = CuiRaycaster.GetObjectsUnderScreenPos(Input.mousePosition);
        }
        else
        {
            hitObjects = CuiRaycaster.GetObjectsHitByRay(ray);
            if (Physics.Raycast(ray, out hitInfo, MaxDistance, LayerMask))
            {
                Pointer.position = hitInfo.point + hitInfo.normal * InFrontModifier;
                Pointer.rotation = Quaternion.FromToRotation(Vector3.back, hitInfo.normal);
                if (_showLaser)
                {
                    if (!Laser.gameObject.activeInHierarchy)
                    {
                        Laser.gameObject.SetActive(true);
                    }
                    Laser.position = Pointer.position;
                }
            }
            else
            {
                Pointer.localPosition = new Vector3(0f, 0f, MaxDistance);
                Pointer.localRotation = Quaternion.identity;
                if (Laser.gameObject.activeInHierarchy)
                {
                    Laser.gameObject.SetActive(false);
                }
            }
        }
        // The first hit object that has an `iVrGui` wins, in the order the raycaster returned
        // them.
        foreach (GameObject hitObject in hitObjects)
        {
            hitVrGuiObject = hitObject.GetComponent<iVrGui>();
            if (hitVrGuiObject != null)
            {
                break;
            }
        }
        if (hitVrGuiObject != null)
        {
            if (hitVrGuiObject == currentVrGuiObject)
            {
                if (UseGazing && currentVrGuiObject.IsGazeActivatable() && !currentVrObjectAlreadyActivated)
                {
                    // With `GazeToActivateTime` 2, after 0.5 s the time left is 1.5 and progress
                    // is 0.25. Once the time left drops below 0, activation is tried every frame
                    // until the cooldown allows it.
                    currentGazeTimeLeft -= Time.deltaTime;
                    gazeProgress = 1f - currentGazeTimeLeft / GazeToActivateTime;
                    UpdateGazeProgressVisuals();
                    if (currentGazeTimeLeft < 0f)
                    {
                        ActivateCurrentVrGuiObject();
                    }
                }
                // A click activates the target whether or not gazing is enabled.
                if (clickInput)
                {
                    ActivateCurrentVrGuiObject();
                    gazeProgress = 0f;
                    return;
                }
            }
            else
            {
                // A new target: the old one gets OnGazeLeft, keyboard ownership ends, and the
                // dwell timer restarts only if gazing applies to the new target.
                if (currentVrGuiObject != null)
                {
                    clearCurrentGuiObject();
                }
                lastSelectionThroughCursorNavigation = false;
                currentVrGuiObject = hitVrGuiObject;
                currentVrGuiObject.OnGazeEnter();
                if (UseGazing && currentVrGuiObject.IsGazeActivatable())
                {
                    currentGazeTimeLeft = GazeToActivateTime;
                }
            }
        }
        else if (!lastSelectionThroughCursorNavigation)
        {
            // Nothing is hit, so the target is cleared unless it was chosen with the keyboard.
            clearCurrentGuiObject();
        }
    }

    /// <summary>
    /// Fires the current target on FIRE input. Otherwise it acts only on the frame a key goes down
    /// with a nonzero Horizontal or Vertical axis. Candidates are all RectTransforms in the scene
    /// that have an `iVrGui` and no `VrGuiGazeOver`. Positions are compared in the space of the
    /// first candidate's canvas. Navigation returns false, so raycasting still runs that frame.
    /// </summary>
    private bool HandleKeyboardControls()
    {
        if (GetClickInput() && currentVrGuiObject != null)
        {
            ActivateCurrentVrGuiObject();
            return true;
        }
        if (!Input.anyKeyDown)
        {
            return false;
        }
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        if (!(Mathf.Abs(horizontal) > 0f) && !(Mathf.Abs(vertical) > 0f))
        {
            return false;
        }
        RectTransform[] rectTransforms = Object.FindObjectsOfType<RectTransform>();
        List<RectTransform> eligibleRectTransforms = new List<RectTransform>();
        foreach (RectTransform rectTransform in rectTransforms)
        {
            if (rectTransform.GetComponent<iVrGui>() != null && rectTransform.GetComponent<VrGuiGazeOver>() == null)
            {
                eligibleRectTransforms.Add(rectTransform);
            }
        }
        if (eligibleRectTransforms.Count < 1)
        {
            return false;
        }
        MonoBehaviour currentBehaviour = currentVrGuiObject as MonoBehaviour;
        if (currentBehaviour == null || !currentBehaviour.gameObject.activeInHierarchy)
        {
            currentVrGuiObject = null;
            currentBehaviour = null;
        }
        if (eligibleRectTransforms.Count == 1)
        {
            SelectByKeyboard(eligibleRectTransforms[0]);
            return false;
        }
        Canvas canvas = eligibleRectTransforms[0].GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            return false;
        }
        Transform canvasTransform = canvas.transform;
        Vector3 referenceVector = default(Vector3);
        // Starting from the current target's canvas position finds its neighbour. With no target,
        // a point far on the opposite side is used, so pressing down with reference y = 10000
        // selects the topmost element.
        if (currentBehaviour != null && currentBehaviour.gameObject.activeInHierarchy)
        {
            referenceVector = canvasTransform.InverseTransformPoint(currentBehaviour.transform.position);
        }
        else if (vertical < 0f)
        {
            referenceVector = new Vector3(0f, 10000f, 0f);
        }
        else if (vertical > 0f)
        {
            referenceVector = new Vector3(0f, -10000f, 0f);
        }
        else if (horizontal < 0f)
        {
            referenceVector = new Vector3(10000f, 0f, 0f);
        }
        else if (horizontal > 0f)
        {
            referenceVector = new Vector3(-10000f, 0f, 0f);
        }
        int nearestIndex = FindIndexOfNearestViaKeyboard(eligibleRectTransforms, canvasTransform, vertical, referenceVector, horizontal);
        // Nothing lies in that direction, so the search restarts from the far edge, wrapping to
        // the other side. If that still finds nothing, the first candidate is chosen.
        if (nearestIndex < 0)
        {
            Debug.Log("wrapping around");
            if (vertical < 0f)
            {
                referenceVector = new Vector3(0f, 10000f, 0f);
            }
            else if (vertical > 0f)
            {
                referenceVector = new Vector3(0f, -10000f, 0f);
            }
            else if (horizontal < 0f)
            {
                referenceVector = new Vector3(10000f, 0f, 0f);
            }
            else if (horizontal > 0f)
            {
                referenceVector = new Vector3(-10000f, 0f, 0f);
            }
            nearestIndex = FindIndexOfNearestViaKeyboard(eligibleRectTransforms, canvasTransform, vertical, referenceVector, horizontal);
            if (nearestIndex < 0)
            {
                Debug.Log("warpping did not help");
                nearestIndex = 0;
            }
        }
        SelectByKeyboard(eligibleRectTransforms[nearestIndex]);
        return false;
    }

    /// <summary>
    /// The offset is the reference position minus the candidate's position. Down keeps candidates
    /// with positive offset.y, which lie below the reference; up, left and right work alike.
    /// Vertical input takes precedence over horizontal. The cross-axis distance counts triple, so
    /// elements in the same column or row win. Example: from (0,0), A at (0,-100) scores 100, while
    /// B at (50,-40) scores |(-150,40)| ≈ 155, so A wins. Equal scores go to the later index. With
    /// no qualifying candidate, the result is -1.
    /// </summary>
    private static int FindIndexOfNearestViaKeyboard(List<RectTransform> eligibleRectTransforms, Transform canvasTransform, float yInput, Vector3 referenceVector, float xInput)
    {
        float nearestDistance = int.MaxValue;
        int result = -1;
        for (int i = 0; i < eligibleRectTransforms.Count; i++)
        {
            Vector3 position = canvasTransform.InverseTransformPoint(eligibleRectTransforms[i].position);
            Vector2 offset = default(Vector2);
            offset.x = referenceVector.x - position.x;
            offset.y = referenceVector.y - position.y;
            if (yInput < 0f)
            {
                if (offset.y <= 0f)
                {
                    continue;
                }
                offset.x *= 3f;
            }
            else if (yInput > 0f)
            {
                if (offset.y >= 0f)
                {
                    continue;
                }
                offset.x *= 3f;
            }
            else if (xInput < 0f)
            {
                if (offset.x <= 0f)
                {
                    continue;
                }
                offset.y *= 3f;
            }
            else
            {
                if (!(xInput > 0f) || offset.x >= 0f)
                {
                    continue;
                }
                offset.y *= 3f;
            }
            if (!(nearestDistance < offset.magnitude))
            {
                result = i;
                nearestDistance = offset.magnitude;
            }
        }
        return result;
    }

    private void SearchForCuiRaycaster()
    {
        CurvedUIRaycaster[] raycasters = Object.FindObjectsOfType<CurvedUIRaycaster>();
        foreach (CurvedUIRaycaster curvedUIRaycaster in raycasters)
        {
            if (curvedUIRaycaster.enabled)
            {
                CuiRaycaster = curvedUIRaycaster;
                break;
            }
        }
    }

    /// <summary>
    /// During the cooldown this does nothing, and the target is not marked as activated.
    /// </summary>
    private void ActivateCurrentVrGuiObject()
    {
        if (!(coolDownTimer > 0f))
        {
            currentVrGuiObject.Activate();
            currentVrObjectAlreadyActivated = true;
            StartCoolDown();
        }
    }

    private void StartCoolDown()
    {
        coolDownTimer = coolDownTime;
    }

    private void SelectByKeyboard(RectTransform eligibleRectTransform)
    {
        if (currentVrGuiObject != null)
        {
            currentVrGuiObject.OnGazeLeft();
        }
        currentVrGuiObject = eligibleRectTransform.GetComponent<iVrGui>();
        currentVrGuiObject.OnGazeEnter();
        lastSelectionThroughCursorNavigation = true;
        ScrollRect scrollRect = eligibleRectTransform.GetComponentInParent<ScrollRect>();
        if (scrollRect == null)
        {
            return;
        }
        // Scroll example: localPosition.y -300 and height 50 give elementOffset 250. Content 1000
        // with viewport 500 gives 500 scrollable, so 250/500 = 0.5 and the position is 1 - 0.5 =
        // 0.5. The result is clamped to 0–1, where 1 is the top.
        float elementOffset = -eligibleRectTransform.localPosition.y - eligibleRectTransform.rect.height;
        float scrollableHeight = scrollRect.content.rect.size.y - scrollRect.viewport.rect.height;
        float scrollPosition = elementOffset / scrollableHeight;
        scrollPosition = Mathf.Min(1f, Mathf.Max(0f, 1f - scrollPosition));
        Debug.Log("Trying to scroll to position: " + scrollPosition + "(Debug values: " + -elementOffset + " / " + scrollableHeight + ")");
        scrollRect.verticalNormalizedPosition = scrollPosition;
    }

    private bool GetClickInput()
    {
        return _vrManager.GetInput(TorradorVrManager.UnifiedInput.FIRE);
    }

    private void clearCurrentGuiObject()
    {
        // The cast to MonoBehaviour uses Unity's null check, so destroyed objects also count as
        // null. Their activation is forgotten all the same, or no later object could be activated by gaze.
        currentVrObjectAlreadyActivated = false;
        if ((MonoBehaviour)currentVrGuiObject != null)
        {
            currentVrGuiObject.OnGazeLeft();
            currentVrGuiObject = null;
            gazeProgress = 0f;
            UpdateGazeProgressVisuals();
        }
    }

    private void UpdateGazeProgressVisuals()
    {
        // The shader's `_Cutoff` goes from 1 at progress 0 down to 0.5 at progress 0.5. It is
        // floored at 0.04, which is reached from progress 0.96 on.
        float cutoff = Mathf.Min(1f, Mathf.Max(1f - gazeProgress, 0.04f));
        gazeProgressRenderer.material.SetFloat("_Cutoff", cutoff);
    }

    public void ReloadPlayerSettings()
    {
        // If the preference is not stored yet, the current `UseGazing` value is the fallback.
        // Mouse mode always forces gazing off.
        int defaultValue = UseGazing ? 1 : 0;
        int gazeButtonsPref = PlayerPrefs.GetInt(SettingsUiManager.gazeButtonsPrefString, defaultValue);
        UseGazing = gazeButtonsPref > 0 && !DebugUseMouse;
    }

    private void UpdateGazingPointerVisibility(bool isVisible)
    {
        Pointer.gameObject.SetActive(isVisible);
    }

    public void SetActive(bool b)
    {
        isActivated = b;
        // Deactivating also hides the laser. Activating leaves it hidden until a raycast hits
        // while `_showLaser` is set.
        if (!b && Laser.gameObject.activeInHierarchy)
        {
            Laser.gameObject.SetActive(false);
        }
    }
}
