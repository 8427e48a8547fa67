/// <summary>
/// An element the gaze pointer, the mouse or the keyboard can select and activate.
/// </summary>
public interface iVrGui
{
    void Activate();

    void OnGazeEnter();

    void OnGazeLeft();

    bool IsGazeActivatable();
}
