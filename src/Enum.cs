/// <summary>
/// Typed Enum.Parse: the name must match a member exactly (case-sensitive), else ArgumentException.
/// </summary>
public static class Enum<T> where T : struct
{
    public static T Parse(string value)
    {
        return (T)System.Enum.Parse(typeof(T), value);
    }
}
