using UnityEngine;

/// <summary>
/// Tilts its transform about x to the viewing angle kept in the player settings (0 when unset).
/// </summary>
public class PositionHandler : MonoBehaviour, iSettingsDependency
{
    private void Start()
    {
        ReloadPlayerSettings();
    }

    public void ReloadPlayerSettings()
    {
        int angle = PlayerPrefs.GetInt(SettingsUiManager.PositionAnglePrefString, 0);
        Vector3 euler = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(angle, euler.y, euler.z);
    }
}
