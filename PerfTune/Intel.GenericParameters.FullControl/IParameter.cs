using Intel.GenericParameters.Input;

namespace Intel.GenericParameters.FullControl
{
    /// <summary>
    /// A parameter that also carries the name of the item it stands for.
    /// </summary>
    public interface IParameter : IParameterInput
    {
        string ItemIdString { get; set; }
    }
}
