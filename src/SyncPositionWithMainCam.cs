/*
 * Follows the camera horizontally. Each frame the local x and z are set to their values at Start
 * plus the camera's local x and z. Local y keeps its value from Start.
 */
using UnityEngine;

public class SyncPositionWithMainCam : MonoBehaviour
{
    private Vector3 offsetPos;

    [SerializeField]
    private Camera MainCam;

    private void Start()
    {
        if (MainCam == null)
        {
            MainCam = Camera.main;
        }
        offsetPos = transform.localPosition;
    }

    private void Update()
    {
        // Example: a start offset of (1,2,3) and camera local position (0.5,1.7,-1) give
        // (1.5,2,2). Without a camera, the object is not moved.
        Vector3 localPosition = offsetPos;
        if (MainCam != null)
        {
            Vector3 camLocalPosition = MainCam.transform.localPosition;
            localPosition.x = offsetPos.x + camLocalPosition.x;
            localPosition.z = offsetPos.z + camLocalPosition.z;
            transform.localPosition = localPosition;
        }
    }
}
