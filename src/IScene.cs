/*
 * Abstract base for scene MonoBehaviours that only carries a settable scene name.
 */
using UnityEngine;

public abstract class IScene : MonoBehaviour
{
    public string SceneName { get; set; }
}
