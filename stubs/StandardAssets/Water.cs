// Stand-in for Unity's standard-assets water: only its rendering mode.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class Water : MonoBehaviour
    {
        public enum WaterMode { Simple = 0, Reflective = 1, Refractive = 2 }
        public WaterMode waterMode = WaterMode.Refractive;
    }
}
