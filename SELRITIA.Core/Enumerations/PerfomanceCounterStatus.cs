/*
 * Possible states of a performance counter: ready, or one of several failure kinds.
 */
namespace Intel.SELRITIA.Enumerations
{
    internal enum PerfomanceCounterStatus
    {
        Ready,
        Disabled,
        AccessDenied,
        NotSupported,
        Win32Error,
        InvalidOperation,
        Unknown
    }
    
}
