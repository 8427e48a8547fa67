/*
 * Counts down a timer each frame and asks the spiral changer for the next spiral whenever the
 * interval elapses.
 */
using UnityEngine;

public class AttractModeManager : MonoBehaviour
{
    [SerializeField]
    private SpiralChanger spiralChanger;
    [SerializeField]
    private float SpiralChangeIntervall = 6.66f;

    private float spiralChangeTimer;

    // Use this for initialization
    void Start()
    {
        spiralChangeTimer = SpiralChangeIntervall;	
	}
	
	// Update is called once per frame
	void Update()
    {
        spiralChangeTimer -= Time.deltaTime;
        if(spiralChangeTimer < 0)
        {
            // Adding rather than resetting keeps the overshoot, so -0.02 becomes 6.64.
            spiralChangeTimer += SpiralChangeIntervall;
            spiralChanger.NextSpiral();
        }
	}
}
