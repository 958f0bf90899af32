/*
 * Names hardware limits as keys: fan duty cycle and speed bounds, temperature range bounds for
 * Heceta and Qst in relative and absolute forms, and deltas from a normal maximum.
 */
using Intel.Utilities;

namespace Intel.PerfTune.Config
{
    public class HardwareConfiguration
    {
        /// <summary>
        /// With no explicit values, members are numbered from zero in order, so
        /// Thermals_FanController_DutyCycle_Min is 0 and Thermals_TempInputAbsoluteHecetaRangeMax
        /// is 18; inserting or reordering members shifts the numbers of those after them.
        /// </summary>
        public enum Limits
        {
            Thermals_FanController_DutyCycle_Min,
            Thermals_FanController_DutyCycle_Max,
            Thermals_MaxFanSpeed,
            Thermals_TempMonitor_HecetaRelative_RangeMin,
            Thermals_TempMonitor_HecetaAbsolute_RangeMin,
            Thermals_TempMonitor_QstRelative_RangeMin,
            Thermals_TempMonitor_QstAbsolute_RangeMin,
            Thermals_TempInput_HecetaRelative_RangeMin,
            Thermals_TempInput_HecetaAbsolute_RangeMin,
            Thermals_TempInput_QstRelative_RangeMin,
            Thermals_TempInput_QstAbsolute_RangeMin,
            Thermals_NormalMinDeltaFromNormalMax,
            Thermals_HighWarningDeltaFromNormalMax,
            Thermals_TempMonitor_HecetaRelative_RangeMax,
            Thermals_TempMonitor_HecetaAbsolute_RangeMax,
            Thermals_TempMonitorRelativeQstRangeMaxDelta,
            Thermals_TempMonitor_QstAbsolute_RangeMax,
            Thermals_TempInputRelativeHecetaRangeMax,
            Thermals_TempInputAbsoluteHecetaRangeMax
        }
    }
}
