/*
 * Maps the VR platform to a Water rendering mode. Oculus on Android, Daydream and Cardboard get
 * Simple; Oculus on other runtimes, Mixed Reality and Vive get Reflective; and NONE gets
 * Refractive.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Water;

/// <summary>
/// Picks the Water component's rendering mode once, at start, from the headset platform reported by
/// TorradorVrManager; later platform changes are not picked up.
/// </summary>
public class WaterPerformance : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        // Needs a TorradorVrManager in the scene and a Water component on this object, and
        // FindObjectOfType returns the first active TorradorVrManager it finds.
        TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();
        Water water = GetComponent<Water>();
        switch (vrManager.CurrentVrPlatform)
        {
            case TorradorVrManager.VrPlatform.OCULUS:
                // Oculus is the only case split by runtime: an Android build gets Simple, every
                // other runtime gets Reflective.
                if (Application.platform == RuntimePlatform.Android)
                {
                    water.waterMode = Water.WaterMode.Simple;
                }
                else
                {
                    water.waterMode = Water.WaterMode.Reflective;
                }

                break;
            case TorradorVrManager.VrPlatform.MIXED_REALITY:
                water.waterMode = Water.WaterMode.Reflective;
                break;
            case TorradorVrManager.VrPlatform.VIVE:
                water.waterMode = Water.WaterMode.Reflective;
                break;
            case TorradorVrManager.VrPlatform.DAYDREAM:
                water.waterMode = Water.WaterMode.Simple;
                break;
            case TorradorVrManager.VrPlatform.CARDBOARD:
                water.waterMode = Water.WaterMode.Simple;
                break;
            case TorradorVrManager.VrPlatform.NONE:
                water.waterMode = Water.WaterMode.Refractive;
                break;
            default:
                // An enum value not listed above ends Start with an exception, leaving waterMode
                // as it was set in the inspector.
                throw new ArgumentOutOfRangeException();
        }
    }
}
