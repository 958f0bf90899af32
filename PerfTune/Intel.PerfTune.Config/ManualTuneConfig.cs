/*
 * Holds the limits and defaults used when thermal and voltage items are tuned by hand. The public
 * constructor fills in fixed defaults. The XML constructor first chains to it and then overrides
 * those defaults from a ManualTune element. Attributes are matched to properties by name through
 * reflection. Child elements fill the fan speed dictionary, the per-controller limit dictionaries,
 * and three range arrays that keep the elements' document order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Intel.PerfTune.Config
{
    /// <summary>
    /// The fan usage a board's firmware reports for a fan (the Heceta tach and ACPI fan tables).
    /// </summary>
    public enum FanUsages : byte
    {
        Unknown = 0,
        CpuFan = 1,
        SystemFan1 = 2,
        SystemFan2 = 3,
        SystemFan3 = 4,
        PowerSupplyFan = 5,
        AuxiliaryFan = 6
    }

    /// <summary>
    /// A configured temperature range of a thermal zone; all zeros means "not configured".
    /// </summary>
    public struct ZoneTemperatureRangeData
    {
        public float RangeMin { get; set; }
        public float RangeMax { get; set; }
        public float NominalMin { get; set; }
        public float NominalMax { get; set; }
        public float HighWarningThreshold { get; set; }
    }

    /// <summary>
    /// A configured range of a temperature or voltage usage; all zeros means "not configured".
    /// </summary>
    public struct UsageRangeData
    {
        public float RangeMin { get; set; }
        public float RangeMax { get; set; }
        public float NominalMin { get; set; }
        public float NominalMax { get; set; }
        public float HighWarningThreshold { get; set; }
    }

    /// <summary>
    /// Limits and defaults for manual tuning of the thermal and voltage items. The defaults stand
    /// unless the config file's ManualTune section sets a property of the same name (an attribute)
    /// or lists MaxFanSpeed, FanControllerLimit, ZoneTemperatureRange, UsageTemperatureRange or
    /// UsageVoltageRange elements.
    /// </summary>
    public class ManualTuneConfig
    {
        public ManualTuneConfig(bool configured)
        {
            // False marks an instance built from defaults only; the XML constructor always passes
            // true.
            IsConfigured = configured;
            // Collections start empty, never null, so readers can test keys or Length without null
            // checks.
            MaxFanSpeeds = new Dictionary<FanUsages, ushort?>();
            FanControllerLimits = new Dictionary<byte, IDictionary<HardwareConfiguration.Limits, float?>>();
            ConfigZoneTemperatureRangeList = new ZoneTemperatureRangeData[0];
            ConfigUsageTemperatureRangeList = new UsageRangeData[0];
            ConfigUsageVoltageRangeList = new UsageRangeData[0];
            // The default maximum of 5000 RPM applies to any fan usage with no MaxFanSpeed entry.
            DefaultFanSpeedMax = 5000;
            // The relative bounds -127 to 0 and the absolute bounds 0 to 127 lie within a signed
            // byte's range.
            DefaultTempMonitorRelativeHecetaRangeMin = -127f;
            DefaultTempMonitorRelativeHecetaRangeMax = 0f;
            DefaultTempMonitorAbsoluteHecetaRangeMin = 0f;
            DefaultTempMonitorAbsoluteHecetaRangeMax = 127f;
            // Margins are fractions of a target value, so 0.05 on a 12V target is 0.6V.
            DefaultVoltageWarningDynamicLowEndMargin = 0.10f;
            DefaultVoltageCriticalMargin = 0.05f;
            DefaultVoltageWarningMargin = 0.05f;
            DefaultSiliconHighSideMargin = 0.10f;
            DefaultUncoreVoltageWarningMargin = 0.05f;
            DefaultUncoreVoltageCriticalMargin = 0.05f;
            // The duty-cycle defaults run from 0 to 100, as a percentage.
            DefaultFanControllerDutyCycleMin = 0f;
            DefaultFanControllerDutyCycleMax = 100f;
        }

        /// <summary>
        /// Chaining to this(true) puts every default in place before any attribute overrides it.
        /// </summary>
        internal ManualTuneConfig(XElement section)
            : this(true)
        {
            foreach (XAttribute attribute in section.Attributes())
            {
                // The attribute's local name must match a public property name exactly; the lookup
                // is case-sensitive.
                PropertyInfo property = GetType().GetProperty(attribute.Name.LocalName);
                if (property == null)
                {
                    throw new FormatException("Unknown ManualTune setting: " + attribute.Name.LocalName);
                }
                // Parsing with the invariant culture means "0.1" is read the same under any system
                // locale; a value that cannot be converted to the property's type throws.
                property.SetValue(this, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture), null);
            }
            foreach (XElement e in section.Elements("MaxFanSpeed"))
            {
                // The usage and rpm attributes are read as unsigned integers and then narrowed. A
                // repeated usage overwrites the earlier entry, so the last element wins, and a
                // missing attribute throws.
                MaxFanSpeeds[(FanUsages)(byte)(uint)e.Attribute("usage")] = (ushort)(uint)e.Attribute("rpm");
            }
            foreach (XElement e in section.Elements("FanControllerLimit"))
            {
                byte controller = (byte)(uint)e.Attribute("controller");
                // The inner dictionary for a controller is created the first time that controller
                // appears, so several elements can add limits to one controller.
                if (!FanControllerLimits.ContainsKey(controller))
                {
                    FanControllerLimits[controller] = new Dictionary<HardwareConfiguration.Limits, float?>();
                }
                // The limit name must match a HardwareConfiguration.Limits member name, case
                // included, or Enum.Parse throws. A repeated controller and limit pair keeps the
                // last value.
                FanControllerLimits[controller][(HardwareConfiguration.Limits)Enum.Parse(typeof(HardwareConfiguration.Limits), (string)e.Attribute("limit"))] = (float)e.Attribute("value");
            }
            // Each element becomes one entry at its document position. All five attributes are
            // required, because the float cast throws on a missing attribute.
            ConfigZoneTemperatureRangeList = section.Elements("ZoneTemperatureRange").Select(e => new ZoneTemperatureRangeData
            {
                RangeMin = (float)e.Attribute("RangeMin"), RangeMax = (float)e.Attribute("RangeMax"),
                NominalMin = (float)e.Attribute("NominalMin"), NominalMax = (float)e.Attribute("NominalMax"),
                HighWarningThreshold = (float)e.Attribute("HighWarningThreshold")
            }).ToArray();
            // Temperature and voltage usage ranges share one reader and differ only in the element
            // name.
            ConfigUsageTemperatureRangeList = _ReadUsageRanges(section, "UsageTemperatureRange");
            ConfigUsageVoltageRangeList = _ReadUsageRanges(section, "UsageVoltageRange");
        }

        private static UsageRangeData[] _ReadUsageRanges(XElement section, string name)
        {
            return section.Elements(name).Select(e => new UsageRangeData
            {
                RangeMin = (float)e.Attribute("RangeMin"), RangeMax = (float)e.Attribute("RangeMax"),
                NominalMin = (float)e.Attribute("NominalMin"), NominalMax = (float)e.Attribute("NominalMax"),
                HighWarningThreshold = (float)e.Attribute("HighWarningThreshold")
            }).ToArray();
        }

        /// <summary>True when the values came from a config file rather than the defaults alone.</summary>
        public bool IsConfigured { get; private set; }

        public IDictionary<FanUsages, ushort?> MaxFanSpeeds { get; private set; }
        public ushort DefaultFanSpeedMax { get; set; }
        public ZoneTemperatureRangeData[] ConfigZoneTemperatureRangeList { get; private set; }
        public UsageRangeData[] ConfigUsageTemperatureRangeList { get; private set; }
        public UsageRangeData[] ConfigUsageVoltageRangeList { get; private set; }
        public float DefaultTempMonitorRelativeHecetaRangeMin { get; set; }
        public float DefaultTempMonitorRelativeHecetaRangeMax { get; set; }
        public float DefaultTempMonitorAbsoluteHecetaRangeMin { get; set; }
        public float DefaultTempMonitorAbsoluteHecetaRangeMax { get; set; }
        public float DefaultVoltageWarningDynamicLowEndMargin { get; set; }
        public float DefaultVoltageCriticalMargin { get; set; }
        public float DefaultVoltageWarningMargin { get; set; }
        public float DefaultSiliconHighSideMargin { get; set; }
        public float DefaultUncoreVoltageWarningMargin { get; set; }
        public float DefaultUncoreVoltageCriticalMargin { get; set; }
        public float DefaultFanControllerDutyCycleMin { get; set; }
        public float DefaultFanControllerDutyCycleMax { get; set; }
        public IDictionary<byte, IDictionary<HardwareConfiguration.Limits, float?>> FanControllerLimits { get; private set; }
    }
}
