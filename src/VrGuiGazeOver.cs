using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     This component provides gaze detection to Unity game objects.
/// </summary>
public class VrGuiGazeOver : MonoBehaviour, iVrGui {
    public UnityEvent OnGazeOn;
    public UnityEvent OnGazeOff;

    public void Activate() {}

    public void OnGazeEnter() {
        OnGazeOn.Invoke();
    }

    public void OnGazeLeft() {
        OnGazeOff.Invoke();
    }

    public bool IsGazeActivatable() {
        return false; //Not triggered by gazing time
    }

    public void setGazeProgress(float gazeProgress) {
        //Ignore
    }
}
