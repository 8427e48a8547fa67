// Stand-in for the Unity engine: UnityEngine.XR, reporting no headset unless the host sets one.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand, GameController, TrackingReference, HardwareTracker }
    public enum TrackingSpaceType { Stationary, RoomScale }

    public struct XRNodeState
    {
        public XRNode nodeType { get; set; }
        public bool tracked { get; set; }
        public Vector3 position { internal get; set; }
        public Quaternion rotation { internal get; set; }
        public bool TryGetPosition(out Vector3 p) { p = position; return tracked; }
        public bool TryGetRotation(out Quaternion r) { r = rotation; return tracked; }
    }

    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; internal set; } = "";
        public static string[] supportedDevices { get; internal set; } = new string[0];
        public static bool isDeviceActive { get; internal set; }
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static float renderViewportScale { get; set; } = 1f;

        /// <summary>Only a device in supportedDevices loads.</summary>
        public static void LoadDeviceByName(string deviceName)
        {
            // The name is set at once here; Unity loads the device at the start of the next frame.
            if (Array.IndexOf(supportedDevices, deviceName) >= 0) loadedDeviceName = deviceName;
        }
    }

    public static class XRDevice
    {
        public static bool isPresent { get; internal set; }
        public static string model { get; internal set; } = "";
        public static float refreshRate { get; internal set; }
        /// <summary>
        /// Always Stationary here; Unity reports the tracking space the device actually uses.
        /// </summary>
        public static TrackingSpaceType GetTrackingSpaceType() => TrackingSpaceType.Stationary;
    }

    public static class InputTracking
    {
        internal static readonly List<XRNodeState> states = new List<XRNodeState>();
        public static event Action<XRNodeState> nodeAdded, nodeRemoved, trackingAcquired, trackingLost;

        public static void GetNodeStates(List<XRNodeState> nodeStates)
        {
            nodeStates.Clear();
            nodeStates.AddRange(states);
        }

        internal static void Raise(string which, XRNodeState state)
        {
            var e = which == "added" ? nodeAdded : which == "acquired" ? trackingAcquired : trackingLost;
            if (e != null) Engine.Invoke(() => e(state));
        }

        /// <summary>With XR on, each camera that renders to both eyes takes the tracked CenterEye's pose, as Unity moves it.</summary>
        internal static void MoveCameras()
        {
            foreach (Camera camera in Engine.FindObjects(typeof(Camera)))
                if (camera.enabled && camera.stereoTargetEye == StereoTargetEyeMask.Both) Follow(XRNode.CenterEye, camera.transform);
        }

        /// <summary>With XR on, gives the transform the node's tracked pose.</summary>
        internal static void Follow(XRNode node, Transform transform)
        {
            int i = states.FindIndex(s => s.nodeType == node && s.tracked);
            if (!XRSettings.enabled || i < 0) return;
            transform.localPosition = states[i].position;
            transform.localRotation = states[i].rotation;
        }

        internal static void Clear()
        {
            states.Clear();
            nodeAdded = nodeRemoved = trackingAcquired = trackingLost = null;
        }
    }
}

namespace UnityEngine.SpatialTracking
{
    using UnityEngine.XR;

    /// <summary>While a headset is on, moves its object to the tracked pose of its source each frame.</summary>
    public class TrackedPoseDriver : MonoBehaviour
    {
        public enum TrackedPose { LeftPose = 4, RightPose = 5 }

        public TrackedPose poseSource { get; set; }

        private void Update()
        {
            // Only hand poses exist here, and any source other than LeftPose follows the right
            // hand; Unity's driver also offers head, eye and camera sources and updates again just
            // before rendering.
            InputTracking.Follow(poseSource == TrackedPose.LeftPose ? XRNode.LeftHand : XRNode.RightHand, transform);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    /// <summary>Analytics writes each event to the log.</summary>
    public static class Analytics
    {
        public static bool enabled { get; set; }

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            if (eventData != null) foreach (var kv in eventData) parts.Add(kv.Key + "=" + kv.Value);
            Debug.Log("Analytics event " + customEventName + (parts.Count > 0 ? " {" + string.Join(", ", parts) + "}" : ""));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute { }
}
