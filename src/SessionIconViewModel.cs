/*
 * Exposes the current session's icon, and whether its clear button should be interactable, as two
 * databinding keys, reloading both from CurrentSessionModel on enable and on session load or
 * update events. Each property setter stores the value and pushes it to bound views at once.
 * ReloadFromSession sets the icon first because the button state is derived from it. The clear
 * handler nulls the session icon and reloads, which disables the button.
 */
using TorradorSessionMaker;
using UnityEngine;

public class SessionIconViewModel : DatabindingViewModelBehavior
{

    public const string KEY_SESSIONICON = "KEY_SESSIONICON";
    public const string KEY_CLEARBUTTON_INTERACTABLE = "KEY_CLEARBUTTON_INTERACTABLE";

    private Sprite _sessionIcon;
    private bool _clearButtonInteractable;


    public Sprite SessionIcon
    {
        get { return _sessionIcon; }
        set
        {
            _sessionIcon = value;
            UpdateValue(KEY_SESSIONICON, value);
        }
    }

    public bool ClearButtonInteractable
    {
        get { return _clearButtonInteractable; }
        set 
        { 
            _clearButtonInteractable = value;
            UpdateValue(KEY_CLEARBUTTON_INTERACTABLE, value); 
        }
    }



    // Start is called before the first frame update
    void Start()
    {
        EventBus.Instance.Register(this);
    }

    /// <summary>
    /// In Unity OnEnable runs before Start, so the first reload happens before this object is
    /// registered for session events.
    /// </summary>
    private void OnEnable()
    {
        ReloadFromSession();
    }

    private void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }

    public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
    {
        ReloadFromSession();
    }

    public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e)
    {
        ReloadFromSession();
    }

    private void ReloadFromSession()
    {
        SessionIcon = CurrentSessionModel.SessionIcon;
        ClearButtonInteractable = SessionIcon != null;
        UpdateAllValues();
    }

    /// <summary>
    /// Resends both keys, so a view that registers after the values were set gets the clear
    /// button state too.
    /// </summary>
    public override void UpdateAllValues()
    {
        UpdateValue(KEY_SESSIONICON, SessionIcon);
        UpdateValue(KEY_CLEARBUTTON_INTERACTABLE, ClearButtonInteractable);
    }


    #region BUTTON CLICK HANDLERS CALLED BY BUTTONS

    public void OnClearIconClicked()
    {
        CurrentSessionModel.SessionIcon = null;
        ReloadFromSession();
    }

    /// <summary>
    /// Only passes the path on; the bound values change here through ReloadFromSession.
    /// </summary>
    public void LoadIconfile(string filePath)
    {
        CurrentSessionModel.LoadIconFile(filePath);
    }

    #endregion

}
