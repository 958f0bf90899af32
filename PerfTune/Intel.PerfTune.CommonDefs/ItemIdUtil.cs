/*
 * Builds display labels for ItemId values and classifies each id by value type, item category and
 * meter type. GetNonReservedName resolves a RESERVED_* name to another name with the same value by
 * reflecting over the enum. GetLocalizedItemIdString picks a resource string per id and may insert
 * a component name or a number computed from the enum value. GetType, GetItemType and GetMeterType
 * test numeric block ranges first and then single ids, and each throws when an id matches nothing.
 * No fields are kept, so the methods share no state and need no call order, but all of them depend
 * on where each ItemId value sits within its block.
 */
using Intel.PerfTune.ServerUtilities.Properties;
using Intel.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Maps ItemId values to display labels, value types, item categories and meter types. Several
    /// methods depend on the numeric layout of ItemId: contiguous groups, each opened by a
    /// RESERVED_*_START name, and the block START/END names. Reordering or inserting enum members
    /// outside a block's START/END shifts those results.
    /// </summary>
    public static class ItemIdUtil
    {
        /// <summary>
        /// Gives a readable name for an id whose text starts with "RESERVED". It gathers every enum
        /// name that shares the id's numeric value and returns the first one without that prefix.
        /// For example, if a reserved name and one other name held the same value, the other name
        /// is returned. When every name for the value is reserved, or the id's text does not start
        /// with "RESERVED" at all, the result is whatever Enum.GetName returns, which is null for a
        /// value no member defines.
        /// </summary>
        public static string GetNonReservedName(ItemId item_id)
        {
            // ToString gives one of the names for a defined value and only the digits for an
            // undefined one. Digits never start with "RESERVED", so undefined values go to the
            // else branch.
            if (item_id.ToString().StartsWith("RESERVED"))
            {
                // GetNames lists every declared name, including several names that share one
                // value, so aliases of the reserved name are present in this list.
                List<string> nameList = Enum.GetNames(typeof(ItemId)).ToList();
                // GetNames and GetValues return their members in the same order, sorted by
                // underlying value, so index i in the name list pairs with element i of the values
                // array. The predicate keeps each name whose paired value equals item_id. The
                // query is lazy and runs only when FirstOrDefault enumerates it.
                IEnumerable<string> collisionList = nameList.Where((n, i) => Enum.GetValues(typeof(ItemId)).GetValue(i).Equals(item_id));
                // The first name without the reserved prefix, in GetNames order, wins. The result
                // is null if every name holding this value is reserved.
                string replacementName = (from n in collisionList where !n.StartsWith("RESERVED") select n).FirstOrDefault();

                // Falls back to the framework's name lookup when no non-reserved alias exists. For
                // a value shared by several names, that lookup returns one of them, which can
                // again be a reserved name.
                return replacementName ?? Enum.GetName(typeof(ItemId), item_id);
            }
            else
            {
                // Enum.GetName returns null when no member has this value, so callers on this path
                // can receive null.
                return Enum.GetName(typeof(ItemId), item_id);
            }
        }

        /// <summary>
        /// Convenience overload that never logs: an id without a label case returns its raw enum
        /// text without any event-log entry.
        /// </summary>
        public static string GetLocalizedItemIdString(ItemId item_id)
        {
            return GetLocalizedItemIdString(item_id, false);
        }

        /// <summary>
        /// Produces one display label per id through a single switch on the id's numeric value.
        /// Each case appends a resource string to sb. Plain resources go in as they are. Template
        /// resources such as ItemId_xx_VOLTAGE receive a component name or a computed number as
        /// {0}. An id without a case reaches default, which appends the enum's own text and writes
        /// an error entry through ExceptionHandling.Log only when log_errors is true.
        /// </summary>
        public static string GetLocalizedItemIdString(ItemId item_id, bool log_errors)
        {
            // sb collects the final label. It is appended to exactly once per call, since every
            // case ends in break or falls into one shared AppendFormat.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // component is filled only by the PROC voltage monitor cases, where it builds the
            // processor text that is then inserted into the voltage monitor template. Every other
            // case leaves it empty and unused.
            System.Text.StringBuilder component = new System.Text.StringBuilder();

            // For a lack of better singular place to catch and localize all of the ItemIds, here it is.
            switch (item_id)
            {
                // The switch compares numeric values, so whichever id carries
                // RESERVED_ITEM_START's value receives the processor multiplier label. GetType
                // also lists this value as Single, treating it as a real setting.
                case ItemId.RESERVED_ITEM_START:
                    // AppendFormat is called here with no arguments. The resource text must
                    // therefore contain no {n} placeholder, because a placeholder without a
                    // matching argument makes AppendFormat throw FormatException.
                    sb.AppendFormat(Resources.ItemId_PROCESSOR_MULTIPLIER);
                    break;
                case ItemId.HOST_CLOCK_FREQUENCY:
                    sb.AppendFormat(Resources.ItemId_HOST_CLOCK_FREQUENCY);
                    break;
                case ItemId.REFERENCE_FREQUENCY:
                    sb.AppendFormat(Resources.ItemId_REFERENCE_FREQUENCY);
                    break;
                case ItemId.PCIE_FREQUENCY:
                    sb.AppendFormat(Resources.ItemId_PCIE_FREQUENCY);
                    break;
                case ItemId.PCI_FREQUENCY:
                    sb.AppendFormat(Resources.ItemId_PCI_FREQUENCY);
                    break;
                case ItemId.MEMORY_FREQUENCY:
                    sb.AppendFormat(Resources.ItemId_MEMORY_FREQUENCY);
                    break;
                // The memory timing ids here and further down each have their own resource with no
                // argument. GetType reports them as Int32 rather than Single.
                case ItemId.TCL:
                    sb.AppendFormat(Resources.ItemId_TCL);
                    break;
                case ItemId.TRCD:
                    sb.AppendFormat(Resources.ItemId_TRCD);
                    break;
                case ItemId.TRP:
                    sb.AppendFormat(Resources.ItemId_TRP);
                    break;
                case ItemId.TRAS:
                    sb.AppendFormat(Resources.ItemId_TRAS);
                    break;
                case ItemId.MEM_COMMANDS_PER_CLOCK:
                    sb.AppendFormat(Resources.ItemId_MEM_COMMANDS_PER_CLOCK);
                    break;
                case ItemId.TWR:
                    sb.AppendFormat(Resources.ItemId_TWR);
                    break;
                case ItemId.STATIC_TRD:
                    sb.AppendFormat(Resources.ItemId_STATIC_TRD);
                    break;
                // The shared voltage template takes a component name as {0}. The value of
                // RESERVED_ITEM_VOLTAGE_START is labelled as the CPU voltage, and GetType types it
                // as Single like the other voltage settings.
                case ItemId.RESERVED_ITEM_VOLTAGE_START:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.Component_CPU);
                    break;
                case ItemId.FSB_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.Component_FSB);
                    break;
                case ItemId.MCH_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.Component_MCH);
                    break;
                case ItemId.MEMORY_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.Component_MEM);
                    break;
                case ItemId.ICH_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.Component_ICH);
                    break;
                // Each turbo id passes its own resource text into one shared turbo template, so
                // editing ItemId_xx_TURBO_MODE changes the wording of all of these labels
                // together.
                case ItemId.TURBO_MODE_ENABLE:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_ENABLE);
                    break;
                case ItemId.TURBO_MODE_CURRENT_MAX:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_CURRENT_MAX);
                    break;
                case ItemId.TURBO_MODE_CURRENT_LIMITER:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_CURRENT_LIMITER);
                    break;
                case ItemId.TURBO_MODE_POWER_MAX:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_POWER_MAX);
                    break;
                case ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_ONE_CORE_MAX_RATIO);
                    break;
                case ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_TWO_CORE_MAX_RATIO);
                    break;
                case ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_THREE_CORE_MAX_RATIO);
                    break;
                case ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_FOUR_CORE_MAX_RATIO);
                    break;
                case ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_FIVE_CORE_MAX_RATIO);
                    break;
                case ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO:
                    sb.AppendFormat(Resources.ItemId_xx_TURBO_MODE, Resources.ItemId_TURBO_MODE_SIX_CORE_MAX_RATIO);
                    break;
                case ItemId.MEMORY_MULTIPLIER:
                    sb.AppendFormat(Resources.ItemId_MEMORY_MULTIPLIER);
                    break;
                // These three voltage settings pass an ItemId_* resource, not a Component_*
                // resource, as the template argument, so their inserted text lives under a
                // different resource key family than the other voltages.
                case ItemId.UNCORE_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.ItemId_UNCORE_VOLTAGE);
                    break;
                case ItemId.QPI_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.ItemId_QPI_VOLTAGE);
                    break;
                case ItemId.IOH_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE, Resources.ItemId_IOH_VOLTAGE);
                    break;
                // PLL_SWITCH is a plain label here. GetType reports it as Boolean, so callers
                // should expect an on/off value for this label.
                case ItemId.PLL_SWITCH:
                    sb.AppendFormat(Resources.ItemId_PLL_SWITCH);
                    break;
                case ItemId.QPI_MULTIPLIER:
                    sb.AppendFormat(Resources.ItemId_QPI_MULTIPLIER);
                    break;
                case ItemId.UNCORE_MULTIPLIER:
                    sb.AppendFormat(Resources.ItemId_UNCORE_MULTIPLIER);
                    break;
                case ItemId.TRFC:
                    sb.AppendFormat(Resources.ItemId_TRFC);
                    break;
                case ItemId.TRRD:
                    sb.AppendFormat(Resources.ItemId_TRRD);
                    break;
                case ItemId.TWTR:
                    sb.AppendFormat(Resources.ItemId_TWTR);
                    break;
                case ItemId.TRTP:
                    sb.AppendFormat(Resources.ItemId_TRTP);
                    break;
                // The label number comes from the enum value, not from the case name. Subtracting
                // the block START makes its second value read "01". "D2" zero-pads to two digits, so 7 becomes
                // "07". The RESERVED start shares a value with the first controller, so it yields
                // the same number.
                case ItemId.RESERVED_ITEM_FANCONTROLLER_START:
                case ItemId.FANCONTROLLER_01_DC_MANUAL:
                case ItemId.FANCONTROLLER_02_DC_MANUAL:
                case ItemId.FANCONTROLLER_03_DC_MANUAL:
                case ItemId.FANCONTROLLER_04_DC_MANUAL:
                case ItemId.FANCONTROLLER_05_DC_MANUAL:
                case ItemId.FANCONTROLLER_06_DC_MANUAL:
                case ItemId.FANCONTROLLER_07_DC_MANUAL:
                    // The number subtracts RESERVED_ITEM_FANCONTROLLER_MANUAL_START, a different
                    // name from the RESERVED_ITEM_FANCONTROLLER_START case above, so the digits
                    // depend on that name's value. An id below the base gives a negative number:
                    // -1 formats as "-01". A difference of 100 or more gives three digits.
                    sb.AppendFormat(Resources.ItemId_FANCONTROLLER_xx_DC_MANUAL, ((int)(item_id) - (int)ItemId.RESERVED_ITEM_FANCONTROLLER_MANUAL_START).ToString("D2"));
                    break;
                // The same scheme with the DC_MIN block START as base.
                case ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MIN_START:
                case ItemId.FANCONTROLLER_01_DC_MIN:
                case ItemId.FANCONTROLLER_02_DC_MIN:
                case ItemId.FANCONTROLLER_03_DC_MIN:
                case ItemId.FANCONTROLLER_04_DC_MIN:
                case ItemId.FANCONTROLLER_05_DC_MIN:
                case ItemId.FANCONTROLLER_06_DC_MIN:
                case ItemId.FANCONTROLLER_07_DC_MIN:
                    // For example, an id seven values past
                    // RESERVED_ITEM_FANCONTROLLER_DC_MIN_START is labelled with "07", and the
                    // block's start value itself yields "00".
                    sb.AppendFormat(Resources.ItemId_FANCONTROLLER_xx_DC_MIN, ((int)(item_id) - (int)ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MIN_START).ToString("D2"));
                    break;
                // The same scheme with the DC_MAX block START as base.
                case ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_START:
                case ItemId.FANCONTROLLER_01_DC_MAX:
                case ItemId.FANCONTROLLER_02_DC_MAX:
                case ItemId.FANCONTROLLER_03_DC_MAX:
                case ItemId.FANCONTROLLER_04_DC_MAX:
                case ItemId.FANCONTROLLER_05_DC_MAX:
                case ItemId.FANCONTROLLER_06_DC_MAX:
                case ItemId.FANCONTROLLER_07_DC_MAX:
                    // The DC_MAX labels are numbered relative to
                    // RESERVED_ITEM_FANCONTROLLER_DC_MAX_START. GetType uses the same start name
                    // as the lower bound of its first range check.
                    sb.AppendFormat(Resources.ItemId_FANCONTROLLER_xx_DC_MAX, ((int)(item_id) - (int)ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_START).ToString("D2"));
                    break;
                // The same scheme with the OFFMODE block START as base.
                case ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_START:
                case ItemId.FANCONTROLLER_01_OFFMODE:
                case ItemId.FANCONTROLLER_02_OFFMODE:
                case ItemId.FANCONTROLLER_03_OFFMODE:
                case ItemId.FANCONTROLLER_04_OFFMODE:
                case ItemId.FANCONTROLLER_05_OFFMODE:
                case ItemId.FANCONTROLLER_06_OFFMODE:
                case ItemId.FANCONTROLLER_07_OFFMODE:
                    // The OFFMODE labels are numbered in the same way. GetType types this block as
                    // Boolean, while the three neighbouring fan controller blocks are Single.
                    sb.AppendFormat(Resources.ItemId_FANCONTROLLER_xx_OFFMODE, ((int)(item_id) - (int)ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_START).ToString("D2"));
                    break;
                // The value of the temperature block's reserved start is shown as an unknown or
                // other component, and it falls inside GetType's TEMP range, which returns Single.
                case ItemId.RESERVED_ITEM_TEMP_START:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_UNKNOWN_OTHER);
                    break;
                // Each ALLON id differs only in the component text passed to ItemId_TEMP_xx_ALLON.
                // The HCTA_MIN and HCTA_RANGE groups below repeat the same component list with
                // their own templates.
                case ItemId.TEMP_CPU_CORE_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_CPU_CORE);
                    break;
                case ItemId.TEMP_CPU_DIE_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_CPU_DIE);
                    break;
                case ItemId.TEMP_ICH_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_ICH);
                    break;
                case ItemId.TEMP_MCH_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_MCH);
                    break;
                case ItemId.TEMP_VR_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_VR);
                    break;
                case ItemId.TEMP_MEM_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_MEM);
                    break;
                case ItemId.TEMP_MOBO_AMBIENT_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_MOBO_AMBIENT);
                    break;
                case ItemId.TEMP_SYS_AMBIENT_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_SYS_AMBIENT);
                    break;
                case ItemId.TEMP_CPU_INLET_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_CPU_INLET);
                    break;
                case ItemId.TEMP_SYS_INLET_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_SYS_INLET);
                    break;
                case ItemId.TEMP_SYS_OUTLET_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_SYS_OUTLET);
                    break;
                case ItemId.TEMP_PSU_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_PSU);
                    break;
                case ItemId.TEMP_PSU_INLET_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_PSU_INLET);
                    break;
                case ItemId.TEMP_PSU_OUTLET_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_PSU_OUTLET);
                    break;
                case ItemId.TEMP_HDD_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_HDD);
                    break;
                case ItemId.TEMP_GPU_ALLON:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_ALLON, Resources.Component_GPU);
                    break;
                // The HCTA_MIN block's reserved start is also labelled as an unknown or other
                // component. GetType's HCTA_MIN range starts at this value, so it is typed Single.
                case ItemId.RESERVED_ITEM_TEMP_HCTA_START:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_UNKNOWN_OTHER);
                    break;
                case ItemId.TEMP_CPU_CORE_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_CPU_CORE);
                    break;
                case ItemId.TEMP_CPU_DIE_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_CPU_DIE);
                    break;
                case ItemId.TEMP_ICH_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_ICH);
                    break;
                case ItemId.TEMP_MCH_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_MCH);
                    break;
                case ItemId.TEMP_VR_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_VR);
                    break;
                case ItemId.TEMP_MEM_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_MEM);
                    break;
                case ItemId.TEMP_MOBO_AMBIENT_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_MOBO_AMBIENT);
                    break;
                case ItemId.TEMP_SYS_AMBIENT_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_SYS_AMBIENT);
                    break;
                case ItemId.TEMP_CPU_INLET_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_CPU_INLET);
                    break;
                case ItemId.TEMP_SYS_INLET_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_SYS_INLET);
                    break;
                case ItemId.TEMP_SYS_OUTLET_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_SYS_OUTLET);
                    break;
                case ItemId.TEMP_PSU_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_PSU);
                    break;
                case ItemId.TEMP_PSU_INLET_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_PSU_INLET);
                    break;
                case ItemId.TEMP_PSU_OUTLET_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_PSU_OUTLET);
                    break;
                case ItemId.TEMP_HDD_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_HDD);
                    break;
                case ItemId.TEMP_GPU_HCTA_MIN:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_MIN, Resources.Component_GPU);
                    break;
                // Same pattern for the HCTA_RANGE block. GetType covers it with its own range from
                // RESERVED_ITEM_TEMP_HCTA_RANGE_START to TEMP_GPU_HCTA_RANGE.
                case ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_START:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_UNKNOWN_OTHER);
                    break;
                case ItemId.TEMP_CPU_CORE_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_CPU_CORE);
                    break;
                case ItemId.TEMP_CPU_DIE_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_CPU_DIE);
                    break;
                case ItemId.TEMP_ICH_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_ICH);
                    break;
                case ItemId.TEMP_MCH_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_MCH);
                    break;
                case ItemId.TEMP_VR_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_VR);
                    break;
                case ItemId.TEMP_MEM_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_MEM);
                    break;
                case ItemId.TEMP_MOBO_AMBIENT_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_MOBO_AMBIENT);
                    break;
                case ItemId.TEMP_SYS_AMBIENT_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_SYS_AMBIENT);
                    break;
                case ItemId.TEMP_CPU_INLET_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_CPU_INLET);
                    break;
                case ItemId.TEMP_SYS_INLET_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_SYS_INLET);
                    break;
                case ItemId.TEMP_SYS_OUTLET_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_SYS_OUTLET);
                    break;
                case ItemId.TEMP_PSU_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_PSU);
                    break;
                case ItemId.TEMP_PSU_INLET_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_PSU_INLET);
                    break;
                case ItemId.TEMP_PSU_OUTLET_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_PSU_OUTLET);
                    break;
                case ItemId.TEMP_HDD_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_HDD);
                    break;
                case ItemId.TEMP_GPU_HCTA_RANGE:
                    sb.AppendFormat(Resources.ItemId_TEMP_xx_HCTA_RANGE, Resources.Component_GPU);
                    break;
                // The value of RESERVED_DERIVED_START is labelled as the CPU speed monitor, and
                // GetType lists it as Single. GetItemType classes it as a derived setting because
                // the derived range includes its start.
                case ItemId.RESERVED_DERIVED_START:
                    sb.AppendFormat(Resources.ItemId_CPU_SPEED_MONITOR);
                    break;
                case ItemId.MAX_TURBO_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_MAX_TURBO_SPEED_MONITOR);
                    break;
                case ItemId.SYSTEM_BUS_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_SYSTEM_BUS_SPEED_MONITOR);
                    break;
                case ItemId.MEMORY_FREQUENCY_MONITOR:
                    sb.AppendFormat(Resources.ItemId_MEMORY_FREQUENCY_MONITOR);
                    break;
                case ItemId.PCI_FREQUENCY_MONITOR:
                    sb.AppendFormat(Resources.ItemId_PCI_FREQUENCY_MONITOR);
                    break;
                case ItemId.QPI_FREQUENCY_MONITOR:
                    sb.AppendFormat(Resources.ItemId_QPI_FREQUENCY_MONITOR);
                    break;
                case ItemId.UNCORE_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_UNCORE_SPEED_MONITOR);
                    break;
                // The fan monitor block's start value is labelled as an unknown or other fan. In
                // GetMeterType this value has offset 0 and so maps to Fan_UNKNOWN_OTHER.
                case ItemId.RESERVED_MONITOR_START:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_UNKNOWN_OTHER);
                    break;
                // GetType types the whole fan monitor block, from RESERVED_MONITOR_START through
                // AUX_FAN_SPEED_MONITOR, as UInt16. GetMeterType maps the same block by each id's
                // offset from its start.
                case ItemId.CPU_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_CPU);
                    break;
                case ItemId.CPU_AND_SYSTEM_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_CPU_AND_SYSTEM);
                    break;
                case ItemId.MCH_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_MCH);
                    break;
                case ItemId.VR_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_VR);
                    break;
                case ItemId.CHASSIS_COOLING_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_CHASSIS_COOLING);
                    break;
                case ItemId.CHASSIS_INLET_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_CHASSIS_INLET);
                    break;
                case ItemId.CHASSIS_OUTLET_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_CHASSIS_OUTLET);
                    break;
                case ItemId.PSU_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_PSU);
                    break;
                case ItemId.PSU_INLET_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_PSU_INLET);
                    break;
                case ItemId.PSU_OUTLET_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_PSU_OUTLET);
                    break;
                // The hard drive speed monitor uses the fan speed template with the HDD component
                // text, so its label reads like the other fan speed labels.
                case ItemId.HARD_DRIVE_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_HDD);
                    break;
                case ItemId.GPU_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_GPU);
                    break;
                case ItemId.AUX_FAN_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_FAN_SPEED_MONITOR, Resources.Component_AUX);
                    break;
                // The temperature monitor block's start value is labelled as an unknown or other
                // component. In GetMeterType its offset is 0, which becomes MeterTypes value 0.
                case ItemId.RESERVED_MONITOR_TEMPERATURE_START:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_UNKNOWN_OTHER);
                    break;
                // Per-core and per-module temperature monitors each pass a distinct Component_*
                // text, such as Component_CPU_CORE2, so their labels differ from one another.
                case ItemId.CPU_CORE_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_CPU_CORE);
                    break;
                case ItemId.CPU_CORE2_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_CPU_CORE2);
                    break;
                case ItemId.CPU_CORE3_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_CPU_CORE3);
                    break;
                case ItemId.CPU_CORE4_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_CPU_CORE4);
                    break;
                case ItemId.CPU_DIE_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_CPU_DIE);
                    break;
                case ItemId.ICH_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_ICH);
                    break;
                case ItemId.MCH_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MCH);
                    break;
                case ItemId.VR_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_VR);
                    break;
                case ItemId.MEM_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM);
                    break;
                case ItemId.MEM2_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM2);
                    break;
                case ItemId.MEM3_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM3);
                    break;
                case ItemId.MEM4_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM4);
                    break;
                case ItemId.MEM5_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM5);
                    break;
                case ItemId.MEM6_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM6);
                    break;
                case ItemId.MEM7_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM7);
                    break;
                case ItemId.MEM8_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MEM8);
                    break;
                case ItemId.MOBO_AMBIENT_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_MOBO_AMBIENT);
                    break;
                case ItemId.SKIN_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SKIN);
                    break;
                case ItemId.SYS_AMBIENT_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SYS_AMBIENT);
                    break;
                // SYS_AMBIENT2, SYS_AMBIENT3 and SYS_AMBIENT4 pass the same Component_SYS_AMBIENT
                // text as SYS_AMBIENT, so all four render identical labels and cannot be told
                // apart by label alone.
                case ItemId.SYS_AMBIENT2_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SYS_AMBIENT);
                    break;
                case ItemId.SYS_AMBIENT3_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SYS_AMBIENT);
                    break;
                case ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SYS_AMBIENT);
                    break;
                case ItemId.CPU_INLET_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_CPU_INLET);
                    break;
                case ItemId.SYS_INLET_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SYS_INLET);
                    break;
                case ItemId.SYS_OUTLET_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_SYS_OUTLET);
                    break;
                case ItemId.PSU_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_PSU);
                    break;
                case ItemId.PSU_INLET_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_PSU_INLET);
                    break;
                case ItemId.PSU_OUTLET_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_PSU_OUTLET);
                    break;
                case ItemId.HDD_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_HDD);
                    break;
                case ItemId.GPU_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_GPU);
                    break;
                case ItemId.OPTICAL_DISKDRIVE_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_OPTICAL_DISKDRIVE);
                    break;
                case ItemId.PCMCIA_SLOT_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_PCMCIA);
                    break;
                case ItemId.PCH_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_PCH);
                    break;
                case ItemId.BATTERY_TEMPERATURE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_TEMPERATURE_MONITOR, Resources.Component_BATTERY);
                    break;
                // Each rail monitor passes its own Component_* text into one shared rail template.
                // GetType covers these ids only through its voltage monitor range, between
                // RESERVED_MONITOR_VOLT_START and RESERVED_MONITOR_VOLT_END.
                case ItemId.POS_12_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_POS_12_VOLT);
                    break;
                case ItemId.NEG_12_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_NEG_12_VOLT);
                    break;
                case ItemId.POS_5_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_POS_5_VOLT);
                    break;
                case ItemId.POS_5_VOLT_BACKUP_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_POS_5_VOLT_BACKUP);
                    break;
                case ItemId.NEG_5_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_NEG_5_VOLT);
                    break;
                case ItemId.POS_3_3_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_POS_3_3_VOLT);
                    break;
                case ItemId.POS_2_5_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_POS_2_5_VOLT);
                    break;
                case ItemId.POS_1_5_VOLT_RAIL_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLT_RAIL_MONITOR, Resources.Component_POS_1_5_VOLT);
                    break;
                // The processor number counts from PROC1, so PROC1 gives "1" and PROC4 gives
                // "4". It is formatted without padding, unlike the fan controller numbers.
                case ItemId.PROC1_VOLTAGE_MONITOR:
                case ItemId.PROC2_VOLTAGE_MONITOR:
                case ItemId.PROC3_VOLTAGE_MONITOR:
                case ItemId.PROC4_VOLTAGE_MONITOR:
                    // The processor text is formatted first into component and then passed as {0}
                    // to the voltage monitor template, so two resource templates nest. The number
                    // relies on PROC1 to PROC4 having consecutive values, so that PROC3 yields
                    // "3".
                    component.AppendFormat(Resources.Component_PROC_xx, ((int)item_id - (int)ItemId.PROC1_VOLTAGE_MONITOR + 1).ToString());
                    // component.ToString() is read after the append above, so it holds just the
                    // formatted processor text. This is the only case that uses the second
                    // builder.
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, component.ToString());
                    break;
                // The remaining voltage monitors use fixed Component_* text. Several of them are
                // also named in GetMeterType's voltage fallback switch, which maps them to meters
                // by name rather than by offset.
                case ItemId.PSU_INPUT_VOLTAGE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, Resources.Component_PSU_INPUT);
                    break;
                case ItemId.MCH_VOLTAGE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, Resources.Component_MCH);
                    break;
                case ItemId.IOH_VOLTAGE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, Resources.Component_IOH);
                    break;
                case ItemId.STANDBY3_3_VOLTAGE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, Resources.Component_Standby3_3);
                    break;
                case ItemId.UNCORE_VOLTAGE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, Resources.Component_UNCORE_VOLT);
                    break;
                // THERMAL_MODE gets a plain label, and GetType returns ThermalControlMode for it,
                // so its value is an enum rather than a number.
                case ItemId.THERMAL_MODE:
                    sb.AppendFormat(Resources.ItemId_THERMAL_MODE);
                    break;
                case ItemId.NON_TURBO_SPEED_MONITOR:
                    sb.AppendFormat(Resources.ItemId_MAX_NON_TURBO_CPU_MONITOR);
                    break;
                case ItemId.PCH_VOLTAGE:
                    sb.AppendFormat(Resources.ItemId_PCH_VOLTAGE);
                    break;
                case ItemId.TFAW:
                    sb.AppendFormat(Resources.ItemId_TFAW);
                    break;
                case ItemId.TRC:
                    sb.AppendFormat(Resources.ItemId_TRC);
                    break;
                case ItemId.EIST_ENABLE:
                    sb.AppendFormat(Resources.ItemId_EIST_ENABLE);
                    break;
                // PCH_VOLTAGE_MONITOR also appears by name in GetMeterType's voltage fallback,
                // which maps it to Voltage_PCH_VCC when its offset lies past the QST voltage
                // range.
                case ItemId.PCH_VOLTAGE_MONITOR:
                    sb.AppendFormat(Resources.ItemId_xx_VOLTAGE_MONITOR, Resources.Component_PCH);
                    break;
                default:
                    // The fallback label is the enum's own text: one of its names for a defined
                    // value, or the digits for an undefined one. An unlabelled id therefore still
                    // yields readable output.
                    sb.Append(item_id.ToString());
                    // Logging is opt-in, so the one-argument overload stays silent. The entry is
                    // written with EventLogEntryType.Error and names the id that lacks a label.
                    if (log_errors)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, string.Format("Unable to find localized string for {0}.", item_id.ToString()));
                    }
                    break;
            }

            // The result is always the contents of sb. If a resource string is empty and takes no
            // argument, the result can be an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Returns the CLR type in which the id's value is held. Block ranges are checked first,
        /// each bounded by the block's reserved start and either its last named member or its END
        /// name. Single ids are then matched in a switch. Because the range checks run before the
        /// switch, an id inside any range gets that range's type even if it is also listed below.
        /// An id in no range and no case throws ArgumentException, so a new ItemId needs an entry
        /// here before callers ask for its type.
        /// </summary>
        public static System.Type GetType(ItemId item)
        {
            // Ranges are tested from top to bottom and the first match returns. The comparisons
            // use the enum's underlying integer values, so adding a member after
            // FANCONTROLLER_07_DC_MAX leaves that member outside this range.
            if ((item >= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_START) && (item <= ItemId.FANCONTROLLER_07_DC_MAX))
            {
                return typeof(System.Single);
            }
            if ((item >= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MIN_START) && (item <= ItemId.FANCONTROLLER_07_DC_MIN))
            {
                return typeof(System.Single);
            }
            // This range starts at RESERVED_ITEM_FANCONTROLLER_START, whereas the labels for this
            // block subtract RESERVED_ITEM_FANCONTROLLER_MANUAL_START. The two names play separate
            // roles in the two methods.
            if ((item >= ItemId.RESERVED_ITEM_FANCONTROLLER_START) && (item <= ItemId.FANCONTROLLER_07_DC_MANUAL))
            {
                return typeof(System.Single);
            }
            // OFFMODE is the only fan controller block typed Boolean. Its range check comes after
            // the three Single blocks, so if the ranges ever overlapped, the earlier Single checks
            // would win.
            if ((item >= ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_START) && (item <= ItemId.FANCONTROLLER_07_OFFMODE))
            {
                return typeof(System.Boolean);
            }
            // This block is bounded by its START and END names instead of a last named member, so
            // members added between those two names are typed Single without any change here.
            if ((item >= ItemId.RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_START) && (item <= ItemId.RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_END))
            {
                return typeof(System.Single);
            }
            // The HCTA_MIN range ends at TEMP_GPU_HCTA_MIN, the last id that
            // GetLocalizedItemIdString names in that group.
            if ((item >= ItemId.RESERVED_ITEM_TEMP_HCTA_START) && (item <= ItemId.TEMP_GPU_HCTA_MIN))
            {
                return typeof(System.Single);
            }
            if ((item >= ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_START) && (item <= ItemId.TEMP_GPU_HCTA_RANGE))
            {
                return typeof(System.Single);
            }
            // The ALLON temperature settings run from the block's reserved start through
            // TEMP_GPU_ALLON, and all of them are Single.
            if ((item >= ItemId.RESERVED_ITEM_TEMP_START) && (item <= ItemId.TEMP_GPU_ALLON))
            {
                return typeof(System.Single);
            }
            // Fan speed monitors are typed UInt16. Every other numeric monitor range here returns
            // Single.
            if ((item >= ItemId.RESERVED_MONITOR_START) && (item <= ItemId.AUX_FAN_SPEED_MONITOR))
            {
                return typeof(System.UInt16);
            }
            // Temperature monitors run from RESERVED_MONITOR_TEMPERATURE_START through
            // BATTERY_TEMPERATURE_MONITOR, the same bounds GetMeterType uses for its temperature
            // branch.
            if ((item >= ItemId.RESERVED_MONITOR_TEMPERATURE_START) && (item <= ItemId.BATTERY_TEMPERATURE_MONITOR))
            {
                return typeof(System.Single);
            }
            // The voltage monitor block used by GetMeterType.
            if ((item >= ItemId.RESERVED_MONITOR_VOLT_START) && (item <= ItemId.RESERVED_MONITOR_VOLT_END))
            {
                return typeof(System.Single);
            }
            // Handles ids outside every range above, grouped by result: Single, Int32, Boolean,
            // and the ThermalControlMode enum for THERMAL_MODE alone.
            switch (item)
            {
                // float - ItemID.
                case ItemId.RESERVED_ITEM_START:
                case ItemId.HOST_CLOCK_FREQUENCY:
                case ItemId.REFERENCE_FREQUENCY:
                case ItemId.PCIE_FREQUENCY:
                case ItemId.PCI_FREQUENCY:
                case ItemId.MEMORY_FREQUENCY:
                case ItemId.TURBO_MODE_CURRENT_MAX:
                case ItemId.TURBO_MODE_POWER_MAX:
                case ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO:
                case ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO:
                case ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO:
                case ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO:
                case ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO:
                case ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO:
                case ItemId.MEMORY_MULTIPLIER:
                case ItemId.QPI_MULTIPLIER:
                case ItemId.UNCORE_MULTIPLIER:
                case ItemId.RESERVED_ITEM_VOLTAGE_START:
                case ItemId.FSB_VOLTAGE:
                case ItemId.MEMORY_VOLTAGE:
                case ItemId.MCH_VOLTAGE:
                case ItemId.ICH_VOLTAGE:
                case ItemId.IOH_VOLTAGE:
                case ItemId.UNCORE_VOLTAGE:
                case ItemId.QPI_VOLTAGE:
                case ItemId.PCH_VOLTAGE:
                case ItemId.RESERVED_DERIVED_START:
                case ItemId.SYSTEM_BUS_SPEED_MONITOR:
                case ItemId.MAX_TURBO_SPEED_MONITOR:
                case ItemId.MEMORY_FREQUENCY_MONITOR:
                case ItemId.QPI_FREQUENCY_MONITOR:
                case ItemId.PCI_FREQUENCY_MONITOR:
                case ItemId.UNCORE_SPEED_MONITOR:
                case ItemId.NON_TURBO_SPEED_MONITOR:
                case ItemId.CPU_CORE2_TEMPERATURE_MONITOR:
                case ItemId.CPU_CORE3_TEMPERATURE_MONITOR:
                case ItemId.CPU_CORE4_TEMPERATURE_MONITOR:
                case ItemId.MEM2_TEMPERATURE_MONITOR:
                case ItemId.MEM3_TEMPERATURE_MONITOR:
                case ItemId.MEM4_TEMPERATURE_MONITOR:
                case ItemId.MEM5_TEMPERATURE_MONITOR:
                case ItemId.MEM6_TEMPERATURE_MONITOR:
                case ItemId.MEM7_TEMPERATURE_MONITOR:
                case ItemId.MEM8_TEMPERATURE_MONITOR:
                case ItemId.SYS_AMBIENT2_TEMPERATURE_MONITOR:
                case ItemId.SYS_AMBIENT3_TEMPERATURE_MONITOR:
                case ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR:
                // None of the ids from CPU_FREQUENCY to the end of this group is named as a case
                // in GetLocalizedItemIdString. When such an id reaches that method's default
                // branch, its label is its raw enum text.
                case ItemId.CPU_FREQUENCY:
                case ItemId.UNCORE_FREQUENCY:
                case ItemId.ItemId_CPU_ClockFrequencyMax0:
                case ItemId.ItemId_CPU_Power:
                case ItemId.ItemId_CPU_PowerLimitTime:
                case ItemId.ItemId_CPU_PowerLimitBoost:
                case ItemId.ItemId_CPU_PowerLimitBoostTime:
                case ItemId.ItemId_CPU_Tau:
                case ItemId.ItemId_CPU_TauBoost:
                case ItemId.RATIO_LIMIT_1C:
                case ItemId.RATIO_LIMIT_2C:
                case ItemId.RATIO_LIMIT_5C:
                case ItemId.RATIO_LIMIT_6C:
                case ItemId.RATIO_LIMIT_7C:
                case ItemId.RATIO_LIMIT_8C:
                case ItemId.CUSTOMER_POWER_LIMIT_3:
                case ItemId.CUSTOMER_POWER_LIMIT_4:
                case ItemId.CUSTOMER_POWER_LIMIT_5:
                case ItemId.VOLTAGE_GUARD_BAND_5CONTROL:
                case ItemId.VOLTAGE_GUARD_BAND_11CONTROL:
                case ItemId.VOLTAGE_GUARD_BAND_12CONTROL:
                case ItemId.VR_TDC_CURRENT_LIMIT_1_POWER_CONTROL:
                case ItemId.VR_TDC_CURRENT_LIMIT_2_POWER_CONTROL:
                case ItemId.VR_TDC_CURRENT_MAX_POWER_CONTROL:
                case ItemId.CONSTANT_CURRENT_POWER_CONTROL:
                case ItemId.VR_PEAK_POWER_CONTROL:
                case ItemId.LOCK_TEMP:
                case ItemId.ItemId_CPU_VccCstate:
                case ItemId.ItemId_CPU_VccCstateOn:
                case ItemId.ItemId_CPU_VccCstatePll:
                case ItemId.ItemId_CPU_VccCstatePllNoPmBus:
                case ItemId.PntCore0Voltage:
                case ItemId.PntCore0NehAndQPIVoltage:
                case ItemId.HF02ZoneRangeAboveMinimumTemperatureAll:
                case ItemId.HF02FineTuneTemp1:
                case ItemId.OS_MCH_INLET_TEMP:
                case ItemId.OS_MCH_EXIT_TEMP:
                case ItemId.ItemId_Thermal_SpecialPurposeAmbAirTemp:
                case ItemId.ItemId_Thermal_SpecialPurposeExhaustTemp:
                case ItemId.ItemId_Thermal_SpecialPurposeTriggerTemp:
                case ItemId.TEMPERATURE_REMOTE_TEMPERATURE_MONITOR1:
                case ItemId.TEMPERATURE_REMOTE_TEMPERATURE_MONITOR2:
                case ItemId.TEMPERATURE_CHIPSET_DIE:
                case ItemId.TEMPERATURE_CHIPSET_ON_BOARD:
                case ItemId.TEMPERATURE_CHIPSET_AMBIENT:
                case ItemId.TEMPERATURE_CHIPSET_JUNCTION:
                case ItemId.TEMPERATURE_CHIPSET_AIN2_THERMISTOR:
                case ItemId.TEMPERATURE_CHIPSET_ON_BOARD_SENSOR:
                case ItemId.TEMPERATURE_CHIPSET_VR:
                case ItemId.ACPI_ThermalTemperature_DIMM_PCH:
                case ItemId.ACPI_ThermalTemperature_DIMM_1:
                case ItemId.ACPI_ThermalTemperature_DIMM_2:
                case ItemId.ACPI_ThermalTemperature_DIMM_3:
                case ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMA_EGRS_CHN1:
                case ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMB_EGRS_CHN1:
                case ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMC_EGRS_CHN2:
                case ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMD_EGRS_CHN2:
                case ItemId.ACPI_ThermalTemperature_VR_CPU_SA:
                case ItemId.ACPI_ThermalTemperature_VR_CPU_PKG:
                case ItemId.ACPI_ThermalTemperature_VR_CPU_CORE1:
                case ItemId.ACPI_ThermalTemperature_VR_CPU_CORE2:
                case ItemId.ACPI_ThermalTemperature_CPU_PKG_MAX:
                case ItemId.ACPI_ThermalTemperature_CPU_PARTS_MAX:
                case ItemId.ACPI_ThermalTemperature_PCH_MAX:
                case ItemId.ACPI_ThermalTemperature_IE_MIN:
                case ItemId.MCHMonitoring:
                case ItemId.MCHReadBandwidth:
                case ItemId.MCHWriteBandwidth:
                    return typeof(System.Single);

                // Integers - ItemID.
                case ItemId.TCL:
                case ItemId.TRCD:
                case ItemId.TRP:
                case ItemId.TRAS:
                case ItemId.MEM_COMMANDS_PER_CLOCK:
                case ItemId.TWR:
                case ItemId.STATIC_TRD:
                case ItemId.TRFC:
                case ItemId.TRRD:
                case ItemId.TWTR:
                case ItemId.TRTP:
                case ItemId.TFAW:
                case ItemId.TRC:
                case ItemId.CPU_FAN_SPEED_MONITOR:
                case ItemId.CPU_AND_SYSTEM_FAN_SPEED_MONITOR:
                case ItemId.MCH_FAN_SPEED_MONITOR:
                case ItemId.VR_FAN_SPEED_MONITOR:
                case ItemId.CHASSIS_COOLING_FAN_SPEED_MONITOR:
                case ItemId.CHASSIS_INLET_FAN_SPEED_MONITOR:
                case ItemId.CHASSIS_OUTLET_FAN_SPEED_MONITOR:
                // The ItemId_Memory_* and ItemId_CPU_* integer ids, and the ids after them in this
                // group, have no case in the label switch either.
                case ItemId.ItemId_Memory_GraphicsRefreshRate:
                case ItemId.ItemId_Memory_ExtendedRefreshRange:
                case ItemId.ItemId_Memory_ImrOperatingMode:
                case ItemId.ItemId_CPU_Hitme:
                case ItemId.ItemId_Memory_AllocationPolicy:
                case ItemId.ItemId_Memory_AllocationSize:
                case ItemId.ItemId_Memory_AllocationGranularity:
                case ItemId.ItemId_Memory_AllocationMode:
                case ItemId.ItemId_CPU_LocalityDisable:
                case ItemId.ItemId_CPU_TurboRatioLimitSelect:
                case ItemId.ItemId_CPU_PStateDomains:
                case ItemId.ItemId_CPU_HyperThreading:
                case ItemId.WINDOW_SIZE:
                case ItemId.MON_ACTIVE_STATE:
                case ItemId.MON_ACTIVE_PERF_STATE:
                case ItemId.MON_ACTIVE_PERF_STATUS:
                case ItemId.CORE_COUNT:
                    return typeof(System.Int32);

                // Bool - ItemId
                case ItemId.TURBO_MODE_ENABLE:
                case ItemId.TURBO_MODE_CURRENT_LIMITER:
                case ItemId.PLL_SWITCH:
                case ItemId.EIST_ENABLE:
                // The ids from ItemId_Core_DynamicL1 onward are Boolean here but are not named in
                // the label switch.
                case ItemId.ItemId_Core_DynamicL1:
                case ItemId.ItemId_CPU_LP:
                case ItemId.ItemId_Memory_ImrTemperature:
                case ItemId.ItemId_PCIe_VC1:
                case ItemId.LLC_DEMOTION_SPECIAL:
                case ItemId.LLC_DEMOTION:
                case ItemId.OOB_CTL_MEMHOT_THROTTLING:
                    return typeof(System.Boolean);

                // THERMAL_MODE
                case ItemId.THERMAL_MODE:
                    // The value type is an enum rather than a primitive, so callers that convert
                    // values by this type must handle ThermalControlMode as well as Single, Int32,
                    // UInt16 and Boolean.
                    return typeof(ThermalControlMode);

                // This just improves error reporting in the odd case where 
                // we made a new ItemId and it wasn't added to this list.
                default:
                    // The message formats the id through its ToString, so an undefined value
                    // appears as a number.
                    throw new System.ArgumentException((String.Format("Unhandled ItemId type={0}", item)));
            }
        }

        /// <summary>
        /// Puts an id in one of three categories by testing three START/END blocks in turn:
        /// settings, monitors, then derived values. The first block that contains the id decides
        /// the result. Any id outside all three blocks throws ArgumentException, so every ItemId
        /// must lie inside one of these bounds.
        /// </summary>
        public static ItemType GetItemType(ItemId item)
        {
            // The setting block runs from RESERVED_ITEM_START through RESERVED_ITEM_END, with both
            // ends included. It is tested first, so it would win if the monitor or derived blocks
            // overlapped it.
            if ((item >= ItemId.RESERVED_ITEM_START) && (item <= ItemId.RESERVED_ITEM_END))
            {
                return ItemType.SETTING_ITEM_TYPE;
            }
            // Monitors run from RESERVED_MONITOR_START up to RESERVED_MONITOR_END.
            if ((item >= ItemId.RESERVED_MONITOR_START) && (item <= ItemId.RESERVED_MONITOR_END))
            {
                return ItemType.MONITORING_ITEM_TYPE;
            }
            // Derived values run from RESERVED_DERIVED_START up to RESERVED_DERIVED_END.
            if ((item >= ItemId.RESERVED_DERIVED_START) && (item <= ItemId.RESERVED_DERIVED_END))
            {
                return ItemType.DERIVED_SETTING_TYPE;
            }
            // The same message format as GetType's error, which gives one wording for both kinds
            // of unhandled id.
            throw new System.ArgumentException((String.Format("Unhandled ItemId type={0}", item)));
        }

        /// <summary>
        /// Maps a monitor id to a meter type. It finds which of three monitor blocks holds the id,
        /// takes the id's offset from that block's start, and converts the offset to a MeterTypes
        /// value. Ids whose result passes the block's QST_LAST limit throw, except four voltage
        /// monitors that are mapped by name. Any other id, including every setting and derived id,
        /// throws a plain Exception rather than ArgumentException.
        /// </summary>
        public static MeterTypes GetMeterType(ItemId itemId)
        {
            // The fan branch stops at AUX_FAN_SPEED_MONITOR, even though GetItemType's monitor
            // block runs on to RESERVED_MONITOR_END.
            if (itemId >= ItemId.RESERVED_MONITOR_START && itemId <= ItemId.AUX_FAN_SPEED_MONITOR)
            {
                // The offset is at least 0 inside this branch. Casting to byte keeps only the low
                // 8 bits in an unchecked context, so the mapping holds only while the block has
                // fewer than 256 members.
                byte offset = (byte)((int)itemId - (int)ItemId.RESERVED_MONITOR_START);
                // Meter values are reached by adding the offset to the first fan meter. An offset
                // of 3 therefore gives the fourth fan meter, Fan_MCH.
                MeterTypes retVal = MeterTypes.Fan_UNKNOWN_OTHER + offset;
                // A result past Reserved_Fan_QST_LAST means the block has more fan ids than
                // MeterTypes has matching meters before that limit. Those ids throw here instead
                // of returning an unrelated meter.
                if (retVal > MeterTypes.Reserved_Fan_QST_LAST)
                {
                    throw new Exception("Currently no non-QST Fan Speeds are supported");
                }
                  
                // The result is a valid meter only while the fan ids and the fan meters keep the
                // same order. Inserting a fan id in the middle of the block shifts every later
                // mapping by one.
                return retVal;
            }
            else if (itemId >= ItemId.RESERVED_MONITOR_TEMPERATURE_START && itemId <= ItemId.BATTERY_TEMPERATURE_MONITOR)
            {
                // The offset is computed the same way as in the fan branch, relative to
                // RESERVED_MONITOR_TEMPERATURE_START.
                byte offset = (byte)((int)itemId - (int)ItemId.RESERVED_MONITOR_TEMPERATURE_START);
                // Unlike the fan and voltage branches, no base meter is added: the offset itself
                // becomes the MeterTypes value. An id four past the temperature start therefore
                // becomes (MeterTypes)4.
                MeterTypes retVal = (MeterTypes)offset;
                // Any temperature offset past Reserved_Temp_QST_LAST throws, so temperature
                // monitors near the end of the block can have a label and a type from the other
                // methods but still no meter.
                if (retVal > MeterTypes.Reserved_Temp_QST_LAST)
                {
                    throw new Exception("Currently no non-QST Temperature usages are supported");
                }
                  
                return retVal;
            }
            else if (itemId >= ItemId.RESERVED_MONITOR_VOLT_START && itemId <= ItemId.RESERVED_MONITOR_VOLT_END)
            {
                // Position within the voltage monitor block. For example, offset 5
                // (NEG_5_VOLT_RAIL_MONITOR) maps to Voltage_UNKNOWN_OTHER + 5, Voltage_NEG_5.
                byte offset = (byte)((int)itemId - (int)ItemId.RESERVED_MONITOR_VOLT_START);
                // The voltage branch adds the offset to Voltage_UNKNOWN_OTHER, so the block's
                // start value maps to that meter itself.
                MeterTypes retVal = MeterTypes.Voltage_UNKNOWN_OTHER + offset;
                // Only the first 16 positions map by offset. Ids above that are
                // looked up by name in the switch below. Any other id in that part of the block
                // throws.
                if (retVal > MeterTypes.Reserved_Voltage_QST_LAST)
                {
                    // The by-name lookup replaces retVal, which at this point holds an
                    // offset-based value past the QST limit.
                    switch (itemId)
                    {
                        // These four ids map to fixed meters whatever their position, so they keep
                        // the same meter even if ids are inserted before them in the block.
                        case ItemId.MEMORY_VOLTAGE_MONITOR:
                            retVal = MeterTypes.Voltage_MEMORY;
                            break;
                        case ItemId.UNCORE_VOLTAGE_MONITOR:
                            retVal = MeterTypes.Voltage_UNCORE;
                            break;
                        case ItemId.IOH_VOLTAGE_MONITOR:
                            retVal = MeterTypes.Voltage_IOH_VCC;
                            break;
                        case ItemId.PCH_VOLTAGE_MONITOR:
                            retVal = MeterTypes.Voltage_PCH_VCC;
                            break;
                        default:
                            // Any other voltage monitor whose offset passes the QST limit ends
                            // here, as do ids between RESERVED_MONITOR_VOLT_START and
                            // RESERVED_MONITOR_VOLT_END that are not among the four named cases.
                            throw new Exception("Unsupported Voltage Monitor request encountered");
                    }
                }

                // Returns either the offset-based meter or the named meter chosen by the switch.
                return retVal;
            }

            // Reached by ids in none of the three monitor ranges: all setting and derived ids, and
            // monitor ids that sit outside the fan, temperature and voltage bounds.
            throw new Exception("Unknown Meter Type requested");
        }
    }
}
