/*
 * Keeps the screen from sleeping. Start records the current sleep timeout and then sets it to -1,
 * which Unity treats as never sleep. ResetSleepTimeout restores the recorded value.
 */
using UnityEngine;

public class SleepManager : MonoBehaviour
{
    private int originalSleepTimeout;

    private void Start()
    {
        originalSleepTimeout = Screen.sleepTimeout;
        DisableSleepTimeout();
    }

    public void ResetSleepTimeout()
    {
        Screen.sleepTimeout = originalSleepTimeout;
    }

    public void DisableSleepTimeout()
    {
        Screen.sleepTimeout = -1;
    }
}
