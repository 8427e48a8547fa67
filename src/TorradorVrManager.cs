/*
 * Detects which XR platform is loaded, then each frame polls hand-node poses, turns trigger axes
 * into edge-triggered button states and lowers eye texture resolution while the frame rate stays
 * low. Controller presence comes both from InputTracking events and from pose polling with an
 * optional idle fade-out. Both paths go through SetLeftControllerUsed/SetRightControllerUsed,
 * which re-pick the main hand. UpdateMainHand chooses which visible, used controller drives gaze,
 * and UpdateGazeOrigin reparents the Staredown object to that remote or to the main camera.
 * GetInput reads the trigger flags that Update last wrote, so callers see this frame's triggers
 * only if this Update has already run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class TorradorVrManager : MonoBehaviour
{
    public enum ControllerType
    {
        OCULUS_GO_REMOTE,
        GEARVR_REMOTE,
        DAYDREAM_REMOTE,
        UNKNOWN
    }
    
    public enum VrPlatform
    {
        OCULUS,
        MIXED_REALITY,
        VIVE,
        DAYDREAM,
        CARDBOARD,
        NONE
    }

    public enum UnifiedInput
    {
        FIRE,
        BACK,
        ANY,
        NONE
    }

    [SerializeField] private TMPro.TextMeshProUGUI _debugText;
    
    /// <summary>
    /// Whether each controller is treated as in use. Only
    /// SetLeftControllerUsed/SetRightControllerUsed write these flags, and they drive both remote
    /// visibility and main-hand selection.
    /// </summary>
    private bool usingLeftController;
    private bool usingRightController;
    
    /// <summary>
    /// Remote visuals used for visibility, raycast eligibility and gaze parenting. Several methods
    /// call into them without null checks, so both must be assigned.
    /// </summary>
    [SerializeField] private VrHandRepresentation LeftRemote;
    [SerializeField] private VrHandRepresentation RightRemote;

    private ControllerType leftController = ControllerType.UNKNOWN;
    private ControllerType rightController = ControllerType.UNKNOWN;

    /// <summary>
    /// Last accepted hand poses. They start at identity and are replaced only when a new sample
    /// differs by more than 0.1 in position or in Euler angles.
    /// </summary>
    private Pose leftHandPose = Pose.identity;
    private Pose rightHandPose = Pose.identity;

    /// <summary>
    /// Set only by ShowControllers. Until it is called this stays false, so every SetVisibility
    /// call passes false.
    /// </summary>
    private bool controllersShouldBeVisible;

    private VrPlatform _vrPlatform = VrPlatform.NONE;

    /// <summary>
    /// Trigger state per platform and hand. The plain flag means held, Down is the first frame
    /// above the press threshold, and Up is the release frame. UpdateAxisButton rewrites all three
    /// every frame.
    /// </summary>
    private bool _oculusTriggerLeft;
    private bool _oculusTriggerLeftDown;
    private bool _oculusTriggerLeftUp;
    private bool _oculusTriggerRight;
    private bool _oculusTriggerRightDown;
    private bool _oculusTriggerRightUp;

    private bool _mixedRealityTriggerLeft;
    private bool _mixedRealityTriggerLeftDown;
    private bool _mixedRealityTriggerLeftUp;
    private bool _mixedRealityTriggerRight;
    private bool _mixedRealityTriggerRightDown;
    private bool _mixedRealityTriggerRightUp;

    private bool _viveTriggerLeft;
    private bool _viveTriggerLeftDown;
    private bool _viveTriggerLeftUp;
    private bool _viveTriggerRight;
    private bool _viveTriggerRightDown;
    private bool _viveTriggerRightUp;

    /// <summary>
    /// Cleared at the start of each UpdateTrackingInfo. Set true only when that frame's pose change
    /// passes the 0.1 threshold.
    /// </summary>
    private bool leftHandMoved;
    private bool rightHandMoved;

    /// <summary>
    /// Seconds a used controller may stay still before it is treated as absent. Zero or negative
    /// turns the fade-out off.
    /// </summary>
    [SerializeField] private float controllerFadeOutSeconds;
    private float leftHandTimer;
    private float rightHandTimer;

    private static bool isDaydream = false;

    /// <summary>
    /// Seconds the frame rate must stay low before each further resolution cut after the first one.
    /// </summary>
    private float fpsQualityAdjusterCountdownStart = 3.0f;

    /// <summary>
    /// NONE means no raytraceable controller was found. UNDEFINED is the starting value and is also
    /// set when no gaze object exists.
    /// </summary>
    private enum Hand
    {
        NONE,
        RIGHT,
        LEFT,
        UNDEFINED
    }

    /// <summary>
    /// Hand of the most recent trigger release. It breaks the tie when both controllers are
    /// raytraceable and starts as RIGHT.
    /// </summary>
    private Hand mainHand = Hand.UNDEFINED;
    private Hand lastInputHand = Hand.RIGHT;

    /// <summary>
    /// Presence as inferred from pose polling. Only a moving pose sets these true, and only the
    /// fade-out timer sets them back to false. UpdateTrackingInfo then syncs the used flags to
    /// them.
    /// </summary>
    private bool leftControllerPresent;
    private bool rightControllerPresent;

    public VrPlatform CurrentVrPlatform
    {
        get { return _vrPlatform; }
    }

    private void Awake()
    {
        // The platform must be known before UpdateGazeOrigin, which checks it when choosing
        // between the camera and no parent.
        IdentifyVrPlatform();
        Debug.Log("VrPlatform = " + _vrPlatform);
       

        // Refresh rate falls back from headset to screen to 90. For example, a headset reporting 0
        // with a 60 Hz screen gives a target of 60.
        var refreshRate = 0.0f;
        if (UnityEngine.XR.XRDevice.isPresent)
        {
            refreshRate = UnityEngine.XR.XRDevice.refreshRate;
            Debug.Log("using refreshrate from VR Headset: " + refreshRate);
        }

        if (refreshRate <= 0)
        {
            refreshRate = Screen.currentResolution.refreshRate;
            Debug.Log("using refreshrate from Screen: " + refreshRate);
        }

        if (refreshRate <= 0)
        {
            refreshRate = 90.0f;
            Debug.Log("using fallback refreshrate (hardcoded): " + refreshRate);
        }

        // The cast truncates, so a refresh rate of 59.94 becomes a target of 59.
        Application.targetFrameRate = (int) refreshRate;

        Debug.Log("setting targetFPS to " + Application.targetFrameRate);
        // GazerObject is normally still null here because Update finds it later, so this call sets
        // mainHand to UNDEFINED.
        UpdateGazeOrigin();
    }

   
    /// <summary>
    /// Coroutine that loads the OpenVR device and waits one frame for the load to take effect. It
    /// then enables XR, re-detects the platform and re-applies the gaze origin.
    /// </summary>
    System.Collections.IEnumerator TryLoadingVr()
    {
        XRSettings.LoadDeviceByName("OpenVR");
        yield return null;
        XRSettings.enabled = true;
        

        Debug.Log("After TryLoadingVr");
        IdentifyVrPlatform();
        Debug.Log("VrPlatform = " + _vrPlatform);
        UpdateGazeOrigin();
    }


    /// <summary>
    /// Maps the lower-cased loaded device name to a platform by substring, checking in order. A
    /// name containing both "cardboard" and "oculus" therefore becomes CARDBOARD. A name that
    /// matches no check leaves _vrPlatform at its previous value.
    /// </summary>
    private void IdentifyVrPlatform()
    {
        Debug.Log("IdentifyVrPlatform");
        // With XR disabled the platform is NONE, whatever device is loaded.
        if (!XRSettings.enabled)
        {
            //NO VR
            _vrPlatform = VrPlatform.NONE;
            return;
        }

        Debug.Log("XRSettings.isDeviceActive: " + XRSettings.isDeviceActive);

        Debug.Log("XRSettings.supportedDevices: ");
        foreach (var d in XRSettings.supportedDevices)
        {
            Debug.Log(d);
        }

        var loadedXrDevice = XRSettings.loadedDeviceName.ToLowerInvariant();

        Debug.Log("loadedXrDevice: " + loadedXrDevice);

        if (loadedXrDevice.Contains("cardboard"))
        {
            _vrPlatform = VrPlatform.CARDBOARD;
            return;
        }
        else if (loadedXrDevice.Contains("daydream"))
        {
            _vrPlatform = VrPlatform.DAYDREAM;
            return;
        }
        else if (loadedXrDevice.Contains("oculus"))
        {
            _vrPlatform = VrPlatform.OCULUS;
            return;
        }
        else if (loadedXrDevice.Contains("none"))
        {
            _vrPlatform = VrPlatform.NONE;
            // A device named "none" also switches XR off, so later calls return NONE through the
            // check above.
            XRSettings.enabled = false;
            return;
        }
        else if (loadedXrDevice.Contains("openvr"))
        {
            // Under OpenVR the headset model decides. Any model without "oculus" or "vive" in its
            // name is treated as MIXED_REALITY.
            var openVRDeviceModel = XRDevice.model.ToLowerInvariant();
            Debug.Log("loadedXrDeviceName: " + openVRDeviceModel);
            if (openVRDeviceModel.Contains("oculus"))
            {
                _vrPlatform = VrPlatform.OCULUS;
            }
            else if (openVRDeviceModel.Contains("vive"))
            {
                _vrPlatform = VrPlatform.VIVE;
            }
            else //default case: mixed reality
            {
                _vrPlatform = VrPlatform.MIXED_REALITY;
            }
        }

        return;
    }

    private void OnEnable()
    {
        // These static events are unsubscribed in OnDisable, so a disabled instance stops
        // receiving callbacks.
        InputTracking.nodeAdded += InputTrackingOnNodeAdded;
        InputTracking.nodeRemoved += InputTrackingOnNodeRemoved;
        InputTracking.trackingAcquired += InputTrackingOnTrackingAcquired;
        InputTracking.trackingLost += InputTrackingOnTrackingLost;
    }

    private void OnDisable()
    {
        InputTracking.nodeAdded -= InputTrackingOnNodeAdded;
        InputTracking.nodeRemoved -= InputTrackingOnNodeRemoved;
        InputTracking.trackingAcquired -= InputTrackingOnTrackingAcquired;
        InputTracking.trackingLost -= InputTrackingOnTrackingLost;
    }

    /// <summary>
    /// A node being added or tracking being acquired marks that hand's controller as used. Removal
    /// or lost tracking clears it, and other node types are ignored.
    /// </summary>
    private void InputTrackingOnNodeAdded(XRNodeState nodeState)
    {
        switch (nodeState.nodeType)
        {
        case XRNode.LeftHand:
            Debug.Log("InputTrackingOnNodeAdded (leftHand)");
            SetLeftControllerUsed(true);
            break;
        case XRNode.RightHand:
            Debug.Log("InputTrackingOnNodeAdded (rightHand)");
            SetRightControllerUsed(true);
            break;
        }
    }
    
    private void InputTrackingOnNodeRemoved(XRNodeState nodeState)
    {
        switch (nodeState.nodeType)
        {
        case XRNode.LeftHand:
            Debug.Log("InputTrackingOnNodeRemoved (leftHand)");
            SetLeftControllerUsed(false);
            break;
        case XRNode.RightHand:
            Debug.Log("InputTrackingOnNodeRemoved (rightHand)");
            SetRightControllerUsed(false);
            break;
        }
    }

    private void InputTrackingOnTrackingAcquired(XRNodeState nodeState)
    {
        switch (nodeState.nodeType)
        {
        case XRNode.LeftHand:
            Debug.Log("InputTrackingOnTrackingAcquired (leftHand)");
            SetLeftControllerUsed(true);
            break;
        case XRNode.RightHand:
            Debug.Log("InputTrackingOnTrackingAcquired (rightHand)");
            SetRightControllerUsed(true);
            break;
        }
    }

    private void InputTrackingOnTrackingLost(XRNodeState nodeState)
    {
        switch (nodeState.nodeType)
        {
        case XRNode.LeftHand:
            Debug.Log("InputTrackingOnTrackingLost (leftHand)");
            SetLeftControllerUsed(false);
            break;
        case XRNode.RightHand:
            Debug.Log("InputTrackingOnTrackingLost (rightHand)");
            SetRightControllerUsed(false);
            break;
        }
    }

    /// <summary>
    /// Looked up by type in Update and OnStareDownStart, and stays null until a Staredown exists in
    /// the scene.
    /// </summary>
    private Staredown GazerObject;

    /// <summary>
    /// lowFpsTimer starts at 0, so the first low-fps frame cuts resolution at once. After that it
    /// counts down from fpsQualityAdjusterCountdownStart.
    /// </summary>
    private float framesPerSecond = 0;
    private float lowFpsTimer = 0;

    // Update is called once per frame
    void Update()
    {
        if (GazerObject == null)
        {
            // The search repeats every frame until an object is found.
            GazerObject = FindObjectOfType<Staredown>();
        }

        if(_vrPlatform == VrPlatform.DAYDREAM || _vrPlatform == VrPlatform.CARDBOARD)
        {
            HandleApplicationQuitThroughBackOrX();
        }

        // Cardboard and non-VR have no tracked hands to poll.
        if( _vrPlatform != VrPlatform.CARDBOARD && _vrPlatform != VrPlatform.NONE)
        {
            UpdateTrackingInfo();
        }
        
        // Refreshes the trigger flags that GetInput reads this frame.
        UpdateInput();

        // fps-based render quality adjuster
        framesPerSecond = CalcFps();
        
        // With a target of 90, any frame below 67.5 fps counts down the timer. Each expiry
        // multiplies the eye texture scale by 0.75 (1.0, then 0.75, then 0.5625). A single frame
        // at or above the threshold restarts the countdown, and resetQuality restores 1.0.
        if (framesPerSecond < Application.targetFrameRate * 0.75f)
        {
            lowFpsTimer -= Time.deltaTime;
            if (lowFpsTimer < 0)
            {
                XRSettings.eyeTextureResolutionScale *= 0.75f;
                lowFpsTimer = fpsQualityAdjusterCountdownStart;
            }
        }
        else
        {
            lowFpsTimer = fpsQualityAdjusterCountdownStart;
        }
    }

    private void HandleApplicationQuitThroughBackOrX()
    {
    }

    /// <summary>
    /// VIVE reads the same axis names as OCULUS but stores them in its own flags. DAYDREAM,
    /// CARDBOARD and NONE leave every trigger flag untouched.
    /// </summary>
    private void UpdateInput()
    {
        switch (_vrPlatform)
        {
            case VrPlatform.OCULUS:
                // The trigger counts as pressed above 0.9 and released below 0.25. Values in
                // between keep the current state.
                UpdateAxisButton("Oculus_TriggerLeft",0.9f, 0.25f, _oculusTriggerLeft,_oculusTriggerLeftDown,_oculusTriggerLeftUp,
                    out _oculusTriggerLeft,out _oculusTriggerLeftDown,out _oculusTriggerLeftUp );
                UpdateAxisButton("Oculus_TriggerRight",0.9f, 0.25f, _oculusTriggerRight,_oculusTriggerRightDown,_oculusTriggerRightUp,
                    out _oculusTriggerRight,out _oculusTriggerRightDown,out _oculusTriggerRightUp );
                break;
            
            case VrPlatform.MIXED_REALITY:
                UpdateAxisButton("MixedReality_TriggerLeft",0.9f, 0.25f, _mixedRealityTriggerLeft,_mixedRealityTriggerLeftDown,_mixedRealityTriggerLeftUp,
                    out _mixedRealityTriggerLeft,out _mixedRealityTriggerLeftDown,out _mixedRealityTriggerLeftUp );
                UpdateAxisButton("MixedReality_TriggerRight",0.9f, 0.25f, _mixedRealityTriggerRight,_mixedRealityTriggerRightDown,_mixedRealityTriggerRightUp,
                    out _mixedRealityTriggerRight,out _mixedRealityTriggerRightDown,out _mixedRealityTriggerRightUp );
                break;
            
            case VrPlatform.VIVE:
                UpdateAxisButton("Oculus_TriggerLeft",0.9f, 0.25f, _viveTriggerLeft,_viveTriggerLeftDown,_viveTriggerLeftUp,
                    out _viveTriggerLeft,out _viveTriggerLeftDown,out _viveTriggerLeftUp );
                UpdateAxisButton("Oculus_TriggerRight",0.9f, 0.25f, _viveTriggerRight,_viveTriggerRightDown,_viveTriggerRightUp,
                    out _viveTriggerRight,out _viveTriggerRightDown,out _viveTriggerRightUp );
                break;

            case VrPlatform.DAYDREAM:
            case VrPlatform.CARDBOARD:
            case VrPlatform.NONE:
                default:
                    break;
        }
    }

    /// <summary>
    /// Edge detector that takes last frame's three flags and writes new ones. Tracing axis values
    /// 0.95, 0.95, 0.5, 0.1, 0.1 from all false gives Down, Pressed, Pressed, Up, then all false. A
    /// Down frame followed directly by a value below 0.25 goes straight to Up.
    /// </summary>
    private void UpdateAxisButton(string axisName, 
        float pressThreshold, 
        float unpressThreshold,
        bool buttonPressed, 
        bool buttonDown, 
        bool buttonUp, 
        out bool newButtonPressed,
        out bool newButtonDown,
        out bool newButtonUp )
    {
        bool buttonPressNow = Input.GetAxis(axisName) > pressThreshold;
        bool buttonUnPressNow = Input.GetAxis(axisName) < unpressThreshold;

        if(buttonPressNow && !buttonDown && !buttonPressed)
        {
            newButtonDown = true;
            newButtonPressed = false;
            newButtonUp = false;
        }
        else if(!buttonUnPressNow && buttonDown)
        {
            newButtonDown = false;
            newButtonPressed = true;
            newButtonUp = false;
        }
        else if(buttonUnPressNow && (buttonDown || buttonPressed))
        {
            newButtonDown = false;
            newButtonPressed = false;
            newButtonUp = true;
        }
        else
        {
            // nothing or still pressed
            newButtonPressed = buttonPressed;
            newButtonDown = false;
            newButtonUp = false;
        }
    }

    private void UpdateTrackingInfo()
    {
        var headsetNameString = XRDevice.model;
        var roomScale = XRDevice.GetTrackingSpaceType();
        var headPosition = Vector3.zero;
        var headRotation = Quaternion.identity;
        var trackedPositionOffset = Vector3.one;
        var trackedRotationOffset = Quaternion.identity;
        var renderScale = XRSettings.renderViewportScale;

        // Polls all node states. Only tracked hand nodes that report both position and rotation
        // are considered.
        var states = new List<XRNodeState>();
        InputTracking.GetNodeStates(states);

        rightHandMoved = leftHandMoved = false;
        foreach (var state in states)
        {
            var type = state.nodeType;
            switch (type)
            {
            case XRNode.LeftHand:
                if (state.tracked && state.TryGetPosition(out var leftHandPosition) &&
                    state.TryGetRotation(out var leftHandRotation))
                {
                    // Changes of 0.1 or less in position, or in the Euler angles compared as a
                    // vector, keep the old pose and leave the moved flag false.
                    if (Vector3.Distance(leftHandPosition, leftHandPose.position) > 0.1f ||
                        Vector3.Distance(leftHandRotation.eulerAngles, leftHandPose.rotation.eulerAngles) > 0.1f)
                    {
                        leftHandPose.position = leftHandPosition;
                        leftHandPose.rotation = leftHandRotation;
                        leftHandMoved = true;
                        leftControllerPresent = true;
                    }
                }

                break;

            case XRNode.RightHand:
                if (state.tracked && state.TryGetPosition(out var rightHandPosition) &&
                    state.TryGetRotation(out var rightHandRotation))
                {
                    if (Vector3.Distance(rightHandPosition, rightHandPose.position) > 0.1f ||
                        Vector3.Distance(rightHandRotation.eulerAngles, rightHandPose.rotation.eulerAngles) > 0.1f)
                    {
                        rightHandPose.position = rightHandPosition;
                        rightHandPose.rotation = rightHandRotation;
                        rightHandMoved = true;
                        rightControllerPresent = true;
                    }
                }

                break;
            }

            

        }

        // A used controller that has not moved for longer than controllerFadeOutSeconds is marked
        // absent. At 90 fps, 5 seconds is about 450 still frames. The timer is not touched while a
        // controller is unused, so it keeps its old value until a moving frame clears it.
        if (controllerFadeOutSeconds > 0)
        {
            if (usingLeftController)
            {
                if (leftHandMoved)
                {
                    leftHandTimer = 0;
                }
                else
                {
                    leftHandTimer += Time.deltaTime;
                    if (leftHandTimer > controllerFadeOutSeconds)
                    {
                        leftControllerPresent = false;
                    }
                }
            }

            if (usingRightController)
            {
                if (rightHandMoved)
                {
                    rightHandTimer = 0;
                }
                else
                {
                    rightHandTimer += Time.deltaTime;
                    if (rightHandTimer > controllerFadeOutSeconds)
                    {
                        rightControllerPresent = false;
                    }
                }
            }
        }


        // Syncs the used flags to the polled presence.
        // SetLeftControllerUsed/SetRightControllerUsed run only when the two disagree.
        if (usingLeftController && !leftControllerPresent)
        {
            SetLeftControllerUsed(false);
        }
        else if (!usingLeftController && leftControllerPresent)
        {
            SetLeftControllerUsed(true);
        }

        if (usingRightController && !rightControllerPresent)
        {
            SetRightControllerUsed(false);
        }
        else if (!usingRightController && rightControllerPresent)
        {
            SetRightControllerUsed(true);
        }
        
        CheckAndFixImpossibleInputCombination();
    }

    /// <summary>
    /// Re-picks the main hand when it names an absent controller, or when it is NONE/UNDEFINED
    /// while some controller is present. If neither remote is visible, UpdateMainHand keeps
    /// returning NONE, so this condition can fire every frame. Reparenting still happens only when
    /// the main hand changes.
    /// </summary>
    private void CheckAndFixImpossibleInputCombination()
    {
        if ((mainHand == Hand.LEFT && !leftControllerPresent) 
            || (mainHand == Hand.RIGHT && !rightControllerPresent)
            || ((mainHand == Hand.UNDEFINED || mainHand == Hand.NONE) &&  (leftControllerPresent || rightControllerPresent)))
        {
            UpdateMainHand();
        }
    }

    /// <summary>
    /// Visibility needs both the used flag and ShowControllers' setting. The main hand is then
    /// re-picked, which may reparent the gaze object.
    /// </summary>
    private void SetLeftControllerUsed(bool newValue)
    {
        Debug.Log("SetLeftControllerUsed: " + newValue);
        usingLeftController = newValue;

        LeftRemote.SetVisibility(usingLeftController && controllersShouldBeVisible);
        // On Daydream the remote object is also activated when used. This method does not
        // deactivate it.
        if (newValue && _vrPlatform == VrPlatform.DAYDREAM)
        {
            LeftRemote.gameObject.SetActive(true);
        }

        UpdateMainHand();
    }

    private void SetRightControllerUsed(bool newValue)
    {
        Debug.Log("SetRightControllerUsed: " + newValue);
        usingRightController = newValue;
        RightRemote.SetVisibility(usingRightController && controllersShouldBeVisible);
        if (newValue && _vrPlatform == VrPlatform.DAYDREAM)
        {
            RightRemote.gameObject.SetActive(true);
        }
        
        UpdateMainHand();
    }
    

    /// <summary>
    /// Per-frame rate from unscaled time, so a frame of 0.02 s gives 50.
    /// </summary>
    private float CalcFps() => 1 / Time.unscaledDeltaTime;


    /// <summary>
    /// ANY uses the same check as FIRE, and NONE is always false. Values outside the enum throw.
    /// </summary>
    public bool GetInput(UnifiedInput input)
    {
        switch (input)
        {
            case UnifiedInput.FIRE:
                return getFireInput();
            case UnifiedInput.BACK:
                return getBackInput();
            case UnifiedInput.ANY:
                return getFireInput();
            case UnifiedInput.NONE:
                return false;
            default:
                throw new ArgumentOutOfRangeException(nameof(input), input, null);
        }
    }

    private bool getBackInput()
    {
        // Escape key release only; no controller maps to BACK.
        return Input.GetKeyUp(KeyCode.Escape);
    }

    /// <summary>
    /// True on the frame Fire1 or a platform trigger is released. A trigger release also records
    /// which hand fired and re-picks the main hand, so this check has side effects. When both
    /// triggers release in the same frame, LEFT is recorded.
    /// </summary>
    private bool getFireInput()
    {
        bool fireKey = Input.GetButtonUp("Fire1");
        bool vrFireKey = false;
        switch (_vrPlatform)
        {
            case VrPlatform.OCULUS:
                vrFireKey = _oculusTriggerLeftUp || _oculusTriggerRightUp;
                if (vrFireKey)
                {
                    lastInputHand = _oculusTriggerLeftUp ? Hand.LEFT : Hand.RIGHT;
                    UpdateMainHand();
                }
                break;
            case VrPlatform.MIXED_REALITY:
                vrFireKey = _mixedRealityTriggerLeftUp || _mixedRealityTriggerRightUp;
                if (vrFireKey)
                {
                    lastInputHand = _mixedRealityTriggerLeftUp ? Hand.LEFT : Hand.RIGHT;
                    UpdateMainHand();
                }
                break;
            case VrPlatform.VIVE:
                vrFireKey = _viveTriggerLeftUp || _viveTriggerRightUp;
                if (vrFireKey)
                {
                    lastInputHand = _viveTriggerLeftUp ? Hand.LEFT : Hand.RIGHT;
                    UpdateMainHand();
                }
                break;
            case VrPlatform.DAYDREAM:
                // Daydream reads a named input button instead of the trigger flags and does not
                // update lastInputHand. CARDBOARD and NONE rely on Fire1 alone.
                vrFireKey = Input.GetButtonUp("Daydream_TpPress");
                break;
        }

        return fireKey || vrFireKey ;
    }
    
    public void ShowControllers(bool newValue)
    {
        // CARDBOARD and NONE never show controllers, whatever is requested. The main hand is not
        // re-picked here.
        controllersShouldBeVisible = newValue && _vrPlatform != VrPlatform.CARDBOARD && _vrPlatform != VrPlatform.NONE;

        // update visibility for already existing controllers too
        LeftRemote.SetVisibility(usingLeftController && controllersShouldBeVisible);
        RightRemote.SetVisibility(usingRightController && controllersShouldBeVisible);
    }

    public void UpdateGazeOrigin()
    {
        // Without a gaze object the main hand resets to UNDEFINED.
        // CheckAndFixImpossibleInputCombination then re-picks it once a controller is present.
        if (GazerObject == null)
        {
            mainHand = Hand.UNDEFINED;
            return;
        }

        switch (mainHand)
        {
            case Hand.NONE:
            case Hand.UNDEFINED:
                // In VR, gaze follows the main camera when no hand is chosen. Without VR or a main
                // camera, the object gets no parent.
                if (_vrPlatform != VrPlatform.NONE && Camera.main != null)
                {
                    GazerObject.SetNewParent(Camera.main.transform, false);
                }
                else
                {
                    GazerObject.SetNewParent(null, false);
                }

                break;
            case Hand.RIGHT:
                GazerObject.SetNewParent(RightRemote.transform, true);
                break;

            case Hand.LEFT:
                GazerObject.SetNewParent(LeftRemote.transform, true);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void UpdateVrPlatform()
    {
        // Re-runs detection after XR settings change. The gaze origin is reparented only if the
        // main hand changes as a result.
        IdentifyVrPlatform();
        UpdateMainHand();
    }

    /// <summary>
    /// A controller is raytraceable when it is used and its remote reports visible. Neither gives
    /// NONE and one gives that hand. Both give lastInputHand, or RIGHT if it is NONE/UNDEFINED, so
    /// a last release on LEFT with both visible picks LEFT.
    /// </summary>
    private void UpdateMainHand()
    {
        const Hand defaultMainHand = Hand.RIGHT;
        var oldMainHand = mainHand;

        bool leftControllerRaytraceable = usingLeftController && LeftRemote.IsVisible();
        bool rightControllerRaytraceable = usingRightController && RightRemote.IsVisible();

        if (!leftControllerRaytraceable && !rightControllerRaytraceable)
        {
            mainHand = Hand.NONE;
        }
        else if (leftControllerRaytraceable && !rightControllerRaytraceable)
        {
            mainHand = Hand.LEFT;
        }
        else if (!leftControllerRaytraceable)
        {
            mainHand = Hand.RIGHT;
        }
        else
        {
            mainHand = lastInputHand != Hand.UNDEFINED && lastInputHand != Hand.NONE
                ? lastInputHand
                : defaultMainHand;
        }
        
        // Cardboard forces NONE whatever controllers report.
        if (_vrPlatform == VrPlatform.CARDBOARD)
        {
            mainHand = Hand.NONE;
        }

        // Reparenting happens only on change, so repeated calls leave the gaze object where it is.
        if (mainHand != oldMainHand)
        {
            UpdateGazeOrigin();
        }
    }

    public void resetQuality()
    {
        // Undoes the cumulative cuts made by the frame-rate adjuster in Update.
        XRSettings.eyeTextureResolutionScale = 1.0f;
    }

    public ControllerType GetControllerType()
    {
        switch (CurrentVrPlatform)
        {
            case VrPlatform.OCULUS:
                // On the OCULUS platform, a model name containing "oculus" gives OCULUS_GO_REMOTE
                // and any other gives GEARVR_REMOTE. MIXED_REALITY, VIVE, CARDBOARD and NONE give
                // UNKNOWN.
                return XRDevice.model.ToLowerInvariant().Contains("oculus")
                    ? ControllerType.OCULUS_GO_REMOTE
                    : ControllerType.GEARVR_REMOTE;
            case VrPlatform.DAYDREAM:
                return ControllerType.DAYDREAM_REMOTE;
            default:
                return ControllerType.UNKNOWN;
        }
    }

    public void OnStareDownStart()
    {
        // Finds the gaze object before re-picking. If the main hand does not change, a newly found
        // object is not reparented by this call.
        if (GazerObject == null)
        {
            GazerObject = FindObjectOfType<Staredown>();
        }

        UpdateMainHand();
    }
}
