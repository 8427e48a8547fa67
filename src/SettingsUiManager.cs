/*
 * Keeps VR settings toggles and a viewing-angle value in PlayerPrefs. Toggles load from stored
 * ints, with inspector defaults when a key is missing, and each toggle handler stores its value as
 * 1 or 0 and reloads all toggles. Angle presets and step buttons store an angle and then ask every
 * matching scene object to reload its settings.
 */
using UnityEngine;

public class SettingsUiManager : MonoBehaviour
{
    public static string gazeButtonsPrefString = "GazeButtons";
    public static string brainSyncVfxPrefString = "BrainSyncVfx";
    public static string brainSyncSfxPrefString = "BrainSyncSfx";
    public static string startWithWarningPrefString = "StartWithWarning";
    public static string lockSpiralToHeadPrefString = "LockSpiralToHead";
    public static string PositionAnglePrefString = "PositionAngle";

    [SerializeField]
    private bool GazeButtonsDefault;
    [SerializeField]
    private bool BrainSyncVfxDefault = true;
    [SerializeField]
    private bool BrainSyncSfxDefault = true;
    [SerializeField]
    private bool StartWithWarningDefault = true;
    [SerializeField]
    private bool LockSpiralToHeadDefault;

    [SerializeField]
    private VrUGuiToggle GazeButtonsToggle;

    [SerializeField]
    private VrUGuiToggle BrainSyncVfxToggle;

    [SerializeField]
    private VrUGuiToggle BrainSyncSfxToggle;

    [SerializeField]
    private VrUGuiToggle StartWithWarningToggle;

    [SerializeField]
    private VrUGuiToggle LockSpiralToHeadToggle;

    /// <summary>
    /// Preset values for the three preset buttons; the step size and the min and max bound the up
    /// and down adjustments.
    /// </summary>
    [SerializeField]
    private int PositionAngleUpright;

    [SerializeField]
    private int PositionAngleLaidback = -25;

    [SerializeField]
    private int PositionAngleBed = -75;

    [SerializeField]
    private int PositionAngleFinetune = 5;

    [SerializeField]
    private int PositionAngleMin = -85;

    [SerializeField]
    private int PositionAngleMax = 10;

    public void Start()
    {
        ReloadToggleStates();
    }

    private void ReloadToggleStates()
    {
        LoadValueForToggle(GazeButtonsToggle, gazeButtonsPrefString, GazeButtonsDefault);
        LoadValueForToggle(BrainSyncVfxToggle, brainSyncVfxPrefString, BrainSyncVfxDefault);
        LoadValueForToggle(BrainSyncSfxToggle, brainSyncSfxPrefString, BrainSyncSfxDefault);
        LoadValueForToggle(StartWithWarningToggle, startWithWarningPrefString, StartWithWarningDefault);
        LoadValueForToggle(LockSpiralToHeadToggle, lockSpiralToHeadPrefString, LockSpiralToHeadDefault);

        // The spiral lock row is hidden on the DAYDREAM platform, though its stored value is still
        // loaded.
        var mgr = FindObjectOfType<TorradorVrManager>();
        if (mgr && mgr.CurrentVrPlatform == TorradorVrManager.VrPlatform.DAYDREAM)
        {
            LockSpiralToHeadToggle.transform.parent.gameObject.SetActive(false);
        }
    }

    public void SaveAllPrefs()
    {
        PlayerPrefs.SetInt(gazeButtonsPrefString, GazeButtonsToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(brainSyncVfxPrefString, BrainSyncVfxToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(brainSyncSfxPrefString, BrainSyncSfxToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(startWithWarningPrefString, StartWithWarningToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(lockSpiralToHeadPrefString, LockSpiralToHeadToggle.IsOn ? 1 : 0);
    }

    public void UpdateGazeToggle()
    {
        PlayerPrefs.SetInt(gazeButtonsPrefString, GazeButtonsToggle.IsOn ? 1 : 0);

        // Only the gaze toggle notifies scene objects right away, here every Staredown instance.
        SendSettingsEventToClass<Staredown>();
        ReloadToggleStates();
    }

    public void UpdateBrainSyncVfxToggle()
    {
        PlayerPrefs.SetInt(brainSyncVfxPrefString, BrainSyncVfxToggle.IsOn ? 1 : 0);

        ReloadToggleStates();
    }

    public void UpdateBrainSyncSfxToggle()
    {
        PlayerPrefs.SetInt(brainSyncSfxPrefString, BrainSyncSfxToggle.IsOn ? 1 : 0);

        ReloadToggleStates();
    }

    public void UpdateStartWithWarningToggle()
    {
        PlayerPrefs.SetInt(startWithWarningPrefString, StartWithWarningToggle.IsOn ? 1 : 0);

        ReloadToggleStates();
    }

    public void UpdateLockSpiralToggle()
    {
        PlayerPrefs.SetInt(lockSpiralToHeadPrefString, LockSpiralToHeadToggle.IsOn ? 1 : 0);

        ReloadToggleStates();
    }

    public void SetPositionUpright()
    {
        PlayerPrefs.SetInt(PositionAnglePrefString, PositionAngleUpright);
        SendSettingsEventToClass<PositionHandler>();
    }

    public void SetPositionLaidback()
    {
        PlayerPrefs.SetInt(PositionAnglePrefString, PositionAngleLaidback);
        SendSettingsEventToClass<PositionHandler>();
    }

    public void SetPositionBed()
    {
        PlayerPrefs.SetInt(PositionAnglePrefString, PositionAngleBed);
        SendSettingsEventToClass<PositionHandler>();
    }

    /// <summary>
    /// Up lowers the stored value by the step and clamps it; from 0 with step 5 it becomes -5, and
    /// from -83 it stops at -85.
    /// </summary>
    public void AdjustPositionUp()
    {
        var current = PlayerPrefs.GetInt(PositionAnglePrefString, 0);
        current -= PositionAngleFinetune;
        current = Mathf.Max(PositionAngleMin, Mathf.Min(PositionAngleMax, current));
        PlayerPrefs.SetInt(PositionAnglePrefString, current);
        SendSettingsEventToClass<PositionHandler>();
    }

    /// <summary>
    /// Down raises the stored value by the step; from 8 with step 5 it stops at 10.
    /// </summary>
    public void AdjustPositionDown()
    {
        var current = PlayerPrefs.GetInt(PositionAnglePrefString, 0);
        current += PositionAngleFinetune;
        current = Mathf.Max(PositionAngleMin, Mathf.Min(PositionAngleMax, current));
        PlayerPrefs.SetInt(PositionAnglePrefString, current);
        SendSettingsEventToClass<PositionHandler>();
    }

    /// <summary>
    /// Each found object is cast to iSettingsDependency, so T must implement it or the call on the
    /// null cast result throws.
    /// </summary>
    private void SendSettingsEventToClass<T>() where T : Object
    {
        foreach (var dependent in FindObjectsOfType<T>())
        {
            (dependent as iSettingsDependency).ReloadPlayerSettings();
        }
    }

    /// <summary>
    /// Any stored value above zero counts as on.
    /// </summary>
    private void LoadValueForToggle(VrUGuiToggle toggle, string prefString, bool defaultBool)
    {
        int defaultInt = defaultBool ? 1 : 0;
        int value = PlayerPrefs.GetInt(prefString, defaultInt);
        toggle.IsOn = value > 0;
    }
}
