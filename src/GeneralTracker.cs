/*
 * Reports the app start to TrackingManager once per run. The object survives scene loads, and the
 * static trackedStart flag stops later copies from enabling Analytics or reporting the start
 * again.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.XR;
using Debug = UnityEngine.Debug;

public class GeneralTracker : MonoBehaviour {

    /// <summary>
    /// Static, so it is shared by every instance and stays set for the rest of the run once
    /// TrackStart has passed.
    /// </summary>
    public static bool trackedStart = false;

    // Use this for initialization
    void Start() {
        DontDestroyOnLoad(this);
        TrackStart();
    }

    private void TrackStart() {
        if (trackedStart) {
            return;
        }
        Analytics.enabled = true;
        trackedStart = true;
        TrackingManager.TrackStart();
    }

    private string getVRPlatformName() {
        if (XRDevice.isPresent) {
            return XRDevice.model;
        } else {
            return "no VR";
        }
    }

}
