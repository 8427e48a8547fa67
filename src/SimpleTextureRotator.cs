using UnityEngine;

public class SimpleTextureRotator : MonoBehaviour
{

    public Vector2 rotation;
    public Vector2 tiling;
    public float speedMultiplier = 1;

    private Vector2 temp;

    // Use this for initialization
    void Start()
    {
        tiling = GetComponent<Renderer>().material.mainTextureScale;
    }

    // Update is called once per frame
    void Update()
    {
        temp = GetComponent<Renderer>().material.mainTextureOffset;
        Vector2 newRot = rotation*Time.deltaTime*speedMultiplier;
        newRot.Scale(tiling);
        temp += newRot;
        if (temp.x > 1f)
        {
            temp.x--;
        }
        if (temp.x < -1f)
        {
            temp.x++;
        }
        if (temp.y > 1)
        {
            temp.y--;
        }
        if (temp.y < -1f)
        {
            temp.y++;
        }
        GetComponent<Renderer>().material.mainTextureOffset = temp;
    }

    public void FindNewStartPosition()
    {
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Random.value, Random.value);
    }
}
