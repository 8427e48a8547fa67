using UnityEngine;

/// <summary>
/// Just a small script designed to test connection between Normalwave Spiral script and the plugin directory, which has to be altered for each spiral type. 
/// Will not be used in the final release.
/// </summary>
public class ColorSliderTest : MonoBehaviour {

    private Color tempColor1;
    private Color tempColor2;

    public Color color1Start;
    public Color color2Start;

    private Vector3 color1HSV;
    private Vector3 color2HSV;

    public float speed1 = 1f;
    public float speed2 = 1f;
    private float hue1;
    private float hue2;

    private SpiralGenerator spiral;

    private void Start()
    {
        spiral = GetComponent<SpiralGenerator>();       

        Color.RGBToHSV(color1Start, out color1HSV.x, out color1HSV.y, out color1HSV.z);
        Color.RGBToHSV(color2Start, out color2HSV.x, out color2HSV.y, out color2HSV.z);

        hue1 = color1HSV.x;
        hue2 = color2HSV.x;
    }

    // Update is called once per frame
    void Update ()
    {
        hue1 += speed1 * Time.deltaTime;
        // Hue is wrapped back into 0 to 1; e.g. 1.3 becomes 0.3 and -0.2 becomes 0.8.
        hue1 = protectFrequencyBounds(hue1);

        tempColor1 = Color.HSVToRGB(hue1, color1HSV.y, color1HSV.z);
        // The start color's alpha is applied again after the HSV conversion.
        tempColor1.a = color1Start.a;

        spiral.colorStart = tempColor1;

        hue2 += speed2 * Time.deltaTime;
        hue2 = protectFrequencyBounds(hue2);

        tempColor2 = Color.HSVToRGB(hue2, color2HSV.y, color2HSV.z);
        tempColor2.a = color2Start.a;

        spiral.colorEnd = tempColor2;
    }

    /// <summary>
    /// Frequency has to be in the plugin clamps ... otherwise I'm sitting here for hours to identify the error
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    private float protectFrequencyBounds(float f)
    {
        if (f > 1f)
        {
            // Exactly 0 and 1 are kept as they are; each step moves by one, so time grows with the
            // distance from the range.
            for (; f > 1f; f--) ;
        } else if (f < 0f)
        {
            for (; f < 0.0f; f++) ;
        }
      
        return f;
    }
}
