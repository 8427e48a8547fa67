/*
 * Static helpers that send Unity Analytics custom events. Error and start events add the product
 * name, app version, runtime platform and VR device model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.XR;

/// <summary>
///     Interface to send tracking events
///     handles construction of dictionaries
/// </summary>
public class TrackingManager {
    public static void TrackEvent(string eventname) {
        // Plain events are dropped when Analytics is disabled. TrackError and TrackStart send
        // without this check.
        if (!Analytics.enabled) return;
        Analytics.CustomEvent(eventname);
    }

    public static void TrackEvent(string eventname, IDictionary<string, object> parameters) {
        if (!Analytics.enabled) return;
        Analytics.CustomEvent(eventname, parameters);
    }

    /// <summary>
    /// Returns the expression unchanged, so it can wrap a condition in an if. A false value is also
    /// reported as a "Failed Assertion" event.
    /// </summary>
    public static bool AssertedTracking(bool expression, string description = null) {
        if (expression) return true;

        TrackError(description, "Failed Assertion");
        return false;
    }

    public static void TrackError(string description, string eventName = "Error") {
        // The captured stack includes this method and its callers, which shows where the error was
        // reported.
        var stacktrace = Environment.StackTrace;

        var dict = new Dictionary<string, object>();
        dict.Add("error description", description);
        dict.Add("stacktrace", stacktrace);

        //device/client specific stats
        dict.Add("product", Application.productName);
        dict.Add("version", Application.version);
        dict.Add("platform", Application.platform.ToString());
        dict.Add("VR", getVRPlatformName());

        Analytics.CustomEvent(eventName, dict);
    }

    public static void TrackStart() {
        var dict = new Dictionary<string, object>();
        dict.Add("product", Application.productName);
        dict.Add("version", Application.version);
        dict.Add("platform", Application.platform.ToString());
        dict.Add("VR", getVRPlatformName());

        Analytics.CustomEvent("AppStart", dict);
    }

    /// <summary>
    /// Reports the XR device model when one is present, otherwise "no VR".
    /// </summary>
    private static string getVRPlatformName() {
        if (XRDevice.isPresent)
            return XRDevice.model;

        return "no VR";
    }
}
