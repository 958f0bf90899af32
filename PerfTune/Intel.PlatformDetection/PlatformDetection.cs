using System;
using Intel.PerfTune.ServerUtilities.ProcessorDetails;

namespace Intel.PlatformDetection
{
    /// <summary>
    /// Platform detection from the processor's CPUID: the codename gives the processor type; the
    /// mobile codename (Clarksfield) a mobile platform, the Xeon Phi models (family 6, model 57h
    /// or 85h) a PHI platform, and the other known codenames a desktop.
    /// </summary>
    public class PlatformDetection : IPlatformDetection
    {
        public ProcessorType GetProcessorType()
        {
            string codename = ProcessorDetails.Codename;
            if (codename == null)
            {
                return ProcessorType.Unknown;
            }
            return (ProcessorType)Enum.Parse(typeof(ProcessorType), codename);
        }

        public Platform GetPlatformType()
        {
            if (ProcessorDetails.Family == 6 && (ProcessorDetails.Model == 0x57 || ProcessorDetails.Model == 0x85))
            {
                return Platform.PHI;
            }
            switch (GetProcessorType())
            {
                case ProcessorType.Clarksfield:
                    return Platform.Mobile;
                case ProcessorType.Unknown:
                    return Platform.Unknown;
                default:
                    return Platform.Desktop;
            }
        }
    }
}
