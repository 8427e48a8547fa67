/*
 * Keeps MindSync settings in step between CurrentSessionModel and an optional
 * MindSyncOptionsHandler. The settings are read from the session model on Start and on each
 * SessionLoadedEvent delivered through EventBus, then passed to the handler if one is registered.
 * Assigning mindSyncSettings writes the value back to the session model. The EventBus registration
 * lasts from Start until OnDestroy.
 */
using TorradorSessionMaker;
using OldSessionmaker;
using static Session;
using UnityEngine;

public class MindSyncOptionsViewModel : MonoBehaviour
{
    private Session.MindSyncSettings _mindSyncSettings;

    public Session.MindSyncSettings mindSyncSettings
    {
        get { return _mindSyncSettings; }
        set
        {
            _mindSyncSettings = value;
            CurrentSessionModel.MindSyncSettings = _mindSyncSettings;
        }
    }

    private void Start()
    {
        UpdateFromCurrentSessionModel();

        EventBus.Instance.Register(this);
    }

    private void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }

    private MindSyncOptionsHandler _mindSyncOptionsHandler;

    public void RegisterHandler(MindSyncOptionsHandler mindSyncOptionsHandler)
    {
        // The handler receives whatever the field holds at this moment, which before Start is the
        // field's default value.
        mindSyncOptionsHandler.mindSyncSettings = mindSyncSettings;
        _mindSyncOptionsHandler = mindSyncOptionsHandler;
    }

    public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
    {
        UpdateFromCurrentSessionModel();
    }

    private void UpdateFromCurrentSessionModel()
    {
        // Assigns the backing field rather than the property, so reading from the model does not
        // write the same settings back into it.
        _mindSyncSettings = CurrentSessionModel.MindSyncSettings;

        if (_mindSyncOptionsHandler)
        {
            _mindSyncOptionsHandler.mindSyncSettings = mindSyncSettings;
        }
    }
}
