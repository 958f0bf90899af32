/*
 * An IValue that also says whether it is enabled, settable or needs a reboot.
 */
using Intel.SELRITIA;

namespace Intel.SELRITIA.Tuning
{
    public interface ITuningValue : IValue
    {
        bool IsEnabled { get; }
        bool IsRebootRequired { get; }
        bool IsSettable { get; }
    }

}
