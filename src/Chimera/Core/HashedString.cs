namespace Chimera.Core
{
    /// <summary>
    /// A string with its hash worked out once, so that comparing and looking up by it is cheap. Two
    /// hashed strings are equal when their strings are.
    /// </summary>
    public class HashedString
    {
        private readonly string _value;
        private readonly int _hash;

        public HashedString(string value)
        {
            _value = value;
            _hash = value.GetHashCode();
        }

        public string AsString
        {
            get { return _value; }
        }

        /// <summary>
        /// A null string gives a null HashedString.
        /// </summary>
        public static implicit operator HashedString(string value)
        {
            return value == null ? null : new HashedString(value);
        }

        public static bool operator ==(HashedString a, HashedString b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a._hash == b._hash && a._value == b._value);
        }

        public static bool operator !=(HashedString a, HashedString b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as HashedString;
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
