using System;

namespace Intel.Utilities
{
    /// <summary>
    /// A value together with the type it was stored as.
    /// </summary>
    public interface IValueTypePair
    {
        Type Type { get; set; }
        IComparable Value { get; set; }
    }

    [Serializable]
    public class ValueTypePair : IValueTypePair, IEquatable<IValueTypePair>
    {
        public Type Type { get; set; }
        public IComparable Value { get; set; }

        /// <summary>
        /// Equal when both the types and the values are equal.
        /// </summary>
        public bool Equals(IValueTypePair other)
        {
            return other != null && Type == other.Type && (Value == null ? other.Value == null : Value.Equals(other.Value));
        }
    }
}
