using System.Text.RegularExpressions;

public static class UserInputConstants
{
    /// <summary>
    /// Anything but printable ASCII.
    /// </summary>
    public static readonly Regex DisallowedChatCharacters = new Regex("[^\\x20-\\x7E]");
}
