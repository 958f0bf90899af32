/*
 * Routes a fixed list of BIOS-related item ids to device detection's GetBiosData for float, int
 * and bool reads. The constructor builds one OverrideHandlers and points its three getters at
 * GetBiosData. It registers that same object for every listed item in m_Overrides and only then
 * calls _DefaultInit. No apply handler is set for these items, and InitializeDerivedItems is
 * empty, so this device contributes no derived items.
 */
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.VirtualDevices.Properties;
using Intel.Utilities;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// VirtualBiosDevice Class
    /// </summary>
    internal class VirtualBiosDevice : DefaultVirtualDeviceImpl
    {
        #region Constructors
        /// <summary>
        /// VirtualBiosDevice constructor.
        /// </summary>
        public VirtualBiosDevice(HardwareCommandProcessor hwCommandProcessor, VirtualDeviceCommandProcessor vdCommandProcessor)
            : base(hwCommandProcessor, vdCommandProcessor)
        {

            // One handler object is created here and shared by every registration below, so any
            // delegate changed on it afterwards would change the behavior of all these items at
            // once.
            OverrideHandlers ovHandlers;

            ovHandlers = new OverrideHandlers();

            //Add Override handlers
            ovHandlers.GetItemDataFloat = m_DeviceDetection.GetBiosData;
            // GetBiosData is assigned to three different delegate types; for each assignment, C#
            // method group conversion binds the GetBiosData overload whose signature matches that
            // delegate.
            ovHandlers.GetItemDataInt = m_DeviceDetection.GetBiosData;
            ovHandlers.GetItemDataBool = m_DeviceDetection.GetBiosData;

            // The clock device also registers CPU_FREQUENCY, UNCORE_FREQUENCY and
            // HOST_CLOCK_FREQUENCY, with GetClockData and an apply handler; here the same ids get
            // only the three BIOS getters and no ProcessApply.
            m_Overrides.Add(ItemId.CPU_FREQUENCY, ovHandlers);
            
            m_Overrides.Add(ItemId.UNCORE_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.HOST_CLOCK_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.TURBO_MODE_ENABLE, ovHandlers);

            m_Overrides.Add(ItemId.LLC_DEMOTION_SPECIAL, ovHandlers);

            m_Overrides.Add(ItemId.LLC_DEMOTION, ovHandlers);

            m_Overrides.Add(ItemId.WINDOW_SIZE, ovHandlers);

            m_Overrides.Add(ItemId.MAX_NON_TURBO_RATIO, ovHandlers);

            m_Overrides.Add(ItemId.MON_ACTIVE_STATE, ovHandlers);

            m_Overrides.Add(ItemId.MON_ACTIVE_PERF_STATE, ovHandlers);

            m_Overrides.Add(ItemId.MON_ACTIVE_PERF_STATUS, ovHandlers);

            m_Overrides.Add(ItemId.PCI_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.CORE_COUNT, ovHandlers);

            m_Overrides.Add(ItemId.RATIO_LIMIT_1C, ovHandlers);

            m_Overrides.Add(ItemId.RATIO_LIMIT_2C, ovHandlers);

            m_Overrides.Add(ItemId.REFERENCE_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.MEMORY_FREQUENCY, ovHandlers);

            m_Overrides.Add(ItemId.RATIO_LIMIT_5C, ovHandlers);

            m_Overrides.Add(ItemId.RATIO_LIMIT_6C, ovHandlers);

            m_Overrides.Add(ItemId.RATIO_LIMIT_7C, ovHandlers);

            m_Overrides.Add(ItemId.RATIO_LIMIT_8C, ovHandlers);

            m_Overrides.Add(ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO, ovHandlers);

            m_Overrides.Add(ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO, ovHandlers);
            
            m_Overrides.Add(ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO, ovHandlers);

            m_Overrides.Add(ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO, ovHandlers);

            m_Overrides.Add(ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO, ovHandlers);

            m_Overrides.Add(ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO, ovHandlers);
            
            m_Overrides.Add(ItemId.MEMORY_MULTIPLIER, ovHandlers);

            m_Overrides.Add(ItemId.CUSTOMER_POWER_LIMIT_3, ovHandlers);

            m_Overrides.Add(ItemId.CUSTOMER_POWER_LIMIT_4, ovHandlers);

            m_Overrides.Add(ItemId.CUSTOMER_POWER_LIMIT_5, ovHandlers);

            m_Overrides.Add(ItemId.VOLTAGE_GUARD_BAND_5CONTROL,ovHandlers);

            m_Overrides.Add(ItemId.QPI_MULTIPLIER,ovHandlers);

            m_Overrides.Add(ItemId.UNCORE_MULTIPLIER,ovHandlers);

            m_Overrides.Add(ItemId.VOLTAGE_GUARD_BAND_11CONTROL,ovHandlers);

            m_Overrides.Add(ItemId.VOLTAGE_GUARD_BAND_12CONTROL,ovHandlers);

            m_Overrides.Add(ItemId.VR_TDC_CURRENT_LIMIT_1_POWER_CONTROL,ovHandlers);
            
            m_Overrides.Add(ItemId.VR_TDC_CURRENT_LIMIT_2_POWER_CONTROL,ovHandlers);

            m_Overrides.Add(ItemId.VR_TDC_CURRENT_MAX_POWER_CONTROL,ovHandlers);
            
            m_Overrides.Add(ItemId.CONSTANT_CURRENT_POWER_CONTROL,ovHandlers);

            m_Overrides.Add(ItemId.VR_PEAK_POWER_CONTROL,ovHandlers);

            m_Overrides.Add(ItemId.OOB_CTL_MEMHOT_THROTTLING,ovHandlers);

            m_Overrides.Add(ItemId.LOCK_TEMP,ovHandlers);

            // Called after every registration above. Its arguments (true, true, false) differ from
            // the thermal device's (true, false, false) and from both of the clock device's calls,
            // so they are a per-device choice rather than a shared default.
            _DefaultInit(true, true, false);

        }

        /// <summary>
        /// InitializeDerivedItems override : here to enable correct testing, this one should be empty.
        /// </summary>
        public override void InitializeDerivedItems()
        {
            
        }//InitializeDerivedItems

        #endregion Constructors
    }//VirtualBiosDevice class
}//Intel.PerfTune.VirtualDevices namespace
