/*
 * Lets power mode and battery state come from registry values under HKEY_LOCAL_MACHINE instead of
 * from the system. When the enable value under the key is nonzero, a RegistryMonitor watches the
 * key, and each change reads the mode and state values again and assigns them through the base
 * setters. When it is zero, both stay NotSpecified, but the base still receives WMI events.
 */
using System;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

namespace Intel.PerfTune.Power
{
    public class PowerManagerReg : PowerManagerBase
    {
        const string REG_PATH = @"SOFTWARE\Intel\XTUservice";
        const string VAL_NAME_ENABLE = "DebugPowerEnabled";
        const string VAL_NAME_POWERMODE = "DebugPowerMode";
        const string VAL_NAME_BATTERYSTATE = "DebugBatteryState";

        public PowerManagerReg()
            : this(REG_PATH)
        {
        }
        public PowerManagerReg(string registryRoot)
        {
            this.registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryRoot);
            if (this.registryKey != null)
            {
                // GetValue returns the default 0 when the value is absent, so a missing enable
                // value leaves monitoring off; a value that is not an integer makes the cast
                // throw.
                int enable = (int)registryKey.GetValue(VAL_NAME_ENABLE, 0);
                if (enable != 0)
                {
                    this.registryMonitor = new RegistryMonitor();
                    this.registryMonitor.Changed += OnRegistryChange;
                    this.registryMonitor.StartMonitor(registryKey.Name);

                    Update();
                }
            }
            else
            {
                LoggerBase<Logger>.TraceWarn("Cannot open registry path: {0}", registryRoot);
            }
        }

        void OnRegistryChange(object sender, EventArgs e)
        {
            Update();
        }

        private void Update()
        {
            if (this.registryKey != null)
            {
                // Raw registry integers are cast straight to the enums, and an absent value gives
                // 0.
                PowerMode = (PowerModeInfo)(int)registryKey.GetValue(VAL_NAME_POWERMODE, 0);
                BatteryState = (BatteryStateInfo)(int)registryKey.GetValue(VAL_NAME_BATTERYSTATE, 0);
            }
        }

	
        protected override void Dispose(bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                if (this.registryMonitor != null)
                    this.registryMonitor.Dispose();

                if (this.registryKey != null)
                    this.registryKey.Dispose();
            }
            base.Dispose(explicitDisposing);
        }

        Microsoft.Win32.RegistryKey registryKey = null;
        RegistryMonitor registryMonitor = null;

        public static bool IsEnabled
        {
            get
            {
                return CheckEnabled(REG_PATH);
            }
        }

        public static bool CheckEnabled(string regPath)
        {
            // Registry.GetValue returns null when the key is missing, and the null test turns that
            // into false.
            object value = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + regPath, VAL_NAME_ENABLE, 0);
            return value != null && (int)value != 0;
        }
    }
}
