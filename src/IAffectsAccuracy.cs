/// <summary>
/// Something whose activity lowers the crosshairs' accuracy while it is reducing.
/// </summary>
public interface IAffectsAccuracy
{
    bool IsReducing { get; }
}
