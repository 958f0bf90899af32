/*
 * Builds per-item capability tables for thermal monitoring and fan control: for each ItemId it
 * records an allowed range, whether it can be written, whether a change needs a reboot, and
 * whether a temperature is relative. Fan controller setup reads m_Config and
 * MappingFanControllerToFans, so both must be filled before the byte overload of
 * _EnableFanController runs. That overload computes one duty cycle range and registers it through
 * the ItemId overload, once per setting. _GetTempDefaults supplies three fixed thresholds for a
 * sensor usage, and _GetTempLimits turns such thresholds and a nominal value into the monitor and
 * warning limits.
 */
namespace Intel.PerfTune.DeviceData.Thermals
{
    using Intel.PerfTune.Config;
    using Intel.PerfTune.CommonDefs;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System;

    class BaseThermalInfo
    {
        /// <summary>
        /// Keyed by fan controller number; the value lists the fan ids that controller drives. A
        /// missing key and an empty array are treated alike, as an unassigned controller.
        /// </summary>
        public readonly IDictionary<byte, byte[]> MappingFanControllerToFans = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Filled through _AddRange with Dictionary.Add, so a second range for the same ItemId
        /// throws ArgumentException.
        /// </summary>
        public readonly IDictionary<ItemId, IRange> Ranges = new Dictionary<ItemId, IRange>();
        public readonly IDictionary<ItemId, bool> IsWritable = new Dictionary<ItemId, bool>();
        public readonly IDictionary<ItemId, bool> RebootRequired = new Dictionary<ItemId, bool>();
        public readonly IDictionary<ItemId, bool> IsRelativeTemp = new Dictionary<ItemId, bool>();

        /// <summary>
        /// Starts null; the byte overload of _EnableFanController reads it without a check, so it
        /// must be set before that call.
        /// </summary>
        protected ManualTuneConfig m_Config = null;
        protected object m_Lock = new object();

        public readonly Dictionary<TempUsagesSensors, float> NormalMaxTemps = new Dictionary<TempUsagesSensors, float>();

        /// <summary>
        /// Rejects an id outside the inclusive range [min_id, max_id] before anything is stored, so
        /// a failed check leaves Ranges unchanged; a duplicate id still throws from Ranges.Add.
        /// </summary>
        protected void _AddRange(ItemId id, IRange range, ItemId min_id, ItemId max_id)
        {
            if (id < min_id)
                throw new System.ArgumentException("id must be within [min_id,max_id]");
            if (id > max_id)
                throw new System.ArgumentException("id must be within [min_id,max_id]");
            Ranges.Add(id, range);
        }
        /// <summary>
        /// Limits the id to the fan controller block, which ends just before the off-mode block,
        /// then marks it writable with no reboot. Ranges is filled first, so a bad or repeated id
        /// throws before IsWritable and RebootRequired change.
        /// </summary>
        protected void _EnableFanController(ItemId id, MonitorRange<float> range)
        {
            _AddRange(id, range, ItemId.RESERVED_ITEM_FANCONTROLLER_START, ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_START - 1);
            IsWritable.Add(id, true);
            RebootRequired.Add(id, false);
        }
        /// <summary>
        /// Works out one duty cycle range for controller i and registers it for controller i's item
        /// under each setting in fan_controller_settings.
        /// </summary>
        protected void _EnableFanController(byte i, IEnumerable<ItemId> fan_controller_settings)
        {
            float overall_min = 0, overall_max = 0;

            if ((!MappingFanControllerToFans.ContainsKey(i)) || (MappingFanControllerToFans[i].Length == 0))
            {
                // By default not assigned to any fan
                overall_min = m_Config.DefaultFanControllerDutyCycleMin;
                overall_max = m_Config.DefaultFanControllerDutyCycleMax;
            }
            else // This fan controller is tied to one or more fans
                foreach (byte fan_id in MappingFanControllerToFans[i])
                {
                    float? min, max;
                    // Limits are looked up by the controller number i, and each missing bound
                    // falls back to the configured default.
                    if (!m_Config.FanControllerLimits.ContainsKey(i))
                    {
                        min = m_Config.DefaultFanControllerDutyCycleMin; max = m_Config.DefaultFanControllerDutyCycleMax;
                    }
                    else
                    {
                        var limits_for_fan = m_Config.FanControllerLimits[i];
                        min = limits_for_fan.ContainsKey(HardwareConfiguration.Limits.Thermals_FanController_DutyCycle_Min) ? limits_for_fan[HardwareConfiguration.Limits.Thermals_FanController_DutyCycle_Min] : m_Config.DefaultFanControllerDutyCycleMin;
                        max = limits_for_fan.ContainsKey(HardwareConfiguration.Limits.Thermals_FanController_DutyCycle_Max) ? limits_for_fan[HardwareConfiguration.Limits.Thermals_FanController_DutyCycle_Max] : m_Config.DefaultFanControllerDutyCycleMax;
                    }
                    // Both bounds keep the largest value seen, starting from 0, so in this branch
                    // overall_min can't go below 0. Example: limits of 20 and 80 give overall_min
                    // 20 and overall_max 80.
                    overall_min = (min.Value > overall_min) ? min.Value : overall_min;
                    overall_max = (max.Value > overall_max) ? max.Value : overall_max;
                }

            // Keeps the result within 0..100: a negative minimum from the default branch is raised
            // to 0 and a maximum above 100 is lowered to 100.
            if (overall_min < 0) overall_min = 0;
            if (overall_max > 100) overall_max = 100;

            var range = new MonitorRange<float>(overall_min, overall_max);
            // Each setting id is the base of a block with one item per controller, so controller i
            // uses base + i; e.g. controller 2 gets base + 2. All of these items share the one
            // range object.
            foreach (var setting_id in fan_controller_settings)
                _EnableFanController((ItemId)((int)setting_id + i), range);
        }
        protected enum _Thresholds { NormalMax = 0, NormalMin, RangeMax, RangeMinLWarning, HWarning, Nominal };

        /// <summary>
        /// Every case sets all three outputs with noncrit below crit below nre, in steps of 5 or
        /// 10; e.g. usage 1 gives 85, 95 and 105. Which usage reaches a given case depends on the
        /// numbering of ItemId from CPU_CORE_TEMPERATURE_MONITOR onward.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected void _GetTempDefaults(byte tempusage, out float noncrit, out float crit, out float nre)
        {
            // tempusage counts from 1, so usage 1 maps to CPU_CORE_TEMPERATURE_MONITOR; usage 0 or
            // an unlisted value falls to default and throws.
            switch ((ItemId)((int)ItemId.CPU_CORE_TEMPERATURE_MONITOR - 1 + tempusage))
            {
                case ItemId.CPU_CORE_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_TARGET_TMAX:
                case ItemId.CPU_CORE2_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_EC_THROTTLE:
                case ItemId.CPU_CORE3_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_HARDWARE_PROCHOT:
                case ItemId.CPU_CORE4_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_VR_HOT:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.CPU_DIE_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_HOT:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.ICH_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_CRITICAL:
                    noncrit = 100f; crit = 110f; nre = 120f;
                    break;

                case ItemId.MCH_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_HOT_ALERT:
                    noncrit = 80f; crit = 90f; nre = 100f;
                    break;

                case ItemId.VR_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_TSKIN_EVENT:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.MEM_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_THERMAL_TOLERANCE:
                case ItemId.MEM2_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_AMBIENT:
                case ItemId.MEM3_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_OTHER:
                case ItemId.MEM4_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_SKU:
                case ItemId.MEM5_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_BOARD:
                case ItemId.MEM6_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_MEMORY:
                case ItemId.MEM7_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_VCCIN_AUX:
                case ItemId.MEM8_TEMPERATURE_MONITOR:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;

                case ItemId.MOBO_AMBIENT_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_MAX_SSD:
                    noncrit = 80f; crit = 90f; nre = 100f;
                    break;

                case ItemId.SYS_AMBIENT_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_RAM:
                case ItemId.SYS_AMBIENT2_TEMPERATURE_MONITOR:
                case ItemId.SYS_AMBIENT3_TEMPERATURE_MONITOR:
                case ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;

                case ItemId.CPU_INLET_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_GPU:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;

                case ItemId.SYS_INLET_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_FAN:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.SYS_OUTLET_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_AMBIENT_ROOM:
                    noncrit = 80f; crit = 85f; nre = 90f;
                    break;

                case ItemId.PSU_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_BATTERY:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.PSU_INLET_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_LIQUID:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.PSU_OUTLET_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_GPU4:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.HDD_TEMPERATURE_MONITOR: // TEMPERATURE_USAGE_REGION:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.GPU_TEMPERATURE_MONITOR:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.SKIN_TEMPERATURE_MONITOR:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.OPTICAL_DISKDRIVE_TEMPERATURE_MONITOR:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.PCMCIA_SLOT_TEMPERATURE_MONITOR:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.PCH_TEMPERATURE_MONITOR:
                    noncrit = 100f; crit = 110f; nre = 120f;
                    break;

                case ItemId.BATTERY_TEMPERATURE_MONITOR:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;
                // The throw also satisfies the rule that out parameters must be assigned on every
                // path that returns normally.
                default: throw new System.Exception("Invalid ItemId. Can't process temperature defaults");
            }
        }

        /// <summary>
        /// Derives the limits from the thresholds: rmin and rmax bound the raw range, nmin and nmax
        /// the normal band, hwt is the lower of crit and nre, and final_nominal is a nominal kept
        /// near the middle of the band.
        /// </summary>
        protected void _GetTempLimits(byte temp_usage, float? normal_min, bool relative, float nominal, float noncrit, float crit, float nre, out float rmin, out float rmax, out float nmin, out float nmax, out float hwt, out float final_nominal)
        {
            rmin = (float)sbyte.MinValue; // can't change that.. used for relative-based temps
            // nmin is the lowest of normal_min (when given), noncrit and nominal, and nmax is the
            // higher of noncrit and nominal, so nominal always lies in [nmin, nmax].
            nmin = normal_min.HasValue ?
                    Math.Min(Math.Min(normal_min.Value, noncrit), nominal) :
                    Math.Min(noncrit, nominal);

            nmax = Math.Max(noncrit, nominal);
            hwt = Math.Min(crit, nre); // the lowest one of crit and nre

            // Relative temperatures are capped at 0, absolute ones at sbyte.MaxValue (127); the
            // floor is sbyte.MinValue (-128) either way.
            rmax = (relative) ? (float)0 : (float)sbyte.MaxValue;

            // verify that nominal is within [nmin,nmax] (ideally: middle of the range)
            var d = (nmax - nmin) / 3;
            // Keeps nominal only when it lies in the middle third of the band. Example: nmin 30
            // and nmax 85 give d of about 18.3 and a middle third of about 48.3 to 66.7, so
            // nominal 50 stays but nominal 35 becomes 57.5. When nmin equals nmax, d is 0 and
            // nominal is kept.
            final_nominal = (nominal >= nmin + d && nominal <= nmax - d) ? nominal : (nmin + nmax) / 2;
        }
    }
}
