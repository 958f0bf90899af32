/*
 * Declares two sets of parameter keys: one names the settings for manual tuning, such as clocks,
 * voltages, memory timings and bus frequencies, and the other names the options for automatic
 * tuning.
 */
using Intel.Utilities;

namespace Intel.PerfTune.Config
{
    public class InputParameters
    {
        public enum ManualTuning
        {
            CpuMultiplier,
            CpuHostClockFrequency,
            CpuVoltage,
            FsbVoltage,
            MchVoltage,
            MemoryFrequencyMhz,
            ReferenceFrequencyMhz,
            MemoryVoltage,
            FsbLatch,
            tCL,
            tRCD,
            tRP,
            tRASmin,
            CPC,
            tWR,
            PcieFrequency,
            PciFrequency,
            CoolingAndThermals
        }

        /// <summary>
        /// As in ManualTuning, members take implicit values from zero in declaration order, so
        /// AllowReboots is 0 and GmchCooler is 12.
        /// </summary>
        public enum AutoTune
        {
            AllowReboots,
            TuningTarget,
            OptimizeCPU,
            OptimizePCIe,
            OptimizeMemory,
            OptimizeSATA,
            OptimizePCI,
            TuningTime,
            SpecLimit,
            NoiseLimit,
            NumCaseFans,
            CpuCooler,
            GmchCooler
        }

    }
}
