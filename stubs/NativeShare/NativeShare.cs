// Stand-in for the NativeShare plugin (the OS share sheet): nothing is shown on a desktop player; the last text
// handed to the share sheet is kept so a test can see what the user would have been offered.
public class NativeShare
{
    private string _text;

    /// <summary>The text of the last share sheet opened, or null.</summary>
    public static string LastSharedText { get; private set; }

    public NativeShare SetText(string text)
    {
        _text = text;
        return this;
    }

    public void Share()
    {
        LastSharedText = _text;
    }
}
