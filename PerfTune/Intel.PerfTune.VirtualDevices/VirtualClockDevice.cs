/*
 * Produces clock monitor values, both read directly through device detection's GetClockData and
 * derived by arithmetic from other items. The constructor registers CPU, uncore and host clock
 * frequencies with GetClockData and an apply handler that steps their values.
 * InitializeDerivedItems probes which source items exist and records the answers in
 * m_ItemPresenceDictionary. It registers each derived monitor and its dependencies only when their
 * inputs are present, then finalizes with _DefaultInit. When a derived read finishes,
 * _DerivedMonitorFinalizeResult collects the dependency values and _CalculateDerivedValue applies
 * that item's formula, checking m_ItemPresenceDictionary again for the turbo and memory cases, so
 * InitializeDerivedItems must run before any derived value is calculated.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;
using Intel.PlatformDetection;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// VirtualClockDevice Class
    /// </summary>
    internal class VirtualClockDevice : DefaultDerivedMonitorDeviceImplementation
    {

        #region Constants/Members
        //Common denominator value to scale incoming Mhz values.
        //  value downstream expected to be in Ghz.
        private const int Mhz2GhzRatio = 1000;
        /// <summary>
        /// Multiplier applied to HOST_CLOCK_FREQUENCY to produce SYSTEM_BUS_SPEED_MONITOR; for a host clock of 100
        /// the system bus speed is 400.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1504:ReviewMisleadingFieldNames")]
        protected const int m_SystemBusSpeedMultiplicand = 4;
        /// <summary>
        /// Multiplier applied to the PCI clock source value; it is assigned only through
        /// GetDerivedClockData's out argument in InitializeDerivedItems.
        /// </summary>
        protected float m_DerivedPciClockRatio;
        /// <summary>
        /// Number of fractional digits passed to Math.Round for PCI_FREQUENCY_MONITOR.
        /// Math.Round(double, int) accepts 0 to 15; a value outside that range throws there, and
        /// the calculation's catch turns that into a 0 result.
        /// </summary>
        protected int m_DerivedPciClockPrecision;
        /// <summary>
        /// Item id whose value is multiplied by m_DerivedPciClockRatio; it is added as the PCI
        /// monitor's dependency, and its value is looked up by this id among the collected inputs.
        /// </summary>
        protected ItemId m_DerivedPciClockSource;

        /// <summary>
        /// Filled once in InitializeDerivedItems; _CalculateDerivedValue reads it to choose a
        /// MEMORY_FREQUENCY_MONITOR formula, so it must be populated before any derived read runs.
        /// </summary>
        protected Dictionary<ItemId, bool> m_ItemPresenceDictionary;

        #endregion Constants/Members

        #region Constructors

        /// <summary>
        /// VirtualClockDevice constructor.
        /// </summary>
        public VirtualClockDevice(HardwareCommandProcessor hwCommandProcessor, VirtualDeviceCommandProcessor vdCommandProcessor)
            : base(hwCommandProcessor, vdCommandProcessor)
        {
            // Created in the constructor so the field is non-null from construction on. It stays
            // empty until InitializeDerivedItems fills it, and any indexer lookup before that
            // throws KeyNotFoundException.
            m_ItemPresenceDictionary = new Dictionary<ItemId, bool>();

            OverrideHandlers ovHandlers;

            ovHandlers = new OverrideHandlers();

            //Add Override handlers for monitored items
            ovHandlers.GetItemDataFloat = m_DeviceDetection.GetClockData;
            // _ProcessApplyClockItem accepts only HOST_CLOCK_FREQUENCY, UNCORE_FREQUENCY and
            // CPU_FREQUENCY; registering any other id with this handler set would make every apply
            // of that id throw VirtualDeviceException.
            ovHandlers.ProcessApply = _ProcessApplyClockItem;

            m_Overrides.Add(ItemId.CPU_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.UNCORE_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.HOST_CLOCK_FREQUENCY, ovHandlers);

            // First of two _DefaultInit calls: this one passes (false, false, false), and
            // InitializeDerivedItems calls it again with (true, false, true) after the derived
            // items are registered.
            _DefaultInit(false, false, false);

        }

        /// <summary>
        /// InitializeDerivedItems override : registers the derived clock items and their dependencies.
        /// </summary>
        public override void InitializeDerivedItems()
        {
            // One handler set is shared by all derived items registered below, so every derived
            // monitor goes through the same derived-monitor read methods and differs only in the
            // formula _CalculateDerivedValue picks for its id.
            OverrideHandlers ovHandlers = new OverrideHandlers();

            //This is the default behavior for all other commands.
            ovHandlers.ProcessRead = _DerivedMonitorProcessReadCommand;
            // The same read method handles both a direct read of a derived item and a read made
            // for it as a dependency.
            ovHandlers.ProcessReadDerivedDependency = _DerivedMonitorProcessReadCommand;
            ovHandlers.ProcessReadDefault = _DerivedMonitorProcessReadDefaultCommand;
            ovHandlers.ProcessReadValueAtBoot = _DerivedMonitorProcessReadValueAtBootCommand;

            //Add Override handlers for derived items
            ovHandlers.GetItemDataFloat = m_DeviceDetection.GetClockData;

            // Presence is probed once for each source item any formula may need. Dictionary.Add
            // throws on a repeated key, so a second InitializeDerivedItems call on the same
            // instance throws here. Every id later read with the indexer, in this method or in
            // _CalculateDerivedValue, must be added in this list or the lookup throws
            // KeyNotFoundException.
            m_ItemPresenceDictionary.Add(ItemId.HOST_CLOCK_FREQUENCY, m_VdCommandProcessor.CheckDevicePresence(ItemId.HOST_CLOCK_FREQUENCY));
            m_ItemPresenceDictionary.Add(ItemId.MAX_NON_TURBO_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.MAX_NON_TURBO_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.REFERENCE_FREQUENCY, m_VdCommandProcessor.CheckDevicePresence(ItemId.REFERENCE_FREQUENCY));
            m_ItemPresenceDictionary.Add(ItemId.MEMORY_FREQUENCY, m_VdCommandProcessor.CheckDevicePresence(ItemId.MEMORY_FREQUENCY));
            m_ItemPresenceDictionary.Add(ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO, m_VdCommandProcessor.CheckDevicePresence(ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO));
            m_ItemPresenceDictionary.Add(ItemId.MEMORY_MULTIPLIER, m_VdCommandProcessor.CheckDevicePresence(ItemId.MEMORY_MULTIPLIER));
            m_ItemPresenceDictionary.Add(ItemId.QPI_MULTIPLIER, m_VdCommandProcessor.CheckDevicePresence(ItemId.QPI_MULTIPLIER));
            m_ItemPresenceDictionary.Add(ItemId.UNCORE_MULTIPLIER, m_VdCommandProcessor.CheckDevicePresence(ItemId.UNCORE_MULTIPLIER));

            //added for debugging
            foreach (ItemId curId in m_ItemPresenceDictionary.Keys)
            {
                // Writes one information entry per probed item, for example
                // ITEM_PRESENCE[QPI_MULTIPLIER]=False, so the log shows why a derived monitor was
                // or was not registered.
                ExceptionHandling.Log(EventLogEntryType.Information, string.Format("INIT DERIVED ITEMS: ITEM_PRESENCE[{0}]={1}", curId, m_ItemPresenceDictionary[curId]), null);
            }

            // PCI_FREQUENCY_MONITOR is registered only when device detection supplies a source item, a ratio
            // and a rounding precision; the three out fields are used later by the PCI_FREQUENCY_MONITOR
            // calculation.
            if (m_DeviceDetection.GetDerivedClockData(ItemId.PCI_FREQUENCY_MONITOR, out m_DerivedPciClockSource, out m_DerivedPciClockRatio, out m_DerivedPciClockPrecision))
            {
                _AddDerivedItemDependency(ItemId.PCI_FREQUENCY_MONITOR, m_DerivedPciClockSource);
                m_OverridesDerived.Add(ItemId.PCI_FREQUENCY_MONITOR, ovHandlers);
            }

            // CPU_SPEED_MONITOR is registered only when both of its formula inputs exist, because
            // _CalculateDerivedValue reads both from the collected values; otherwise this device
            // adds no handler for it.
            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] &&
                m_ItemPresenceDictionary[ItemId.MAX_NON_TURBO_RATIO])
            {
                m_OverridesDerived.Add(ItemId.CPU_SPEED_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.CPU_SPEED_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
                _AddDerivedItemDependency(ItemId.CPU_SPEED_MONITOR, ItemId.MAX_NON_TURBO_RATIO);
            }

            // QPI_FREQUENCY_MONITOR needs the host clock and the QPI multiplier; its product is
            // later divided by 1000.
            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] &&
                m_ItemPresenceDictionary[ItemId.QPI_MULTIPLIER])
            {
                m_OverridesDerived.Add(ItemId.QPI_FREQUENCY_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.QPI_FREQUENCY_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
                _AddDerivedItemDependency(ItemId.QPI_FREQUENCY_MONITOR, ItemId.QPI_MULTIPLIER);
            }
            
            // UNCORE_SPEED_MONITOR needs the host clock and the uncore multiplier; unlike QPI, its
            // product is returned unscaled.
            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] &&
                m_ItemPresenceDictionary[ItemId.UNCORE_MULTIPLIER])
            {
                m_OverridesDerived.Add(ItemId.UNCORE_SPEED_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.UNCORE_SPEED_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
                _AddDerivedItemDependency(ItemId.UNCORE_SPEED_MONITOR, ItemId.UNCORE_MULTIPLIER);
            }

            // MAX_TURBO_SPEED_MONITOR requires cores 0 to 3; cores 4 and 5 are added as extra dependencies only
            // when both are present.
            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] &&
                m_ItemPresenceDictionary[ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO] &&
                m_ItemPresenceDictionary[ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO] &&
                m_ItemPresenceDictionary[ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO] &&
                m_ItemPresenceDictionary[ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO])
            {
                m_OverridesDerived.Add(ItemId.MAX_TURBO_SPEED_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO);
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO);
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO);
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO);
            }

            // This block only adds dependencies and never registers MAX_TURBO_SPEED_MONITOR itself. When cores 0
            // to 3 are absent, MAX_TURBO_SPEED_MONITOR still has no handler.
            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] &&
                m_ItemPresenceDictionary[ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO] &&
                m_ItemPresenceDictionary[ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO])
            {
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO);
                _AddDerivedItemDependency(ItemId.MAX_TURBO_SPEED_MONITOR, ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO);

            }

            // SYSTEM_BUS_SPEED_MONITOR is skipped on the PHI platform even when the host clock is
            // present. The platform is resolved through IoC at this point, so an
            // IPlatformDetection registration must exist before InitializeDerivedItems runs.
            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] && IoC.Resolve<IPlatformDetection>().GetPlatformType() != Platform.PHI)
            {
                m_OverridesDerived.Add(ItemId.SYSTEM_BUS_SPEED_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.SYSTEM_BUS_SPEED_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
            }

            // The three memory branches are tried in order and line up with the branches in
            // _CalculateDerivedValue. A present MEMORY_FREQUENCY takes precedence, and the host
            // and reference clocks are added as dependencies only if present. Otherwise the memory
            // multiplier is used, with or without the host clock. With neither MEMORY_FREQUENCY
            // nor MEMORY_MULTIPLIER, no memory monitor is registered.
            if (m_ItemPresenceDictionary[ItemId.MEMORY_FREQUENCY])
            {
                m_OverridesDerived.Add(ItemId.MEMORY_FREQUENCY_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.MEMORY_FREQUENCY_MONITOR, ItemId.MEMORY_FREQUENCY);

                if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY])
                {
                    _AddDerivedItemDependency(ItemId.MEMORY_FREQUENCY_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
                }
                if (m_ItemPresenceDictionary[ItemId.REFERENCE_FREQUENCY])
                {
                    _AddDerivedItemDependency(ItemId.MEMORY_FREQUENCY_MONITOR, ItemId.REFERENCE_FREQUENCY);
                }
            }
            else if (m_ItemPresenceDictionary[ItemId.MEMORY_MULTIPLIER] && m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY])
            {
                m_OverridesDerived.Add(ItemId.MEMORY_FREQUENCY_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.MEMORY_FREQUENCY_MONITOR, ItemId.HOST_CLOCK_FREQUENCY);
                _AddDerivedItemDependency(ItemId.MEMORY_FREQUENCY_MONITOR, ItemId.MEMORY_MULTIPLIER);
            }
            else if (m_ItemPresenceDictionary[ItemId.MEMORY_MULTIPLIER])
            {
                // With no host clock, the calculation uses a fixed clock constant, so
                // MEMORY_MULTIPLIER is the only dependency.
                m_OverridesDerived.Add(ItemId.MEMORY_FREQUENCY_MONITOR, ovHandlers);
                _AddDerivedItemDependency(ItemId.MEMORY_FREQUENCY_MONITOR, ItemId.MEMORY_MULTIPLIER);
            }

            // Logs every derived item with its dependency list, for example
            // "CPU_SPEED_MONITOR=(HOST_CLOCK_FREQUENCY, MAX_NON_TURBO_RATIO)".
            foreach (ItemId curId in m_ItemsToDerived.Keys)
            {
                // A fresh builder per derived item keeps each log entry to that item's own
                // dependency list.
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("(");

                int cnt = 0;
                foreach (ItemId id in m_ItemsToDerived[curId])
                {
                    // cnt lets the last entry close the list: with two dependencies, the first
                    // appends ", " and the second ")". An empty dependency list would leave only
                    // "(" in the log.
                    cnt++;
                    sb.AppendFormat("{0}{1}", id, (cnt == m_ItemsToDerived[curId].Count ? ")" : ", "));
                }

                ExceptionHandling.Log(EventLogEntryType.Information, string.Format("INIT DERIVED ITEMS: DERIVED_ITEM_MAPPINGS[{0}]={1}", curId, sb.ToString()), null);
            }

            //Finalize derived items / commands.
            _DefaultInit(true, false, true);

        }//InitializeDerivedItems


        #endregion Constructors

        #region Protected Methods


        /// <summary>
        /// Finalizes an outstanding derived monitor command by calculating its value
        /// from the values collected for its dependencies.
        /// </summary>
        /// <param name="CompletedItemIdAndEventId">Event ID and Item ID that we are tracking.</param>
        /// <param name="FinalizedReturnValue">Presentable value.</param>
        protected override void _DerivedMonitorFinalizeResult(CommandTrackingKey CompletedItemIdAndEventId, out IComparable FinalizedReturnValue)
        {
            // Collects each dependency's reported value keyed by its item id; Dictionary.Add
            // throws if two collected entries carry the same localItemId.
            IDictionary<ItemId, IComparable> tempList = new Dictionary<ItemId, IComparable>();

            for (int i = 0; i < m_DerivedMonitorReadCommandDictionary[CompletedItemIdAndEventId].eventIdItemIdValues.Count; i++)
            {
                tempList.Add(m_DerivedMonitorReadCommandDictionary[CompletedItemIdAndEventId].eventIdItemIdValues[i].localItemId,
                    m_DerivedMonitorReadCommandDictionary[CompletedItemIdAndEventId].eventIdItemIdValues[i].value);
            }

            // The original command message is looked up by the tracking key's event id and passed
            // along, so the calculation log can name the command type and event.
            FinalizedReturnValue = _CalculateDerivedValue(m_CommandMessageList[CompletedItemIdAndEventId.KeyEventId], CompletedItemIdAndEventId.KeyItemId, tempList);
        }  //_DerivedMonitorFinalizeResult method

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// _CalculateDerivedValue, 
        /// calculates the value of a derived clock item from the values of its dependencies.
        /// </summary>
        /// <param name="vdcmdproc">Command message that was used to request the Value (Monitor/Apply)</param>
        /// <param name="derivedItem">Derived ItemID</param>
        /// <param name="inputList">List of ItemId (Key) and Value (Value) Pairs to base our Virtual Device's response(s) off of.</param>
        /// <returns>IComparable (CMP) Return Object</returns>
        protected override IComparable _CalculateDerivedValue(IVirtualDeviceCommandProcessing vdcmdproc, ItemId derivedItem, IDictionary<ItemId, IComparable> inputList)
        {
            // Each case either assigns this or throws, and the catch below replaces any failure
            // with 0.
            IComparable returnValue = null;

            //needed for all cases
            float QPI_CLOCK = 0f;

            // Each of these is assigned only inside the case that uses it, and some hold other
            // quantities, such as HOST_CLOCK_FREQUENCY taking the rounded PCI result.
            float HOST_CLOCK_FREQUENCY, MAX_NON_TURBO_RATIO, REFERENCE_FREQUENCY, MEMORY_FREQUENCY, MEMORY_MULTIPLIER, QPI_MULTIPLIER, UNCORE_MULTIPLIER;

            StringBuilder SB = new StringBuilder();
            // Starts the log line; a null command is written as "null", so the calculation still
            // runs without one.
            SB.AppendFormat("CDV({0}, {1}, {2}) : Inputs=[ ", (vdcmdproc == null ? "null" : vdcmdproc.MessageCommandType.ToString()), (vdcmdproc == null ? "null" : vdcmdproc.IdOfEvent.ToString()), derivedItem);
            foreach (ItemId id in inputList.Keys)
            {
                SB.AppendFormat("({0},{1}) ", id, inputList[id]);
            }
            SB.AppendFormat("] := ");

            // Inputs arrive as IComparable and are unboxed with (float), which throws
            // InvalidCastException unless the stored object is a float. That, a missing input key
            // or an unknown derived item all end in the catch below.
            try
            {
                switch (derivedItem)
                {
                    case ItemId.CPU_SPEED_MONITOR:
                        {
                            // Example: host 100 and ratio 36 give 3600.
                            HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];
                            MAX_NON_TURBO_RATIO = (float)inputList[ItemId.MAX_NON_TURBO_RATIO];
                            QPI_CLOCK = HOST_CLOCK_FREQUENCY * MAX_NON_TURBO_RATIO;

                            returnValue = QPI_CLOCK;
                            SB.AppendFormat("{0} = HOST_CLOCK_FREQUENCY({1}) * MAX_NON_TURBO_RATIO({2})", returnValue, HOST_CLOCK_FREQUENCY, MAX_NON_TURBO_RATIO);
                        }
                        break;
                    case ItemId.MAX_TURBO_SPEED_MONITOR:
                        {
                            // Cores 4 and 5 are read only when they were registered as
                            // dependencies, as InitializeDerivedItems does when both are present.
                            float MAX_RATIO = (float)Math.Max((float)inputList[ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO], (float)inputList[ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO]);
                            // Running maximum over the core ratios: 40, 40, 39 and 38 leave 40,
                            // and with host 100 the result is 4000.
                            MAX_RATIO = (float)Math.Max((float)MAX_RATIO, (float)inputList[ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO]);
                            MAX_RATIO = (float)Math.Max((float)MAX_RATIO, (float)inputList[ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO]);
                            // Uses the same two presence flags that decided, in
                            // InitializeDerivedItems, whether these two values are collected at
                            // all.
                            if (m_ItemPresenceDictionary[ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO] && m_ItemPresenceDictionary[ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO])
                            {
                                MAX_RATIO = (float)Math.Max((float)MAX_RATIO, (float)inputList[ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO]);
                                MAX_RATIO = (float)Math.Max((float)MAX_RATIO, (float)inputList[ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO]);
                            }
                            HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];

                            returnValue = (float)MAX_RATIO * HOST_CLOCK_FREQUENCY;
                            SB.AppendFormat("{0} = HOST_CLOCK_FREQUENCY({1}) * MAX_RATIO({2})", returnValue, HOST_CLOCK_FREQUENCY, MAX_RATIO);
                        }
                        break;
                    case ItemId.SYSTEM_BUS_SPEED_MONITOR:
                        {
                            HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];

                            // A float times the int constant gives a float; host 100 gives 400.
                            returnValue = HOST_CLOCK_FREQUENCY * m_SystemBusSpeedMultiplicand;
                            SB.AppendFormat("{0} = HOST_CLOCK_FREQUENCY({1}) * SBS_MUL({2})", returnValue, HOST_CLOCK_FREQUENCY, m_SystemBusSpeedMultiplicand);
                        }
                        break;
                    case ItemId.MEMORY_FREQUENCY_MONITOR:
                        {
                            // Full formula when host, reference and memory frequency all exist:
                            // memory scaled by host over reference. Example: memory 1600, host 102
                            // and reference 100 give 1600 * 1.02 = 1632.
                            if (m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY] &&
                                m_ItemPresenceDictionary[ItemId.REFERENCE_FREQUENCY] &&
                                m_ItemPresenceDictionary[ItemId.MEMORY_FREQUENCY])
                            {
                                HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];
                                REFERENCE_FREQUENCY = (float)inputList[ItemId.REFERENCE_FREQUENCY];
                                // MAX_NON_TURBO_RATIO holds the host-to-reference ratio here, not
                                // the CPU ratio.
                                MAX_NON_TURBO_RATIO = HOST_CLOCK_FREQUENCY / REFERENCE_FREQUENCY;
                                MEMORY_FREQUENCY = (float)inputList[ItemId.MEMORY_FREQUENCY];
                                returnValue = MEMORY_FREQUENCY * MAX_NON_TURBO_RATIO;
                                SB.AppendFormat("{0} = MEMORY_FREQUENCY({1}) * HOST_CLOCK_FREQUENCY({2}) / REFERENCE_FREQUENCY({3})", returnValue, MEMORY_FREQUENCY, HOST_CLOCK_FREQUENCY, REFERENCE_FREQUENCY);
                            }
                            else if (!m_ItemPresenceDictionary[ItemId.MEMORY_FREQUENCY] && m_ItemPresenceDictionary[ItemId.MEMORY_MULTIPLIER] && m_ItemPresenceDictionary[ItemId.HOST_CLOCK_FREQUENCY])
                            {
                                MEMORY_MULTIPLIER = (float)inputList[ItemId.MEMORY_MULTIPLIER];
                                HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];
                                returnValue = QPI_CLOCK = HOST_CLOCK_FREQUENCY * MEMORY_MULTIPLIER;
                                SB.AppendFormat("{0} = HOST_CLOCK_FREQUENCY({1}) * MEMORY_MULTIPLIER({2})", returnValue, HOST_CLOCK_FREQUENCY, MEMORY_MULTIPLIER);
                            }
                            else if (!m_ItemPresenceDictionary[ItemId.MEMORY_FREQUENCY] && m_ItemPresenceDictionary[ItemId.MEMORY_MULTIPLIER])
                            {
                                // No host clock was registered as a dependency for this case, so a
                                // fixed constant is used as the clock; a multiplier of 8 gives
                                // about 1066.67.
                                HOST_CLOCK_FREQUENCY = 133.33333f; //Should be Measured value
                                MEMORY_MULTIPLIER = (float)inputList[ItemId.MEMORY_MULTIPLIER];
                                returnValue = QPI_CLOCK = HOST_CLOCK_FREQUENCY * MEMORY_MULTIPLIER;
                                SB.AppendFormat("{0} = BLMF_DEF_CLK({1}) * MEMORY_MULTIPLIER({2})", returnValue, HOST_CLOCK_FREQUENCY, MEMORY_MULTIPLIER);
                            }
                            else
                            {
                                // The memory frequency as read, when the host or reference clock
                                // is missing.
                                returnValue = (float)inputList[ItemId.MEMORY_FREQUENCY];
                                // Only the value is logged, since no formula applies.
                                SB.AppendFormat("{0}", returnValue);
                            }
                        }
                        break;
                    case ItemId.PCI_FREQUENCY_MONITOR:
                        {
                            // Example: source 100, ratio 0.333 and precision 1 give 33.3.
                            // Math.Round rounds midpoints to even, so 32.5 with precision 0 gives
                            // 32.
                            float _derived = m_DerivedPciClockRatio;
                            // The source item was added as this monitor's dependency, so its value
                            // is read from inputList under that id.
                            float _source = (float)inputList[m_DerivedPciClockSource];
                            float _value = _source * _derived;
                            HOST_CLOCK_FREQUENCY = (float)Math.Round((double)_value, m_DerivedPciClockPrecision);
                            returnValue = HOST_CLOCK_FREQUENCY;
                            SB.AppendFormat("{0}<-{1} = DER_PCI_CLK_SRC({2}) * DER_PCI_CLK_RATIO({3})", returnValue, _value, _source, _derived);
                        }
                        break;
                    case ItemId.QPI_FREQUENCY_MONITOR:
                        {
                            HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];
                            QPI_MULTIPLIER = (float)inputList[ItemId.QPI_MULTIPLIER];
                            QPI_CLOCK = HOST_CLOCK_FREQUENCY * QPI_MULTIPLIER;
                            // Only this case converts MHz to GHz: host 100 times multiplier 64 is
                            // 6400, returned as 6.4, and the log shows both numbers.
                            returnValue = QPI_CLOCK / Mhz2GhzRatio;
                            SB.AppendFormat("{0}<-{1} = HOST_CLOCK_FREQUENCY({2}) * QPI_MULTIPLIER({3})", returnValue, QPI_CLOCK, HOST_CLOCK_FREQUENCY, QPI_MULTIPLIER);
                        }
                        break;
                    case ItemId.UNCORE_SPEED_MONITOR:
                        {
                            HOST_CLOCK_FREQUENCY = (float)inputList[ItemId.HOST_CLOCK_FREQUENCY];
                            UNCORE_MULTIPLIER = (float)inputList[ItemId.UNCORE_MULTIPLIER];
                            // Example: 100 * 30 = 3000, left in the same unit as the inputs.
                            QPI_CLOCK = HOST_CLOCK_FREQUENCY * UNCORE_MULTIPLIER;
                            returnValue = QPI_CLOCK;
                            SB.AppendFormat("{0} = HOST_CLOCK_FREQUENCY({1}) * UNCORE_MULTIPLIER({2})", returnValue, HOST_CLOCK_FREQUENCY, UNCORE_MULTIPLIER);
                        }
                        break;
                    default:
                        // Unknown derived items throw here and come back from the catch as 0, with
                        // an error log, instead of propagating.
                        throw new VirtualDeviceException("No matching derived monitor command found");
                }

                // The information log is written only when a case completed; failures are logged
                // at Error level below instead.
                ExceptionHandling.Log(EventLogEntryType.Information, SB.ToString(), null);
            }
            catch (Exception e)
            {
                SB.AppendFormat("Error calculating derived value!");
                // Appends the current call stack, since the caught exception's own trace covers
                // only the frames from the throw to this catch, not the callers that triggered the
                // calculation.
                SB.AppendFormat("\r\nCalling StackTrace: {0}", new StackTrace());

                ExceptionHandling.Log(EventLogEntryType.Error, Properties.Resources.UnhandledException + ": " + SB.ToString(), e, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                // The result becomes a boxed int 0, not a float, so callers get 0 instead of an
                // exception.
                returnValue = 0;
            }

            return returnValue;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the message is not a VirtualDeviceApplyCommand.
        /// For the three clock items it picks step information and hands the command to
        /// _ProcessApplySteppedItem; REFERENCE_FREQUENCY and any other id throw before any stepping
        /// happens.
        /// </summary>
        protected void _ProcessApplyClockItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            VirtualDeviceApplyCommand curCmd = (VirtualDeviceApplyCommand)cmdMsg;               

            IComparable stepInfo;
            switch (curCmd.IdOfItem)
            {
                case ItemId.HOST_CLOCK_FREQUENCY:
                case ItemId.UNCORE_FREQUENCY:
                case ItemId.CPU_FREQUENCY:
                    {
                        float valueOfInterruption = 3f;     // CPU stepping to be 3x
                        // Boxed as a float into the IComparable passed to
                        // _ProcessApplySteppedItem.
                        stepInfo = valueOfInterruption;
                        break;
                    }
                /* REFERENCE_FREQUENCY is not applicable for apply */
                case ItemId.REFERENCE_FREQUENCY:
                default:
                    // The message carries the item id, so the log shows which item was rejected.
                    throw new VirtualDeviceException("Unknown ItemId is requesting to be stepped during Apply processing: " + curCmd.IdOfItem);
            }
            // Reached only for HOST_CLOCK_FREQUENCY, UNCORE_FREQUENCY and CPU_FREQUENCY, since
            // every other id throws above.
            _ProcessApplySteppedItem(cmdMsg, stepInfo);
        }

        #endregion Private Methods
    }//VirtualClockDevice class  
}//Intel.PerfTune.VirtualDevices namespace
