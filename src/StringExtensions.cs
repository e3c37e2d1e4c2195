/*
 * Extends strings with case-insensitive enum parsing and an edit distance kept in two rolling rows
 * of the usual table.
 */
using System;

public static class StringExtensions
{
    public static T ToEnum<T>(this string value) where T : struct
    {
        // A name that matches no member of T makes Enum.Parse throw.
        return (T)Enum.Parse(typeof(T), value, true);
    }

    /// <summary>
    /// The fewest single-character insertions, deletions and substitutions that turn one text into
    /// the other.
    /// </summary>
    public static int LevenshteinDistance(this string value, string other)
    {
        // Entry j holds the distance from value's first i characters to other's first j; for
        // example "cat" to "cut" ends at 1.
        int[] previous = new int[other.Length + 1];
        int[] current = new int[other.Length + 1];
        for (int j = 0; j <= other.Length; j++)
        {
            previous[j] = j;
        }
        for (int i = 1; i <= value.Length; i++)
        {
            current[0] = i;
            for (int j = 1; j <= other.Length; j++)
            {
                int substitution = previous[j - 1] + (value[i - 1] == other[j - 1] ? 0 : 1);
                current[j] = Math.Min(substitution, Math.Min(previous[j], current[j - 1]) + 1);
            }
            int[] swap = previous;
            previous = current;
            current = swap;
        }
        return previous[other.Length];
    }
}
