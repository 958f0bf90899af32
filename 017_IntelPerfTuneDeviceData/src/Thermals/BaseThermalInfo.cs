namespace Intel.PerfTune.DeviceData.Thermals
{
    using Intel.PerfTune.Config;
    using Intel.PerfTune.CommonDefs;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System;
    using Intel.PerfTune.Utilities;

    class BaseThermalInfo
    {
        public readonly IDictionary<byte, byte[]> MappingFanControllerToFans = new Dictionary<byte, byte[]>();
        public readonly IDictionary<ItemId, IRange> Ranges = new Dictionary<ItemId, IRange>();
        public readonly IDictionary<ItemId, bool> IsWritable = new Dictionary<ItemId, bool>();
        public readonly IDictionary<ItemId, bool> RebootRequired = new Dictionary<ItemId, bool>();
        public readonly IDictionary<ItemId, bool> IsRelativeTemp = new Dictionary<ItemId, bool>();

        protected ManualTuneConfig m_Config = null;
        protected object m_Lock = new object();

        public readonly Dictionary<TempUsagesSensors, float> NormalMaxTemps = new Dictionary<TempUsagesSensors, float>();

        /// <summary>
        /// Bounds are inclusive on both ends; Dictionary.Add throws on a duplicate id, so each id
        /// may be registered only once.
        /// </summary>
        protected void _AddRange(ItemId id, IRange range, ItemId min_id, ItemId max_id)
        {
            if (id < min_id)
                throw new System.ArgumentException("id must be within [min_id,max_id]");
            if (id > max_id)
                throw new System.ArgumentException("id must be within [min_id,max_id]");
            Ranges.Add(id, range);
        }
        protected void _EnableFanController(ItemId id, MonitorRange<float> range)
        {
            _AddRange(id, range, ItemId.TSFanController0DutyCycleUpperLimit, ItemId._TSFanControllerDutyCycleUpperLimit_End - 1);
            IsWritable.Add(id, true);
            RebootRequired.Add(id, false);
        }
        /// <summary>
        /// Fan controller i takes the largest configured minimum and the largest configured
        /// maximum. An unmapped controller, or one with an empty fan list, gets the configured
        /// defaults.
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
                    // Limits are looked up by controller index i, not by fan_id, so every fan on a
                    // controller yields the same pair.
                    float? min, max;
                    if (!m_Config.FanControllerLimits.ContainsKey(i))
                    {
                        min = m_Config.DefaultFanControllerDutyCycleMin; max = m_Config.DefaultFanControllerDutyCycleMax;
                    }
                    else
                    {
                        var limits_for_fan = m_Config.FanControllerLimits[i];
                        min = limits_for_fan.ContainsKey(HardwareConfiguration.Limits.relative_min) ? limits_for_fan[HardwareConfiguration.Limits.relative_min] : m_Config.DefaultFanControllerDutyCycleMin;
                        max = limits_for_fan.ContainsKey(HardwareConfiguration.Limits.relative_max) ? limits_for_fan[HardwareConfiguration.Limits.relative_max] : m_Config.DefaultFanControllerDutyCycleMax;
                    }
                    // Both start at 0, so a negative minimum never lowers overall_min below 0.
                    overall_min = (min.Value > overall_min) ? min.Value : overall_min;
                    overall_max = (max.Value > overall_max) ? max.Value : overall_max;
                }

            // Clamps the result to the duty-cycle percentage range 0..100.
            if (overall_min < 0) overall_min = 0;
            if (overall_max > 100) overall_max = 100;

            var range = new MonitorRange<float>(overall_min, overall_max);
            // Setting ids are consecutive per controller: base id + i addresses controller i,
            // which _AddRange then checks against the upper-limit id block.
            foreach (var setting_id in fan_controller_settings)
                _EnableFanController((ItemId)((int)setting_id + i), range);
        }
        protected enum _Thresholds { NormalMax = 0, NormalMin, RangeMax, RangeMinLWarning, HWarning, Nominal };

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected void _GetTempDefaults(byte tempusage, out float noncrit, out float crit, out float nre)
        {
            // tempusage counts from 1, so usage 1 maps to TSSensor0TemperatureTarget; usage 0 or
            // an unlisted value falls to default and throws.
            switch ((ItemId)((int)ItemId.TSSensor0TemperatureTarget - 1 + tempusage))
            {
                case ItemId.TSSensor0TemperatureTarget: // TEMPERATURE_USAGE_TARGET_TMAX:
                case ItemId.TSSensor21TemperatureTarget: // TEMPERATURE_USAGE_EC_THROTTLE:
                case ItemId.TSSensor22TemperatureTarget: // TEMPERATURE_USAGE_HARDWARE_PROCHOT:
                case ItemId.TSSensor23TemperatureTarget: // TEMPERATURE_USAGE_VR_HOT:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.TSSensor1TemperatureTarget: // TEMPERATURE_USAGE_HOT:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.TSSensor2TemperatureTarget: // TEMPERATURE_USAGE_CRITICAL:
                    noncrit = 100f; crit = 110f; nre = 120f;
                    break;

                case ItemId.TSSensor3TemperatureTarget: // TEMPERATURE_USAGE_HOT_ALERT:
                    noncrit = 80f; crit = 90f; nre = 100f;
                    break;

                case ItemId.TSSensor4TemperatureTarget: // TEMPERATURE_USAGE_TSKIN_EVENT:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.TSSensor5TemperatureTarget: // TEMPERATURE_USAGE_THERMAL_TOLERANCE:
                case ItemId.TSSensor24TemperatureTarget: // TEMPERATURE_USAGE_AMBIENT:
                case ItemId.TSSensor25TemperatureTarget: // TEMPERATURE_USAGE_OTHER:
                case ItemId.TSSensor26TemperatureTarget: // TEMPERATURE_USAGE_SKU:
                case ItemId.TSSensor27TemperatureTarget: // TEMPERATURE_USAGE_BOARD:
                case ItemId.TSSensor28TemperatureTarget: // TEMPERATURE_USAGE_MEMORY:
                case ItemId.TSSensor29TemperatureTarget: // TEMPERATURE_USAGE_VCCIN_AUX:
                case ItemId.TSSensor30TemperatureTarget:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;

                case ItemId.TSSensor6TemperatureTarget: // TEMPERATURE_USAGE_MAX_SSD:
                    noncrit = 80f; crit = 90f; nre = 100f;
                    break;

                case ItemId.TSSensor7TemperatureTarget: // TEMPERATURE_USAGE_RAM:
                case ItemId.TSSensor31TemperatureTarget:
                case ItemId.TSSensor32TemperatureTarget:
                case ItemId.TSSensor33TemperatureTarget:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;

                case ItemId.TSSensor8TemperatureTarget: // TEMPERATURE_USAGE_GPU:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;

                case ItemId.TSSensor9TemperatureTarget: // TEMPERATURE_USAGE_FAN:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.TSSensor10TemperatureTarget: // TEMPERATURE_USAGE_AMBIENT_ROOM:
                    noncrit = 80f; crit = 85f; nre = 90f;
                    break;

                case ItemId.TSSensor11TemperatureTarget: // TEMPERATURE_USAGE_BATTERY:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.TSSensor12TemperatureTarget: // TEMPERATURE_USAGE_LIQUID:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.TSSensor13TemperatureTarget: // TEMPERATURE_USAGE_GPU4:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.TSSensor14TemperatureTarget: // TEMPERATURE_USAGE_REGION:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.TSSensor15TemperatureTarget:
                    noncrit = 85f; crit = 95f; nre = 105f;
                    break;

                case ItemId.TSSensor16TemperatureTarget:
                    noncrit = 50f; crit = 55f; nre = 60f;
                    break;

                case ItemId.TSSensor17TemperatureTarget:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.TSSensor18TemperatureTarget:
                    noncrit = 70f; crit = 80f; nre = 90f;
                    break;

                case ItemId.TSSensor19TemperatureTarget:
                    noncrit = 100f; crit = 110f; nre = 120f;
                    break;

                case ItemId.TSSensor20TemperatureTarget:
                    noncrit = 65f; crit = 75f; nre = 85f;
                    break;
                default: throw new System.Exception("Invalid ItemId. Can't process temperature defaults");
            }
        }

        /// <summary>
        /// Derives range, normal and warning limits for a sensor. Example: noncrit 85, crit 95, nre
        /// 105, nominal 70, no normal_min gives nmin 70, nmax 85, hwt 95.
        /// </summary>
        protected void _GetTempLimits(byte temp_usage, float? normal_min, bool relative, float nominal, float noncrit, float crit, float nre, out float rmin, out float rmax, out float nmin, out float nmax, out float hwt, out float final_nominal)
        {
            // Fixed at sbyte.MinValue (-128) so that relative temperatures, which are negative
            // offsets, fit in the range.
            rmin = (float)sbyte.MinValue; // can't change that.. used for relative-based temps
            nmin = normal_min.HasValue ?
                    Math.Min(Math.Min(normal_min.Value, noncrit), nominal) :
                    Math.Min(noncrit, nominal);

            nmax = Math.Max(noncrit, nominal);
            hwt = Math.Min(crit, nre); // the lowest one of crit and nre

            // Relative temperatures cannot go above 0; absolute ones are capped at sbyte.MaxValue
            // (127).
            rmax = (relative) ? (float)0 : (float)sbyte.MaxValue;

            // verify that nominal is within [nmin,nmax] (ideally: middle of the range)
            var d = (nmax - nmin) / 3;
            final_nominal = (nominal >= nmin + d && nominal <= nmax - d) ? nominal : (nmin + nmax) / 2;
        }
    }
}
