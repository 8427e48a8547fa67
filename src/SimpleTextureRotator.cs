/*
 * Scrolls the renderer's main texture offset each frame at a rate scaled by frame time and tiling,
 * wrapping each axis by one unit whenever it passes 1 or -1; FindNewStartPosition jumps to a
 * random offset.
 */
using UnityEngine;

public class SimpleTextureRotator : MonoBehaviour
{

    public Vector2 rotation;
    public Vector2 tiling;
    public float speedMultiplier = 1;

    private Vector2 offset;

    // Use this for initialization
    void Start()
    {
        tiling = GetComponent<Renderer>().material.mainTextureScale;
    }

    // Update is called once per frame
    void Update()
    {
        offset = GetComponent<Renderer>().material.mainTextureOffset;
        Vector2 newRot = rotation*Time.deltaTime*speedMultiplier;
        newRot.Scale(tiling);
        offset += newRot;
        // Shifting by a whole unit keeps the offset near the -1 to 1 range.
        if (offset.x > 1f)
        {
            offset.x--;
        }
        if (offset.x < -1f)
        {
            offset.x++;
        }
        if (offset.y > 1)
        {
            offset.y--;
        }
        if (offset.y < -1f)
        {
            offset.y++;
        }
        GetComponent<Renderer>().material.mainTextureOffset = offset;
    }

    public void FindNewStartPosition()
    {
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Random.value, Random.value);
    }
}
