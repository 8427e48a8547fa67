/*
 * Rotates its transform from mouse movement each frame: yaw from Mouse X, pitch from Mouse Y, or
 * both, scaled by the sensitivities, with pitch clamped between minimumY and maximumY.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]


public class MouseLook : MonoBehaviour
{
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }

    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15f;
    public float sensitivityY = 15f;

    public float minimumX = -360f;
    public float maximumX = 360f;

    public float minimumY = -60f;
    public float maximumY = 60f;

    float rotationY = 0f;

    void Update()
    {
        if (axes == RotationAxes.MouseXAndY)
        {
            // Yaw is read back from the transform, but pitch is kept in rotationY, because
            // localEulerAngles reports angles in 0..360, so -10 would come back as 350 and break
            // the clamp.
            float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            // Rotates relative to the current orientation, with no clamp on this axis.
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    void Start ()
    {
        // Make the rigid body not change rotation
       if (GetComponent<Rigidbody>())
         GetComponent<Rigidbody>().freezeRotation = true;
     }

}
