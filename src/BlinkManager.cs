using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// This class manages the strobe that changes the color of the side walls.
/// Frequencies above the target frame rate use a sine based strobe, lower ones toggle the images on a timer.
/// </summary>
public class BlinkManager : MonoBehaviour
{
    public bool TurnedOn;
    private float twoDeeIntensityAmplifier = 2.5f;

    private double timer, newStrobeMethodTimer, toggleTime, _frequency;
    [SerializeField]
    private bool newStrobeMethod = true;
    public float Intensity;
    public float startFrequency;

    public float alphaOn, alphaOff;

    public Image LeftImage2D, RightImage2D, LeftImageStereo, RightImageStereo;
    private Image LeftImage, RightImage;

    private bool leftOn;
    public bool syncLeftRight;

    public double Frequency
    {
        get { return _frequency; }
        set
        {
            // Frequency is held at 0.001 or more so toggleTime stays finite; at 0.001 one toggle
            // takes 1000 seconds.
            _frequency = (0.001 > value) ? 0.001 : value;
            toggleTime = 1d / _frequency;
        }
    }

    void Start ()
    {
        SetupImages();
        
        Frequency = startFrequency;
        if (XRSettings.enabled)
        {
            // In XR the amplifier is 1, so flat screens show the strobe 2.5 times brighter at the
            // same intensity.
            twoDeeIntensityAmplifier = 1f;

        }
    }

    /// <summary>
    /// Sets up the images according to the X r settings. E.g. if in VR mode then use the stereo images, else use the mono images.
    /// </summary>
    private void SetupImages()
    {
        if (XRDevice.isPresent)
        {
            LeftImageStereo.gameObject.SetActive(true);
            RightImageStereo.gameObject.SetActive(true);
            LeftImage = LeftImageStereo;
            RightImage = RightImageStereo;
            LeftImage2D.gameObject.SetActive(false);
            RightImage2D.gameObject.SetActive(false);
        }
        else
        {
            LeftImage2D.gameObject.SetActive(true);
            RightImage2D.gameObject.SetActive(true);
            LeftImage = LeftImage2D;
            RightImage = RightImage2D;
            LeftImageStereo.gameObject.SetActive(false);
            RightImageStereo.gameObject.SetActive(false);
        }
        // Both sides start off, so nothing shows before the strobe is turned on.
        ShowImage(LeftImage, false);
        ShowImage(RightImage, false);
    }

    /// <summary>
    /// Turns on/off the blink strobe.
    /// </summary>
    /// <param name="value">bool if on or off</param>
    public void SetTurnedOn(bool value)
    {
        TurnedOn = value;
        if(!TurnedOn)
        {
            ShowImage(LeftImage, false);
            ShowImage(RightImage, false);
        }
    }
	
	
	// Update is called once per frame
	void Update ()
    {
        if(!TurnedOn)
        {
            return;
        }

        // Above the target frame rate a per-frame toggle can't follow, so the phase is sampled
        // from a sine instead.
        if (Frequency > Application .targetFrameRate)
        {
            
            newStrobeMethodTimer += Frequency * Time.deltaTime;
            
            // Wrapped by 2, the period of sin(PI*t), so the phase goes on unbroken.
            while (newStrobeMethodTimer > 2d)
            {
                newStrobeMethodTimer -= 2d;
            }

            // The timer grows by one every 1/Frequency seconds, and sin(PI*t) changes sign at each
            // integer; e.g. Frequency 40 gives a 20 Hz on/off cycle.
            float x = Mathf.Sin(Mathf.PI * (float) newStrobeMethodTimer);

            ShowImage(LeftImage, x > 0);

            if(syncLeftRight)
            {
                ShowImage(RightImage,x > 0);
            } else
            {
                // Unsynced, the right side shows the opposite phase, so the sides alternate.
                ShowImage(RightImage, !(x > 0));
            }
        }
        else
        {
            timer -= Time.deltaTime;
            // Looping catches up when a frame is longer than toggleTime, and the remainder is kept
            // so timing doesn't drift.
            while (timer < 0d)
            {
                timer += toggleTime;
                ToggleBlink();
            }
        }
    }
    private void ToggleBlink()
    {
        ShowImage(LeftImage, leftOn);

        if (syncLeftRight)
        {
            ShowImage(RightImage, leftOn);
        }
        else
        {
            ShowImage(RightImage, !leftOn);
        }

        leftOn = !leftOn;
    }

    private void ShowImage(Image image, bool shouldShow)
    {
        Color c = image.color;
        // The on alpha is capped at 1; e.g. intensity 1, alphaOn 0.6 and amplifier 2.5 give 1.5,
        // shown as 1. The off alpha is not scaled.
        c.a = shouldShow ? Mathf.Min(1f, Intensity * alphaOn * twoDeeIntensityAmplifier) : alphaOff;
        image.color = c;
    }

    private void SetImageAlpha(Image image, float alpha)
    {
        Color c = image.color;
        c.a = Mathf.Min(1f, alpha * Intensity * alphaOn * twoDeeIntensityAmplifier);
        image.color = c;
    }

}
