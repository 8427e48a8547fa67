/*
 * Edits one Session.SubliminalSettings object, the image or the text subliminal settings depending
 * on isForImageSubliminals, taken from CurrentSessionModel when a session is loaded. Text fields
 * call an OnChange handler on each edit, which only publishes an invalid flag, and an OnEndEdit
 * handler, which stores the value through its property only when it parses and passes its rule.
 * Each property setter writes the field and pushes the value key. CheckAndSaveSubliminalSettings
 * then recomputes every invalid flag and assigns the object back to the session only when all
 * eight values pass.
 */
using UnityEngine;
using TorradorSessionMaker;

public class SubliminalSettingsViewModel : DatabindingViewModelBehavior
{

    [SerializeField] bool isForImageSubliminals = false;

    #region KEYS FOR DATABINDING

    public const string KEY_STAYTIME_MAX = "KEY_STAYTIME_MAX";
    public const string KEY_STAYTIME_MIN = "KEY_STAYTIME_MIN";
    public const string KEY_SCALING_MAX = "KEY_SCALING_MAX";
    public const string KEY_SCALING_MIN = "KEY_SCALING_MIN";
    public const string KEY_FADETIME_IN = "KEY_FADETIME_IN";
    public const string KEY_FADETIME_OUT = "KEY_FADETIME_OUT";
    public const string KEY_OPACITY = "KEY_OPACITY";
    public const string KEY_INTERVALL = "KEY_INTERVALL";

    public const string KEY_STAYTIME_MIN_INVALID = "KEY_STAYTIME_MIN_INVALID";
    public const string KEY_STAYTIME_MAX_INVALID = "KEY_STAYTIME_MAX_INVALID";
    public const string KEY_SCALING_MIN_INVALID = "KEY_SCALING_MIN_INVALID";
    public const string KEY_SCALING_MAX_INVALID = "KEY_SCALING_MAX_INVALID";
    public const string KEY_FADEIN_TIME_INVALID = "KEY_FADEIN_TIME_INVALID";
    public const string KEY_FADEOUT_TIME_INVALID = "KEY_FADEOUT_TIME_INVALID";
    public const string KEY_OPACITY_INVALID = "KEY_OPACITY_INVALID";
    public const string KEY_INTERVAL_INVALID = "KEY_INTERVAL_INVALID";

    #endregion

    /// <summary>
    /// Null until the first SessionLoadedEvent. The property getters and setters dereference it
    /// without a check, so they need a loaded session, while UpdateAllValues returns early on null.
    /// </summary>
    private Session.SubliminalSettings currentSubliminalSettings;

    #region ADAPTERS FOR DATABINDING

    /// <summary>
    /// Each adapter follows the same order: store into the settings object, publish the value under
    /// its key, then validate and possibly save. Validation covers all fields because a change to
    /// one bound can flip its partner's flag, for example a StayTimeMax set below StayTimeMin.
    /// </summary>
    public float StayTimeMin 
    { 
        get => currentSubliminalSettings.StayMin;
        set
        {
            currentSubliminalSettings.StayMin = value;
            UpdateValue(KEY_STAYTIME_MIN, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float StayTimeMax
    {
        get => currentSubliminalSettings.StayMax;
        set
        {
            currentSubliminalSettings.StayMax = value;
            UpdateValue(KEY_STAYTIME_MAX, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float ScalingMax
    {
        get => currentSubliminalSettings.ScaleMax;
        set
        {
            currentSubliminalSettings.ScaleMax = value;
            UpdateValue(KEY_SCALING_MAX, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float ScalingMin
    {
        get => currentSubliminalSettings.ScaleMin;
        set
        {
            currentSubliminalSettings.ScaleMin = value;
            UpdateValue(KEY_SCALING_MIN, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float FadeInTime
    {
        get => currentSubliminalSettings.FadeInTime;
        set
        {
            currentSubliminalSettings.FadeInTime = value;
            UpdateValue(KEY_FADETIME_IN, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float FadeOutTime
    {
        get => currentSubliminalSettings.FadeOutTime;
        set
        {
            currentSubliminalSettings.FadeOutTime = value;
            UpdateValue(KEY_FADETIME_OUT, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float Opacity
    {
        get => currentSubliminalSettings.MaxOpacity;
        set
        {
            currentSubliminalSettings.MaxOpacity = value;
            UpdateValue(KEY_OPACITY, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    public float Interval
    {
        get => currentSubliminalSettings.Interval;
        set
        {
            currentSubliminalSettings.Interval = value;
            UpdateValue(KEY_INTERVALL, value);
            CheckAndSaveSubliminalSettings();
        }
    }

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // Registration is what routes SessionLoadedEvent to OnEvent; until that event no settings
        // object is set.
        EventBus.Instance.Register(this);
    }

    void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }

    /// <summary>
    /// Pushes the eight values and then the invalid flags, so a view refreshed on enable also gets
    /// its background colors.
    /// </summary>
    public override void UpdateAllValues()
    {
        if (currentSubliminalSettings == null)
        {
            return;
        }
        UpdateValue(KEY_STAYTIME_MIN, StayTimeMin);
        UpdateValue(KEY_STAYTIME_MAX, StayTimeMax);
        UpdateValue(KEY_SCALING_MAX, ScalingMax);
        UpdateValue(KEY_SCALING_MIN, ScalingMin);
        UpdateValue(KEY_FADETIME_IN, FadeInTime);
        UpdateValue(KEY_FADETIME_OUT, FadeOutTime);
        UpdateValue(KEY_OPACITY, Opacity);
        UpdateValue(KEY_INTERVALL, Interval);
        MarkAllValues();
    }


    #region EVENT HANDLERS (FOR SESSION UPDATE)

    /// <summary>
    /// Picks which of the session's two settings objects this instance edits and refreshes all
    /// bound values from it.
    /// </summary>
    public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
    {
        if(isForImageSubliminals)
        {
            currentSubliminalSettings = CurrentSessionModel.ImageSubliminalsSettings;
        } else
        {
            currentSubliminalSettings = CurrentSessionModel.TextSubliminalSettings;
        }
        
        UpdateAllValues();
    }

    #endregion

    #region BUTTON CLICK HANDLERS CALLED BY TEXTFIELDS

    /// <summary>
    /// OnChange handlers check each edit's text against the currently stored values but never store
    /// anything; text that fails to parse also counts as invalid.
    /// </summary>
    public void OnChangeStayTimeMin(string newValue)
    {
        float value;
        // float.TryParse without a culture uses the current culture, so the decimal separator
        // depends on system settings. Example: with StayTimeMax 5, typing 6 sets the flag to true
        // and typing 3 sets it to false.
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidStayTimeMin(value);

        UpdateValue(KEY_STAYTIME_MIN_INVALID, isInvalid);
    }

    public void OnEndEditStayTimeMin(string newValue)
    {
        float value;
        // Invalid or unparsable text is dropped silently and the settings keep their old value;
        // with StayTimeMax 5, ending an edit at 6 leaves StayTimeMin unchanged.
        if(!float.TryParse(newValue, out value) || IsInvalidStayTimeMin(value)) { return; }

        StayTimeMin = value;
    }

    public void OnChangeStayTimeMax(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidStayTimeMax(value);

        UpdateValue(KEY_STAYTIME_MAX_INVALID, isInvalid);
    }

    public void OnEndEditStayTimeMax(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidStayTimeMax(value)) { return; }

        StayTimeMax = value;
    }

    public void OnChangeScalingMin(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidScalingMin(value);

        UpdateValue(KEY_SCALING_MIN_INVALID, isInvalid);
    }
    public void OnEndEditcalingMin(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidScalingMin(value)) { return; }

        ScalingMin = value;
    }

    public void OnChangeScalingMax(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidScalingMax(value);

        UpdateValue(KEY_SCALING_MAX_INVALID, isInvalid);
    }
    public void OnEndEditcalingMax(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidScalingMax(value)) { return; }

        ScalingMax = value;
    }

    public void OnChangeFadeInTime(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidFadeInTime(value);

        UpdateValue(KEY_FADEIN_TIME_INVALID, isInvalid);
    }

    public void OnEndEditFadeInTime(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidFadeInTime(value)) { return; }

        FadeInTime = value;
    }

    public void OnChangeFadeOutTime(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidFadeOutTime(value);

        UpdateValue(KEY_FADEOUT_TIME_INVALID, isInvalid);
    }

    public void OnEndEditFadeOutTime(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidFadeOutTime(value)) { return; }

        FadeOutTime = value;
    }

    public void OnChangeOpacity(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidOpacity(value);

        UpdateValue(KEY_OPACITY_INVALID, isInvalid);
    }

    public void OnEndEditOpacity(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidOpacity(value)) { return; }

        Opacity = value;
    }

    public void OnChangeInterval(string newValue)
    {
        float value;
        bool isInvalid = !float.TryParse(newValue, out value) || IsInvalidInterval(value);

        UpdateValue(KEY_INTERVAL_INVALID, isInvalid);
    }

    public void OnEndEditInterval(string newValue)
    {
        float value;
        if (!float.TryParse(newValue, out value) || IsInvalidInterval(value)) { return; }

        Interval = value;
    }

    #endregion


    /// <summary>
    /// When a check fails here, the new value has already been written to currentSubliminalSettings
    /// by the calling setter; only the assignment back to CurrentSessionModel is skipped.
    /// </summary>
    private void CheckAndSaveSubliminalSettings()
    {
        // Flags are refreshed first and for all fields, because the rules compare min and max
        // pairs and one change can make its partner valid or invalid.
        MarkAllValues();
        if (IsInvalidStayTimeMin(StayTimeMin) ||
            IsInvalidStayTimeMax(StayTimeMax) ||
            IsInvalidScalingMin(ScalingMin) ||
            IsInvalidScalingMax(ScalingMax) ||
            IsInvalidFadeInTime(FadeInTime) ||
            IsInvalidFadeOutTime(FadeOutTime) ||
            IsInvalidOpacity(Opacity) ||
            IsInvalidInterval(Interval))
        { return; }

        // Assigns the edited object to the session property matching isForImageSubliminals, the
        // same choice OnEvent made when loading.
        if (isForImageSubliminals)
        {
            CurrentSessionModel.ImageSubliminalsSettings = currentSubliminalSettings;
        } else
        {
            CurrentSessionModel.TextSubliminalSettings = currentSubliminalSettings;
        }
        
    }

    private void MarkAllValues()
    {
        UpdateValue(KEY_STAYTIME_MIN_INVALID, IsInvalidStayTimeMin(StayTimeMin));
        UpdateValue(KEY_STAYTIME_MAX_INVALID, IsInvalidStayTimeMax(StayTimeMax));
        UpdateValue(KEY_SCALING_MIN_INVALID, IsInvalidScalingMin(ScalingMin));
        UpdateValue(KEY_SCALING_MAX_INVALID, IsInvalidScalingMax(ScalingMax));
        UpdateValue(KEY_FADEIN_TIME_INVALID, IsInvalidFadeInTime(FadeInTime));
        UpdateValue(KEY_FADEOUT_TIME_INVALID, IsInvalidFadeOutTime(FadeOutTime));
        UpdateValue(KEY_OPACITY_INVALID, IsInvalidOpacity(Opacity));
        UpdateValue(KEY_INTERVAL_INVALID, IsInvalidInterval(Interval));
    }

    /// <summary>
    /// Min and max rules are paired: a minimum must be positive and not above the stored maximum,
    /// and a maximum must be positive and not below the stored minimum, so equal values pass.
    /// Example: with StayTimeMax 4, a min of 4 is valid, but 4.5 and 0 are not.
    /// </summary>
    private bool IsInvalidStayTimeMin(float parsedValue)
    {
        return parsedValue <= 0 || parsedValue > StayTimeMax;
    }

    private bool IsInvalidStayTimeMax(float parsedValue)
    {
        return parsedValue <= 0 || parsedValue < StayTimeMin;
    }

    private bool IsInvalidScalingMin(float parsedValue)
    {
        return parsedValue <= 0 || parsedValue > ScalingMax;
    }

    private bool IsInvalidScalingMax(float parsedValue)
    {
        return parsedValue <= 0 || parsedValue < ScalingMin;
    }

    /// <summary>
    /// Fade times and the interval only need to be non-negative, so 0 is allowed, unlike the min
    /// and max fields.
    /// </summary>
    private bool IsInvalidFadeInTime(float parsedValue)
    {
        return parsedValue < 0;
    }
    private bool IsInvalidFadeOutTime(float parsedValue)
    {
        return parsedValue < 0;
    }

    /// <summary>
    /// Opacity is accepted in the closed range 0 to 1; 1.2 is flagged and never stored by
    /// OnEndEditOpacity.
    /// </summary>
    private bool IsInvalidOpacity(float parsedValue)
    {
        return parsedValue < 0 || parsedValue > 1;
    }

    private bool IsInvalidInterval(float parsedValue)
    {
        return parsedValue < 0;
    }

}
