using TorradorSessionMaker;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds the text subliminals string of the current session for data binding.
/// </summary>
public class TextSubliminalsViewModel : DatabindingViewModelBehavior
{
    public const string KEY_TEXTSUBLIMINALS = "TextSubliminals";

    private string _textSubliminals;

    public string TextSubliminals
    {
        get => _textSubliminals;
        set
        {
            _textSubliminals = value;
            UpdateValue(KEY_TEXTSUBLIMINALS, value);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        EventBus.Instance.Register(this);
    }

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

    private void ReloadFromSession()
    {
        // A session without text subliminals shows an empty field rather than keeping the previous
        // text.
        if (CurrentSessionModel.TextSubliminals != null)
        {
            TextSubliminals = CurrentSessionModel.TextSubliminals.Subliminals;
        } else
        {
            TextSubliminals = "";
        }
        UpdateAllValues();
    }

    #region BUTTON CLICK HANDLERS CALLED BY BUTTONS/FIELDS

    /// <summary>
    /// Writes into the session's TextSubliminals object, a new one for a session without, and hands
    /// it back to the session, which marks it unsaved.
    /// </summary>
    public void OnEndEditTextSubliminals(string newValue)
    {
        TextSubliminals = newValue;

            var textSubliminals = CurrentSessionModel.TextSubliminals ?? new Session.TextSubliminals();
            textSubliminals.Subliminals = TextSubliminals;
            CurrentSessionModel.TextSubliminals = textSubliminals;
    }

    #endregion

    public override void UpdateAllValues()
    {
        UpdateValue(KEY_TEXTSUBLIMINALS, TextSubliminals);
    }
    

}
