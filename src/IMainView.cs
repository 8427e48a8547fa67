/// <summary>
/// The main window of a session maker, as its view model and the transfer server see it.
/// </summary>
public interface IMainView
{
    void UpdateTitle(string title);

    void ShowSummary(bool value);

    void LoadSessionSelection();

    void SaveSessionSelection();

    void UpdateTransmissionStatus(string status);

    void SetTransmissionDone();
}
