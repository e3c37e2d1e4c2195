/// <summary>
/// Lets a component beside a ToggledUI veto its opening or closing.
/// </summary>
public interface IToggleVerifiable
{
    bool CanOpen();
    bool CanClose();
    void NotifyCantOpen();
    void NotifyCantClose();
}
