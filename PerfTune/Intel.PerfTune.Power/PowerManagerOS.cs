/*
 * Takes power mode and battery state from the Windows Forms SystemInformation.PowerStatus
 * snapshot, once in the constructor and again after each WMI power event the base class receives.
 * Update maps the line status and charge-status flags onto the project's enums and assigns them
 * through the base setters, which raise change events only for new values.
 */
using System.Windows.Forms;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Power
{
    public class PowerManagerOS : PowerManagerBase
    {
        public PowerManagerOS()
        {
            Update();
        }

        protected void Update()
        {
            PowerLineStatus oldPls = SystemInformation.PowerStatus.PowerLineStatus;
            BatteryChargeStatus oldCs = SystemInformation.PowerStatus.BatteryChargeStatus;

            switch (oldPls)
            {
                case PowerLineStatus.Online:
                    this.PowerMode = PowerModeInfo.AC;
                    break;
                case PowerLineStatus.Offline:
                    this.PowerMode = PowerModeInfo.DC;
                    break;
                // Any line status other than Online or Offline, such as Unknown, is logged and
                // reported as NotSpecified.
                default:
                    // Unknown
                    LoggerBase<Logger>.TraceError("Unknown PowerLineStatus: {0}", oldPls);
                    this.PowerMode = PowerModeInfo.NotSpecified;
                    break;
            }

            // BatteryChargeStatus is a flag set, so each case matches one exact combination:
            // Charging with High maps to Charging with High, but Charging alone or any unlisted
            // combination falls to the default.
            switch (oldCs)
            {
                case BatteryChargeStatus.Charging | BatteryChargeStatus.High:
                    this.BatteryState = BatteryStateInfo.Charging | BatteryStateInfo.High;
                    break;
                case BatteryChargeStatus.High:
                    this.BatteryState = BatteryStateInfo.High;
                    break;
                case BatteryChargeStatus.Charging | BatteryChargeStatus.Low:
                    this.BatteryState = BatteryStateInfo.Charging | BatteryStateInfo.Low;
                    break;
                case BatteryChargeStatus.Low:
                    this.BatteryState = BatteryStateInfo.Low;
                    break;
                case BatteryChargeStatus.Charging | BatteryChargeStatus.Critical:
                    this.BatteryState = BatteryStateInfo.Charging | BatteryStateInfo.Critical;
                    break;
                case BatteryChargeStatus.Critical:
                    this.BatteryState = BatteryStateInfo.Critical;
                    break;
                case BatteryChargeStatus.NoSystemBattery:
                    this.BatteryState = BatteryStateInfo.NoSystemBattery;
                    break;
                default:
                    // Unknown or Charging
                    LoggerBase<Logger>.TraceError("Unknown BatteryChargeStatus: {0}", oldCs.ToString());
                    this.BatteryState = BatteryStateInfo.NotSpecified;
                    break;
            }
        }

        protected override void ProcessPowerEvent(PowerManagementEvent pme)
        {
            // The base call runs first, so suspend and resume subscribers are told before the
            // status is read again; Update runs for every event type, not only the forwarded ones.
            base.ProcessPowerEvent(pme);
            Update();
        }
    }
}
