/*
 * Fills four UI Text labels with a session summary for a SummaryViewModel, which it creates on
 * Start and which drives it through the ISummaryView setters. The looping flag is shown as Yes or
 * No.
 */
using TorradorSessionMaker;
using UnityEngine;
using UnityEngine.UI;

public class SummaryViewFlat : MonoBehaviour, ISummaryView
{
    [SerializeField] Text textName;         // Label
    [SerializeField] Text textDescription;  // Label
    [SerializeField] Text textLength;       // Label
    [SerializeField] Text textIsLooping;    // Label

    private SummaryViewModel summaryViewModel;

    // Start is called before the first frame update
    void Start()
    {
        summaryViewModel = new SummaryViewModel();
        summaryViewModel.Init(this);
    }

    private void OnDestroy()
    {
        // The view model lives as long as this component: created in Start, shut down and released
        // here.
        summaryViewModel.Shutdown();
        summaryViewModel = null;
    }

    public void SetTitle(string value)
    {
        textName.text = value;
    }

    public void SetDescription(string value)
    {
        textDescription.text = value;
    }

    public void SetLength(string value)
    {
        textLength.text = value;
    }

    public void SetLooping(bool value)
    {
        textIsLooping.text = value ? "Yes" : "No";
    }

}
