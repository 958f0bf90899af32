using System;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Profiles
{
    /// <summary>
    /// Holds while the system runs on the power source its parameter names ("AC" or "DC").
    /// </summary>
    [ProfileCondition("PowerSource")]
    public class PowerSourceCondition : PowerConditionBase
    {
        private PowerModeInfo lastMode;

        public PowerSourceCondition()
        {
            lastMode = PowerMode;
        }

        protected override Boolean OnPowerModeChanged()
        {
            bool changed = PowerMode != lastMode;
            lastMode = PowerMode;
            return changed;
        }

        protected override Boolean PerformEvaluate(String parameter)
        {
            return PowerMode == (PowerModeInfo)Enum.Parse(typeof(PowerModeInfo), parameter, true);
        }
    }

    /// <summary>
    /// Holds while the battery state has every flag its parameter names (e.g. "Low" or "Critical").
    /// </summary>
    [ProfileCondition("BatteryState")]
    public class BatteryStateCondition : PowerConditionBase
    {
        private BatteryStateInfo lastState;

        public BatteryStateCondition()
        {
            lastState = BatteryState;
        }

        protected override Boolean OnPowerModeChanged()
        {
            bool changed = BatteryState != lastState;
            lastState = BatteryState;
            return changed;
        }

        protected override Boolean PerformEvaluate(String parameter)
        {
            var wanted = (BatteryStateInfo)Enum.Parse(typeof(BatteryStateInfo), parameter, true);
            return (BatteryState & wanted) == wanted;
        }
    }
}
