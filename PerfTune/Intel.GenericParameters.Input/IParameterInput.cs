using System;
using Intel.GenericParameters.ReadOnly;

namespace Intel.GenericParameters.Input
{
    /// <summary>
    /// A parameter whose value can also be set, while IsValueWritable.
    /// </summary>
    public interface IParameterInput : IParameterReader
    {
        new IComparable Value { get; set; }
        bool IsValueWritable { get; }
        event DelegatePropertyChanged<IParameterInput, bool> OnIsValueWritableChanged;
    }

    public interface IParameterInput<T> : IParameterInput, IParameterReader<T>
    {
        new T Value { get; set; }
    }

    /// <summary>
    /// A settable parameter whose value is one of its supported values.
    /// </summary>
    public interface IParameterInputDiscrete<T> : IParameterInput<T>, IParameterReaderDiscrete<T>
    {
    }
}
