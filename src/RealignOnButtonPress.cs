using UnityEngine;

public class RealignOnButtonPress : MonoBehaviour
{
    public FxPositionManager positionManager;

    // Start is called before the first frame update
    private void Start()
    {
        // Subscribes only when a sensor component is on this object; any key press realigns either
        // way.
        if (GetComponent<CardboardMagnetSensor>() != null) // null -> has no script attached
        {
            CardboardMagnetSensor.OnCardboardTrigger += OnCardBoardTrigger;
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event, which would otherwise keep calling a destroyed
        // object.
        CardboardMagnetSensor.OnCardboardTrigger -= OnCardBoardTrigger;
    }

    private void OnCardBoardTrigger()
    {
        Realign();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.anyKeyDown)
        {
            Realign();
        }
    }

    private void Realign()
    {
        // positionManager must be assigned in the inspector, or every key press throws.
        positionManager.RealignSpiralToHead();
    }
}
