using System;
using System.Collections.ObjectModel;

namespace Intel.GenericParameters.ReadOnly
{
    /// <summary>
    /// Raised with the sender and the property's new value.
    /// </summary>
    public delegate void DelegatePropertyChanged<TSender, TValue>(TSender sender, TValue newValue);

    /// <summary>
    /// How a parameter's allowed values are given: a range, a set, or a list of supported values.
    /// </summary>
    public enum ParameterConstraintTypes
    {
        Continuous,
        Discrete,
        SupportedValues
    }

    /// <summary>
    /// A value that can be read, with its type and a change notification.
    /// </summary>
    public interface IParameterReader
    {
        Type DataType { get; }
        IComparable Value { get; }
        ParameterConstraintTypes ConstraintType { get; }
        event DelegatePropertyChanged<IParameterReader, IComparable> OnValueChanged;
    }

    public interface IParameterReader<T> : IParameterReader
    {
        new T Value { get; }
        new event DelegatePropertyChanged<IParameterReader<T>, T> OnValueChanged;
    }

    /// <summary>
    /// A reader whose value lies in a range.
    /// </summary>
    public interface IParameterReaderContinuousNumeric : IParameterReader
    {
        IComparable Minimum { get; }
        IComparable Maximum { get; }
        event DelegatePropertyChanged<IParameterReaderContinuousNumeric, IComparable> OnMinimumChanged;
        event DelegatePropertyChanged<IParameterReaderContinuousNumeric, IComparable> OnMaximumChanged;
    }

    public interface IParameterReaderContinuousNumeric<T> : IParameterReaderContinuousNumeric, IParameterReader<T>
    {
        new T Minimum { get; }
        new T Maximum { get; }
        new event DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>, T> OnMinimumChanged;
        new event DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>, T> OnMaximumChanged;
    }

    /// <summary>
    /// A reader whose value is one of a list of supported values.
    /// </summary>
    public interface IParameterReaderDiscrete : IParameterReader
    {
        ReadOnlyCollection<IComparable> SupportedValues { get; }
        event DelegatePropertyChanged<IParameterReaderDiscrete, ReadOnlyCollection<IComparable>> OnSupportedValuesChanged;
    }

    public interface IParameterReaderDiscrete<T> : IParameterReaderDiscrete, IParameterReader<T>
    {
        new ReadOnlyCollection<T> SupportedValues { get; }
        new event DelegatePropertyChanged<IParameterReaderDiscrete<T>, ReadOnlyCollection<T>> OnSupportedValuesChanged;
    }
}
