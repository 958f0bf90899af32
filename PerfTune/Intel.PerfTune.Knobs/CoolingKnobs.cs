using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.ServerUtilities;
using Intel.Utilities;
using IMonitor = Intel.PerfTune.RemotingBoundary2.IMonitor;

namespace Intel.PerfTune.Knobs
{


    /// <summary>
    /// Builds the cooling knobs and keeps static lists of them so MatchKnobs and MatchMonitors can
    /// link them afterwards. The lists only grow; each Create call that succeeds adds one entry.
    /// </summary>
    public static class CoolingKnobs
    {

        private static List<FanControllerKnob> FanControllerManualKnobs = new List<FanControllerKnob>();
        private static List<FanControllerAutoKnob> FanControllerAutoKnobs = new List<FanControllerAutoKnob>();
        private static List<ZoneKnob> ZoneKnobs = new List<ZoneKnob>();


        private static KnobID GetKnobId(ItemId itemId)
        {
            KnobID knobId = null;
            // The three chipset temperature items share configuration names with the MCH part; on
            // other chipsets the name is rewritten to IOH or PCH before the configuration lookup.
            switch (itemId)
            {
                case ItemId.OS_MCH_INLET_TEMP:
                case ItemId.MCH_TEMPERATURE_MONITOR:
                case ItemId.OS_MCH_EXIT_TEMP:
                    // Platform details are resolved only for these three items.
                    var pd = IoC.Resolve<IPlatformDetails>();

                    switch (pd.Chipset)
                    {
                        case ChipsetType.TYLERSBURG:
                            knobId = new KnobID(ItemIdUtil.GetNonReservedName(itemId).Replace("MCH", "IOH"));
                            break;
                        case ChipsetType.IBEX_PEAK:
                            knobId = new KnobID(ItemIdUtil.GetNonReservedName(itemId).Replace("MCH", "PCH"));
                            break;
                        // An unrecognised chipset keeps the MCH name and logs a warning instead of
                        // failing.
                        default:
                            LoggerBase<Instrumentation.Core.Logger>.TraceWarn("Unable to map ItemId {0} to IOH or PCH for chipset {1}", itemId, pd.Chipset);
                            knobId = new KnobID(ItemIdUtil.GetNonReservedName(itemId));
                            break;
                    }
                    break;
                default:
                    knobId = new KnobID(ItemIdUtil.GetNonReservedName(itemId));
                    break;
            }

            return knobId;
        }

        /**
         * @brief Creates a new Xxx?Knob instance based on the passed in ItemId (EmhItems).
         * Using this initializes the new Knob (Xxx) object to have information that is needed
         * later for the knob to be self-describing without help from third party services at other layers in Dorsal.
         * Some examples of third-party services are Thermal Monitors and Sysman Variables. What is returned from this
         * function depends on the value in itemId, which associates itself with the knob type to instantiate.
         * @param itemId is the ItemId of the knob to create (from Pers or the calling code)
         * @param deferred is an DorsalInitialized variable from MmDorsal2SettingFactory
         * @return a Knob if a knob by that name could be created, otherwise null.
         */

        public static Knob Create(ItemId itemId, IInitializedSettingDeferred deferred)
        {
            var knobId = GetKnobId(itemId);

            var configurator = IoC.Resolve<IKnobConfigurator>();

            var config = configurator.GetConfiguration(knobId);
            // Without a configuration no knob can be built, so the item is dropped with an error.
            if (config == null)
            {
                LoggerBase<Instrumentation.Core.Logger>.TraceError(LogTools.Format("No knob configuration for KnobID {0}", knobId));
                return null;
            }

            // Each branch tests an inclusive ItemId range, so the enum values within each family
            // must stay contiguous. Manual duty and auto-off cover 00 to 07, auto duty the min and
            // max blocks (00 to 15), and each zone family one entry per temperature sensor.
            if (ItemId.THERMAL_MODE == itemId)
            {
                var knob = new CoolingModeKnob(config);
                // The as cast yields null for a setting of the wrong type, and Initialize then
                // returns false, so a mismatched setting logs an error instead of throwing.
                if (knob.Initialize(itemId, deferred as IInitializedHecetaOperatingModeSetting))
                {
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the FanControllerManualDutyCycleKnob from ItemId {0}", itemId);
                    return null;
                }
            }
            else if (ItemId.RESERVED_ITEM_FANCONTROLLER_MANUAL_START <= itemId && itemId <= ItemId.RESERVED_ITEM_FANCONTROLLER_MANUAL_END)
            {
                var knob = new FanControllerManualDutyCycleKnob(config);
                if (knob.Initialize(itemId, deferred as IInitializedFanControllerConfigSetting))
                {
                    // Only knobs that initialized are tracked for linking; a knob that failed is
                    // neither returned nor listed.
                    CoolingKnobs.FanControllerManualKnobs.Add(knob);
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the FanControllerManualDutyCycleKnob from ItemId {0}", itemId);
                    return null;
                }
            }
            else if ((ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MIN_START <= itemId) && (itemId <= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_END))
            {
                var knob = new FanControllerAutoDutyCycleKnob(config);
                if (knob.Initialize(itemId, deferred as IInitializedHecetaAutoFanControllerConfigSetting))
                {
                    CoolingKnobs.FanControllerAutoKnobs.Add(knob);
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the FanControllerAutoDutyCycleKnob from ItemId {0}", itemId);
                    return null;
                }
            }
            else if ((ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_START <= itemId) && (itemId <= ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_END))
            {
                var knob = new FanControllerAutoOffKnob(config);
                if (knob.Initialize(itemId, deferred as IInitializedHecetaDutyCycleOffSetting))
                {
                    // Auto-off knobs share the auto list with auto duty-cycle knobs, so both are
                    // matched to zones through their TempUsages.
                    CoolingKnobs.FanControllerAutoKnobs.Add(knob);
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the FanControllerAutoOffKnob from ItemId {0}", itemId);
                    return null;
                }
            }
            else if ((ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START <= itemId) && (itemId <= ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_END))
            {
                var knob = new ZoneMinTempKnob(config);
                if (knob.Initialize(itemId, deferred as IInitializedHecetaMinTempSetting))
                {
                    CoolingKnobs.ZoneKnobs.Add(knob);
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the ZoneMinTempKnob from ItemId {0}", itemId);
                    return null;
                }
            }
            else if ((ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_START <= itemId) && (itemId <= ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_END))
            {
                var knob = new ZoneTempRangeKnob(config);
                if (knob.Initialize(itemId, deferred as IInitializedHecetaTempRangeSetting))
                {
                    CoolingKnobs.ZoneKnobs.Add(knob);
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the ZoneTempRangeKnob from ItemId {0}", itemId);
                    return null;
                }
            }
            else if ((ItemId.RESERVED_ITEM_TEMP_ALLON_START <= itemId) && (itemId <= ItemId.RESERVED_ITEM_TEMP_ALLON_END))
            {
                var knob = new ZoneAllOnKnob(config);
                if (knob.Initialize(itemId, deferred as IInitializedAllOnTempSetting))
                {
                    CoolingKnobs.ZoneKnobs.Add(knob);
                    return knob;
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to initialize the ZoneAllOnKnob from ItemId {0}", itemId);
                    return null;
                }
            }

            // Reached for any ItemId outside every cooling range.
            LoggerBase<Instrumentation.Core.Logger>.TraceError(Intel.PerfTune.Instrumentation.LogTools.Format("ItemId {0} is not in the range of cooling knobs.", itemId));
            return null;
        }

        /**
         * <brief Bind the fan controllers to their zones and the other way around.
         */
        public static void MatchKnobs()
        {

            // Join the different temperature usage between fan controller and zones
            // Expect fan controllers to have the same set of temperature usage in
            // multiple sockets but different sets of fans for each controller
            var zoneFanControllers =
                from b in (from fcKnob in CoolingKnobs.FanControllerAutoKnobs
                           from fcTempUsage in fcKnob.TempUsages
                           select new { fcKnob, fcTempUsage })
                join t in CoolingKnobs.ZoneKnobs
                on b.fcTempUsage equals t.TempUsage
                into zones
                select new { FanController = b.fcKnob, Zones = zones };

            // Add the zone names to the corresponding fan controller
            foreach (var zoneFanController in zoneFanControllers)
            {
                // Distinct stops a zone path repeating within one row. The same path can still be
                // added twice if two temperature usages of one controller reach it.
                foreach (var zoneName in (from z in zoneFanController.Zones select z.Data.Configuration.Category.Path).Distinct())
                {
                    var props = zoneFanController.FanController.Data.Configuration.Properties;
                    // Each name is followed by a comma, e.g. "A,B,"; the loops at the end trim the
                    // final one.
                    props["Zones"] = props["Zones"] + zoneName + ",";
                }
                // For each zone write the new fans
                foreach (var zone in zoneFanController.Zones)
                {
                    // The list is split on commas so only an exact path already listed is
                    // treated as present and skipped.
                    if (!zone.Data.Configuration.Properties["FanControllers"].Split(',').Contains(zoneFanController.FanController.Data.Configuration.Category.Path))
                    {
                        var props = zone.Data.Configuration.Properties;
                        props["FanControllers"] = props["FanControllers"] + zoneFanController.FanController.Data.Configuration.Category.Path + ",";
                    }
                }
            }

            // Trim the last comma of the list of zones that are enumerated 
            foreach (var fcKnob in CoolingKnobs.FanControllerAutoKnobs)
            {
                // Strips trailing commas, so an empty list stays empty and "A,B," becomes "A,B".
                fcKnob.Data.Configuration.Properties["Zones"] = fcKnob.Data.Configuration.Properties["Zones"].TrimEnd(",".ToCharArray());
            }
            // Do the same for the zones and their list of fan controllers
            foreach (var zKnob in CoolingKnobs.ZoneKnobs)
            {
                zKnob.Data.Configuration.Properties["FanControllers"] = zKnob.Data.Configuration.Properties["FanControllers"].TrimEnd(",".ToCharArray());
            }
        }

        /**
         * <brief Binds the fan controllers to their monitors.
         */
        public static void MatchMonitors(IDictionary<ItemId, IMonitor> monitors)
        {

            // Reused for each controller and cleared at the start of each pass.
            var fanList = new List<string>();

            // Covers both manual and auto controllers, because both carry FanUsages.
            var allFanControllers = CoolingKnobs.FanControllerManualKnobs.Concat(
                from k in CoolingKnobs.FanControllerAutoKnobs
                select (FanControllerKnob)k);

            foreach (var fcKnob in allFanControllers)
            {
                fanList.Clear();

                foreach (var fanUsage in fcKnob.FanUsages)
                {
                    // Get the CT name of the fan controller that needs to be mapped
                    // to the corresponding CT that represents its monitor
                    var monItemId = (ItemId)Convert.ToInt32(ItemId.RESERVED_MONITOR_FAN_SPEED_START + fanUsage);
                    // A missing monitor or a monitor without a "Name" entry is logged and skipped,
                    // so "Fans" may list fewer fans than FanUsages.
                    if (monitors.ContainsKey(monItemId) && monitors[monItemId].Metadata.ContainsKey("Name"))
                    {

                        fanList.Add(monitors[monItemId].Metadata["Name"]);
                    }
                    else
                    {
                        LoggerBase<Instrumentation.Core.Logger>.TraceWarn("Unable to get the FanSpeed Monitor {0} name to match to Fan Controller {1}", monItemId, fcKnob.ID);
                    }
                }

                // Overwrites "Fans" on each call, unlike the appending in MatchKnobs.
                fcKnob.Data.Configuration.Properties["Fans"] = String.Join(",", fanList.ToArray());
            }
        }

    }
}
