/*
 * Parses a dotted version string into integer parts and orders versions part by part, padding the
 * shorter one with zeros. Equality, the hash and both ordering operators all agree with that
 * padded comparison.
 */
using System;
using System.Linq;

namespace Chimera.Core
{
    /// <summary>
    /// A dotted version such as "1.1.0", compared part by part; a missing part counts as 0, so "1.1"
    /// equals "1.1.0".
    /// </summary>
    public class Version
    {
        private readonly int[] _parts;

        public Version(string version)
        {
            // Each dot-separated piece is parsed on its own, so "" gives the single part 0 and
            // "1..2" gives 1, 0, 2.
            _parts = version.Trim().Split('.').Select(ParsePart).ToArray();
        }

        /// <summary>
        /// The leading digits of a part ("3b" is 3, no digits is 0).
        /// </summary>
        private static int ParsePart(string part)
        {
            string digits = new string(part.TakeWhile(char.IsDigit).ToArray());
            return digits.Length > 0 ? int.Parse(digits) : 0;
        }

        private static int Compare(Version a, Version b)
        {
            for (int i = 0; i < Math.Max(a._parts.Length, b._parts.Length); i++)
            {
                // Example: 1.2 against 1.2.1 compares 0 with 1 at index 2 and returns -1.
                int difference = (i < a._parts.Length ? a._parts[i] : 0).CompareTo(i < b._parts.Length ? b._parts[i] : 0);
                if (difference != 0)
                {
                    return difference;
                }
            }
            return 0;
        }

        public static bool operator <(Version a, Version b)
        {
            return Compare(a, b) < 0;
        }

        public static bool operator >(Version a, Version b)
        {
            return Compare(a, b) > 0;
        }

        public static bool operator ==(Version a, Version b)
        {
            // Two nulls are equal; a null and a version never are.
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && Compare(a, b) == 0);
        }

        public static bool operator !=(Version a, Version b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as Version;
        }

        public override int GetHashCode()
        {
            // Trailing zeros are dropped so that equal versions hash alike: 1.1 and 1.1.0 both
            // hash "1.1".
            return string.Join(".", _parts.Reverse().SkipWhile(p => p == 0).Reverse()).GetHashCode();
        }

        public override string ToString()
        {
            // Prints the parsed numbers, so "1.03b" prints as "1.3".
            return string.Join(".", _parts);
        }
    }
}
