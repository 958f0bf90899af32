/*
 * Checks the ItemId enum through ItemIdUtil. Every id except RESERVED_ITEM_DEPENDENCY_UNKNOWN must
 * have an item type, a CLR type and a label, and sample ids are checked against their families. Id
 * blocks are laid out as block start plus sensor usage, so names and meter types line up with
 * TempUsagesSensors and MeterTypes. DeviceDetection must create items for ids across the cooling
 * blocks. Name turns a block start and an offset into the name of the id at that position.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Config;
using Intel.PerfTune.DeviceData;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    public class ItemIdTests
    {
        private static string Name(ItemId start, int offset)
        {
            // Adds the offset to the start as an int; an offset past the block's end names an id
            // outside the block.
            return ItemIdUtil.GetNonReservedName((ItemId)((int)start + offset));
        }

        [Fact]
        public void EveryItemHasACategoryATypeAndALabel()
        {
            foreach (ItemId id in Enum.GetValues(typeof(ItemId)))
            {
                // Skips the one id that is expected to throw, as the last assertion of this test
                // shows.
                if (id == ItemId.RESERVED_ITEM_DEPENDENCY_UNKNOWN)
                    continue;
                // The result is not checked; the call only has to not throw for the id.
                ItemIdUtil.GetItemType(id);
                Assert.NotNull(ItemIdUtil.GetType(id));
                Assert.NotEmpty(ItemIdUtil.GetLocalizedItemIdString(id));
            }
            Assert.Throws<ArgumentException>(() => ItemIdUtil.GetItemType(ItemId.RESERVED_ITEM_DEPENDENCY_UNKNOWN));
        }

        [Fact]
        public void FamiliesFallInTheirRanges()
        {
            Assert.Equal(ItemType.SETTING_ITEM_TYPE, ItemIdUtil.GetItemType(ItemId.HOST_CLOCK_FREQUENCY));
            Assert.Equal(ItemType.SETTING_ITEM_TYPE, ItemIdUtil.GetItemType(ItemId.ItemId_CPU_VccCstate));
            Assert.Equal(ItemType.SETTING_ITEM_TYPE, ItemIdUtil.GetItemType(ItemId.FANCONTROLLER_07_OFFMODE));
            Assert.Equal(ItemType.SETTING_ITEM_TYPE, ItemIdUtil.GetItemType(ItemId.HF02FineTuneTemp1));
            Assert.Equal(ItemType.DERIVED_SETTING_TYPE, ItemIdUtil.GetItemType(ItemId.UNCORE_SPEED_MONITOR));
            Assert.Equal(ItemType.MONITORING_ITEM_TYPE, ItemIdUtil.GetItemType(ItemId.CPU_FAN_SPEED_MONITOR));
            Assert.Equal(ItemType.MONITORING_ITEM_TYPE, ItemIdUtil.GetItemType(ItemId.MCHWriteBandwidth));
            Assert.Equal(typeof(bool), ItemIdUtil.GetType(ItemId.FANCONTROLLER_00_OFFMODE));
            Assert.Equal(typeof(ThermalControlMode), ItemIdUtil.GetType(ItemId.THERMAL_MODE));
            Assert.Equal(typeof(ushort), ItemIdUtil.GetType(ItemId.AUX_FAN_SPEED_MONITOR));
        }

        // The device layer computes zone and monitor ids as block START + sensor usage, the same
        // usage numbers as TempUsagesSensors and MeterTypes.
        [Fact]
        public void BlocksAreIndexedByUsage()
        {
            // u runs from 0 up to and including Reserved_Temp_QST_LAST, one step for each usage.
            for (int u = 0; u <= (int)TempUsagesSensors.Reserved_Temp_QST_LAST; u++)
            {
                // Drops the "Temp_" prefix and shortens "HARD_DRIVE" to "HDD", so a usage named
                // Temp_X gives names such as "TEMP_X_ALLON" and "X_TEMPERATURE_MONITOR".
                string sensor = ((TempUsagesSensors)u).ToString().Substring("Temp_".Length).Replace("HARD_DRIVE", "HDD");
                Assert.Equal("TEMP_" + sensor + "_ALLON", Name(ItemId.RESERVED_ITEM_TEMP_ALLON_START, u));
                Assert.Equal("TEMP_" + sensor + "_HCTA_MIN", Name(ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START, u));
                Assert.Equal("TEMP_" + sensor + "_HCTA_RANGE", Name(ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_START, u));
                Assert.Equal(sensor + "_TEMPERATURE_MONITOR", Name(ItemId.RESERVED_MONITOR_TEMPERATURE_START, u));
                ItemId monitor = (ItemId)((int)ItemId.RESERVED_MONITOR_TEMPERATURE_START + u);
                // The meter type of each temperature monitor equals its usage number cast to
                // MeterTypes.
                Assert.Equal((MeterTypes)u, ItemIdUtil.GetMeterType(monitor));
            }
            // The fan block holds 14 ids, and its last id maps to Fan_AUX.
            Assert.Equal(14, ItemId.RESERVED_MONITOR_FAN_SPEED_END - ItemId.RESERVED_MONITOR_FAN_SPEED_START + 1);
            Assert.Equal(MeterTypes.Fan_CPU, ItemIdUtil.GetMeterType(ItemId.CPU_FAN_SPEED_MONITOR));
            Assert.Equal(MeterTypes.Fan_AUX, ItemIdUtil.GetMeterType(ItemId.RESERVED_MONITOR_FAN_SPEED_END));
            Assert.Equal(20, ItemId.RESERVED_MONITOR_VOLT_END - ItemId.RESERVED_MONITOR_VOLT_START + 1);
            Assert.Equal(MeterTypes.Voltage_12, ItemIdUtil.GetMeterType(ItemId.POS_12_VOLT_RAIL_MONITOR));
            Assert.Equal(MeterTypes.Voltage_3P3_STANDBY, ItemIdUtil.GetMeterType(ItemId.STANDBY3_3_VOLTAGE_MONITOR));
            Assert.Equal(MeterTypes.Voltage_PCH_VCC, ItemIdUtil.GetMeterType(ItemId.PCH_VOLTAGE_MONITOR));
            // Assert.Throws requires exactly Exception here, not a subclass.
            Assert.Throws<Exception>(() => ItemIdUtil.GetMeterType(ItemId.SKIN_TEMPERATURE_MONITOR));
            // Four fan controller blocks of eight, one controller per offset.
            Assert.Equal(ItemId.FANCONTROLLER_00_DC_MIN, ItemId.FANCONTROLLER_07_DC_MANUAL + 1);
            // OFFMODE comes 24 ids after the first DC_MANUAL id, which is three blocks of eight.
            Assert.Equal(ItemId.FANCONTROLLER_00_OFFMODE, ItemId.FANCONTROLLER_00_DC_MANUAL + 24);
        }

        // Knob ids come from GetNonReservedName, and the knob side names blocks by their START.
        [Fact]
        public void BlockStartsNameTheirFirstItem()
        {
            // A block's START shares its value with the block's first item, so the lookup returns
            // that item's name.
            Assert.Equal("FANCONTROLLER_00_DC_MANUAL", ItemIdUtil.GetNonReservedName(ItemId.RESERVED_ITEM_FANCONTROLLER_START));
            Assert.Equal("TEMP_UNKNOWN_OTHER_HCTA_MIN", ItemIdUtil.GetNonReservedName(ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START));
            Assert.Equal("UNKNOWN_OTHER_FAN_SPEED_MONITOR", ItemIdUtil.GetNonReservedName(ItemId.RESERVED_MONITOR_FAN_SPEED_START));
            Assert.Equal("MCHMonitoring", ItemIdUtil.GetNonReservedName(ItemId.RESERVED_MONITOR_MCH_START));
            Assert.Equal("Fan Controller 03 Minimum Duty Cycle", ItemIdUtil.GetLocalizedItemIdString(ItemId.FANCONTROLLER_03_DC_MIN));
            Assert.Equal("Processor 2 Voltage", ItemIdUtil.GetLocalizedItemIdString(ItemId.PROC2_VOLTAGE_MONITOR));
            Assert.Equal("CPU Core All-On Temperature", ItemIdUtil.GetLocalizedItemIdString(ItemId.TEMP_CPU_CORE_ALLON));
        }

        // The Heceta item constructors check that an id lies in their own family's range; the
        // device layer hands them the ids of the cooling knobs' blocks.
        [Fact]
        public void HecetaItemsAcceptTheIdsDetectionGivesThem()
        {
            var detection = new DeviceDetection(new PerfTuneConfig());
            var made = new List<ItemId>();
            // Walks the inclusive range from first to last and records each id for which the
            // getter returned an item.
            Action<ItemId, ItemId, Func<ItemId, object>> each = (first, last, get) =>
            {
                for (ItemId id = first; id <= last; id++)
                    if (get(id) != null)
                        made.Add(id);
            };
            IItemData<float> f; IItemData<bool> b; IItemData<ushort> u; IItemData<ThermalControlMode> m;
            // The lambdas write into the shared out locals f, b and u; only the returned reference
            // is kept.
            each(ItemId.RESERVED_ITEM_FANCONTROLLER_MANUAL_START, ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_END, id => { detection.GetThermalFloat(id, out f); return f; });
            each(ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_START, ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_END, id => { detection.GetThermalBool(id, out b); return b; });
            each(ItemId.RESERVED_ITEM_TEMP_START, ItemId.RESERVED_ITEM_TEMP_END, id => { detection.GetThermalFloat(id, out f); return f; });
            each(ItemId.RESERVED_MONITOR_FAN_SPEED_START, ItemId.RESERVED_MONITOR_FAN_SPEED_END, id => { detection.GetThermalDataFanSpeed(id, out u); return u; });
            each(ItemId.RESERVED_MONITOR_TEMPERATURE_START, ItemId.RESERVED_MONITOR_TEMPERATURE_END, id => { detection.GetThermalFloat(id, out f); return f; });
            each(ItemId.RESERVED_MONITOR_VOLT_START, ItemId.RESERVED_MONITOR_VOLT_END, id => { detection.GetVoltageData(id, out f); return f; });
            // THERMAL_MODE is a single id, so it is fetched directly rather than walked.
            detection.GetThermalTcm(ItemId.THERMAL_MODE, out m);

            Assert.NotNull(m);
            Assert.Contains(ItemId.FANCONTROLLER_01_DC_MANUAL, made);
            Assert.Contains(ItemId.FANCONTROLLER_01_DC_MAX, made);
            Assert.Contains(ItemId.FANCONTROLLER_01_OFFMODE, made);
            Assert.Contains(ItemId.TEMP_CPU_CORE_HCTA_MIN, made);
            Assert.Contains(ItemId.CPU_FAN_SPEED_MONITOR, made);
            Assert.Contains(ItemId.POS_12_VOLT_RAIL_MONITOR, made);
        }
    }
}
