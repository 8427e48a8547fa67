using UnityEngine;

public class LockEffects : MonoBehaviour
{
	public FxPositionManager positionManager;

	// Use this for initialization
	void Start()
	{
		// Locks the spiral to the head once, when this object starts.
		positionManager.LockSpiralToHead();
	}
}
