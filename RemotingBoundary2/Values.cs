/*
 * Wraps values for the client side. Value holds only a ValueID and shows its text. KnobValue keeps
 * a raw object converted to a knob's type and derives its ValueID and number from that object.
 * Both expose the number through Operand, and KnobValue uses it for ordering: knob values compare
 * by ID.Normalized, and a value without a number sorts lowest.
 */
using System;
using System.Globalization;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// A value as the client sees it: its id, its display text and its number.
    /// </summary>
    public interface IValue
    {
        ValueID ID { get; }

        string Display { get; }

        decimal? Operand { get; }
    }

    /// <summary>
    /// A plain value, e.g. a monitor's limits and thresholds.
    /// </summary>
    [Serializable]
    public class Value : IValue
    {
        public Value(ValueID id)
        {
            ID = id;
            // A null id gives empty display text and, through Operand, a null number.
            Display = id == null ? string.Empty : id.ToString();
        }

        public ValueID ID { get; private set; }

        public string Display { get; set; }

        public decimal? Operand
        {
            get { return ID == null ? (decimal?)null : ID.Normalized; }
        }
    }

    /// <summary>
    /// One value of a knob, held in the knob's own data type (RawValue is what the device gets).
    /// Values order by their number; a missing (null) value is lower than any other.
    /// </summary>
    [Serializable]
    public class KnobValue : IValue, IComparable<KnobValue>, IComparable, IFormattable
    {
        public KnobValue(Type type, object value)
        {
            // Conversion happens only when the value is not already of the type. Enums go through
            // Enum.ToObject, so an int 2 becomes the member with value 2. Other types go through
            // Convert.ChangeType with the invariant culture, so the string "1.5" becomes float 1.5
            // whatever the user's culture.
            if (value != null && type != null && !type.IsInstanceOfType(value))
            {
                value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            RawValue = value;
            // A value that is not IComparable reaches ValueID as null.
            ID = new ValueID(value as IComparable);
        }

        public ValueID ID { get; private set; }

        public string Display { get; set; }

        public object RawValue { get; private set; }

        public decimal? Operand
        {
            // A null RawValue gives a null number, so CompareTo places this value below every
            // value that has a number.
            get { return RawValue == null ? (decimal?)null : ID.Normalized; }
        }

        public int IntValue
        {
            // Convert.ToInt32 gives 0 for a null RawValue and rounds a fractional value to the
            // nearest even integer, e.g. 2.5 gives 2.
            get { return Convert.ToInt32(RawValue, CultureInfo.InvariantCulture); }
        }

        public bool BooleanValue
        {
            get { return Convert.ToBoolean(RawValue, CultureInfo.InvariantCulture); }
        }

        public float FloatValue
        {
            get { return Convert.ToSingle(RawValue, CultureInfo.InvariantCulture); }
        }

        public int CompareTo(KnobValue other)
        {
            // Any instance is greater than null. Otherwise Nullable.Compare puts a null Operand
            // below any number and treats two nulls as equal.
            return ReferenceEquals(other, null) ? 1 : Nullable.Compare(Operand, other.Operand);
        }

        int IComparable.CompareTo(object obj)
        {
            // An object that is not a KnobValue becomes null here, so this instance compares
            // greater.
            return CompareTo(obj as KnobValue);
        }

        public override string ToString()
        {
            return ToString(null, CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            IFormattable formattable = RawValue as IFormattable;
            // Non-formattable values fall back to Convert.ToString, which gives an empty string
            // for a null RawValue.
            return formattable != null ? formattable.ToString(format, formatProvider) : Convert.ToString(RawValue, formatProvider);
        }

        private static int Compare(KnobValue left, KnobValue right)
        {
            // Handles a null left operand, which CompareTo cannot: null equals null and is lower
            // than any instance, so null < x is true for every non-null x.
            return ReferenceEquals(left, null) ? (ReferenceEquals(right, null) ? 0 : -1) : left.CompareTo(right);
        }

        public static bool operator >(KnobValue left, KnobValue right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <(KnobValue left, KnobValue right)
        {
            return Compare(left, right) < 0;
        }

        public static explicit operator bool(KnobValue value)
        {
            return value.BooleanValue;
        }

        public static explicit operator int(KnobValue value)
        {
            return value.IntValue;
        }

        public static explicit operator float(KnobValue value)
        {
            return value.FloatValue;
        }
    }
}
