/*
 * Each frame, moves this object to the target's world position when one is set.
 */
using UnityEngine;

public class FixPositionToObject : MonoBehaviour {

    public Transform TargetTransform;
	
	void Update ()
    {
        if (TargetTransform != null)
        {
            transform.position = TargetTransform.position;    
        }
    }
}
