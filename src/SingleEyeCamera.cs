/*
 * Makes the attached camera render to only one eye at Start: `Left` selects the left-eye mask, and
 * any other value the right.
 */
using UnityEngine;

public class SingleEyeCamera : MonoBehaviour
{
    public enum Eye
    {
        Left,
        Right
    }

    public Eye RenderOnlyToEye;

    private void Start()
    {
        GetComponent<Camera>().stereoTargetEye = (RenderOnlyToEye != Eye.Left) ? StereoTargetEyeMask.Right : StereoTargetEyeMask.Left;
    }
}
