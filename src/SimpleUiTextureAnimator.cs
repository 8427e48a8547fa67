/*
 * Scrolls the texture of this object's UI Image by moving its material's texture offset every
 * frame. The step is `rotation` times frame time times `speedMultiplier`, scaled per axis by the
 * tiling read once at Start. Each axis is kept near the -1 to 1 range.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleUiTextureAnimator : MonoBehaviour
{
    public float speedMultiplier = 1f;

    public Vector2 rotation;

    private Vector2 offset;

    public Vector2 tiling;

    private void Start()
    {
        tiling = GetComponent<Image>().material.mainTextureScale;
    }

    private void Update()
    {
        offset = GetComponent<Image>().material.mainTextureOffset;
        Vector2 step = rotation * Time.deltaTime * speedMultiplier;
        // Scaling by tiling keeps the visible scroll speed steady as tiling changes. For example,
        // tiling (2,1), rotation (0.5,0), deltaTime 0.1 and speed 1 give a step of (0.1,0).
        step.Scale(tiling);
        offset += step;
        // A single ±1 correction per axis holds the offset near the -1 to 1 range when each
        // frame's step is under 1, so 1.05 becomes 0.05.
        if (offset.x > 1f)
        {
            offset.x -= 1f;
        }
        if (offset.x < -1f)
        {
            offset.x += 1f;
        }
        if (offset.y > 1f)
        {
            offset.y -= 1f;
        }
        if (offset.y < -1f)
        {
            offset.y += 1f;
        }
        GetComponent<Image>().material.mainTextureOffset = offset;
    }

    public void FindNewStartPosition()
    {
        // Each component is drawn from 0 to 1, so the scroll starts from a random point.
        GetComponent<Image>().material.mainTextureOffset = new Vector2(Random.value, Random.value);
    }
}
