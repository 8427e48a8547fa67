/// <summary>
/// Implemented by objects that read player settings and must reread them when a setting changes.
/// </summary>
public interface iSettingsDependency
{
    void ReloadPlayerSettings();
}
