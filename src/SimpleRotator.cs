using UnityEngine;

public class SimpleRotator : MonoBehaviour
{

    public Vector3 rotation;
    public float speed = 1;

    // Use this for initialization
    void Start()
    {

    }
    
    // Update is called once per frame
    void FixedUpdate()
    {
        // Scaling by fixedDeltaTime inside FixedUpdate makes rotation degrees per second per axis,
        // multiplied by speed.
        transform.Rotate(rotation * speed * Time.fixedDeltaTime);
    }
}
