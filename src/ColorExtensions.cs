using UnityEngine;

public static class ColorExtensions
{
    /// <summary>
    /// The colour as RRGGBB hex, as rich-text colour tags take it (alpha is left out).
    /// </summary>
    public static string ToHexString(this Color color)
    {
        Color32 color32 = color;
        return string.Format("{0:X2}{1:X2}{2:X2}", color32.r, color32.g, color32.b);
    }
}
