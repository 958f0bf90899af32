using System;
using System.Collections.Generic;
using System.Globalization;

namespace Intel.Utilities
{
    /// <summary>
    /// Conversions and copies between the typed and untyped forms of setting values.
    /// </summary>
    public static class TypeHelperFunctions
    {
        /// <summary>
        /// A new dictionary holding the same keys and value references as the given one.
        /// </summary>
        public static IDictionary<TK, TV> CopyDictionaryByRef<TDict, TK, TV>(TDict dictionary)
            where TDict : IDictionary<TK, TV>
        {
            return new Dictionary<TK, TV>(dictionary);
        }

        /// <summary>
        /// Converts a numeric, boolean or enum value to the numeric, boolean or enum type given,
        /// e.g. a boxed double 3.0 to a boxed byte 3, or a boxed int 1 to ThermalControlMode 1.
        /// Null stays null.
        /// </summary>
        public static IComparable ConvertNumericIComparable(Type type, IComparable value)
        {
            if (value == null || value.GetType() == type)
            {
                return value;
            }

            object numeric = value;
            if (value is Enum)
            {
                numeric = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            }

            if (type.IsEnum)
            {
                return (IComparable)Enum.ToObject(type, Convert.ChangeType(numeric, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            }
            return (IComparable)Convert.ChangeType(numeric, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Copies each element into a new list of another (base or interface) type.
        /// </summary>
        public static List<TTo> CopyCollection<TTo, TFrom>(IEnumerable<TFrom> source)
        {
            List<TTo> result = new List<TTo>();
            foreach (TFrom item in source)
            {
                result.Add((TTo)(object)item);
            }
            return result;
        }
    }
}
