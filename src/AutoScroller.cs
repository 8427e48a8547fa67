using UnityEngine;
using UnityEngine.UI;

public class AutoScroller : MonoBehaviour
{
    public ScrollRect scrollRect;
    public bool AutoScroll;
    public float WaitForNextFrame = 0.2f;
    public int ScrollStep = 50;
    public bool scrollDown;

    private float currentScrollOffset;

    // Called when the scene has loaded etc.
    void OnEnable()
    {
        scrollRect = GetComponentInChildren<ScrollRect>();
        if(scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1;
            // The offset is kept in content units; full content height matches normalized position
            // 1, the top.
            currentScrollOffset = scrollRect.content.rect.size.y; 
        }
    }

    // Called when every frame
    void Update()
    {
        if (AutoScroll)
        {
            if (!scrollDown)
            {
                // Scrolling up raises the offset by ScrollStep units per second and stops at the
                // content height.
                currentScrollOffset += ScrollStep * Time.deltaTime;

                if (currentScrollOffset >= scrollRect.content.rect.size.y)
                {
                    currentScrollOffset = scrollRect.content.rect.size.y;
                }
            }
            else
            {
                currentScrollOffset -= ScrollStep * Time.deltaTime;

                if (currentScrollOffset < 0)
                {
                    currentScrollOffset = 0;
                }
            }
      
            // Normalized position is offset over content height; e.g. offset 250 in 500 units of
            // content gives 0.5.
            scrollRect.verticalNormalizedPosition = currentScrollOffset / scrollRect.content.rect.size.y;
        }
    }

    /// <summary>
    ///  Sets the parameters for the autoscroll up.
    /// </summary>
    /// <param name="active">If the autoscroller is activated or not</param>
    public void SetScrollUp(bool active)
    {
        // The offset is derived from the current position, so scrolling resumes where a manual
        // drag left it.
        currentScrollOffset = scrollRect.content.rect.size.y * scrollRect.verticalNormalizedPosition;
        scrollDown = false;
        AutoScroll = active;
    }

    /// <summary>
    ///  Sets the parameters for the autoscroll down.
    /// </summary>
    /// <param name="active">If the autoscroller is activated or not</param>
    public void SetScrollDown(bool active)
    {
        currentScrollOffset = scrollRect.content.rect.size.y * scrollRect.verticalNormalizedPosition;
        scrollDown = true;
        AutoScroll = active;
    }

    public void StopScroll()
    {
        AutoScroll = false;
    }
}
