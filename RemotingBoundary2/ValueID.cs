using System;
using System.Globalization;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// A knob, monitor or parameter value as it crosses the boundary. It keeps the value in its
    /// natural type (bool, an integer or floating type, decimal, string) and compares by its
    /// normalized decimal, so 5, 5.0f and 5m are the same value and true equals 1.
    /// </summary>
    [Serializable]
    public sealed class ValueID : IEquatable<ValueID>
    {
        // Held as object: Mono's BinaryFormatter cannot read back a boxed number that was written
        // from a field of an interface type (IComparable), so such a value would not cross the wire.
        private readonly object m_Value;

        public ValueID(IComparable value)
        {
            m_Value = value;
        }

        /// <summary>
        /// The type the value was given in; typeof(object) for no value.
        /// </summary>
        public Type NaturalType
        {
            get { return m_Value == null ? typeof(object) : m_Value.GetType(); }
        }

        /// <summary>
        /// The value as a decimal: numbers as they are, bool as 1 or 0, a string parsed in the
        /// invariant culture. Throws for a value that is no number.
        /// </summary>
        public decimal Normalized
        {
            get { return Convert.ToDecimal(m_Value, CultureInfo.InvariantCulture); }
        }

        private bool TryNormalize(out decimal normalized)
        {
            normalized = 0;
            string text = m_Value as string;
            if (text != null)
            {
                return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out normalized);
            }
            try
            {
                normalized = Convert.ToDecimal(m_Value, CultureInfo.InvariantCulture);
                return m_Value != null;
            }
            catch (SystemException)
            {
                return false;
            }
        }

        public bool Equals(ValueID other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            decimal mine, theirs;
            if (TryNormalize(out mine) && other.TryNormalize(out theirs))
            {
                return mine == theirs;
            }
            return Equals(m_Value, other.m_Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ValueID);
        }

        public override int GetHashCode()
        {
            decimal normalized;
            if (TryNormalize(out normalized))
            {
                return normalized.GetHashCode();
            }
            return m_Value == null ? 0 : m_Value.GetHashCode();
        }

        public override string ToString()
        {
            return Convert.ToString(m_Value, CultureInfo.InvariantCulture);
        }

        public static bool operator ==(ValueID left, ValueID right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ValueID left, ValueID right)
        {
            return !(left == right);
        }
    }
}
