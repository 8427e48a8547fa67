/*
 * Returns to the "hub" scene when any key is pressed or, when the same object has a
 * CardboardMagnetSensor, when the cardboard trigger fires.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitSessionOnAnyInput : MonoBehaviour
{
    private void Start()
    {
        if (GetComponent<CardboardMagnetSensor>() != null) // null -> has no script attached
        {
            CardboardMagnetSensor.OnCardboardTrigger += OnCardBoardTrigger;
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added leaves the event unchanged, so this is valid
        // even when Start skipped the subscription.
        CardboardMagnetSensor.OnCardboardTrigger -= OnCardBoardTrigger;
    }

    private void OnCardBoardTrigger()
    {
        QuitSession();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.anyKeyDown)
        {
            QuitSession();
        }
    }

    private void QuitSession()
    {
        TorradorSceneManager.GetInstance().TransitionTo("hub");
    }
}
