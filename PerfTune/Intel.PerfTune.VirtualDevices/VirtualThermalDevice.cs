/*
 * Routes thermal item ids to device detection through one shared handler set covering float, bool,
 * ushort fan speed and Tcm reads. The constructor registers four id ranges by incrementing the
 * ItemId enum from each START to its END inclusive, plus THERMAL_MODE. Every enum value inside a
 * range is therefore registered, even one without a name. No apply handler and no derived items
 * are set up here.
 */
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.VirtualDevices.Properties;
using Intel.Utilities;
using ItemId = Intel.PerfTune.CommonDefs.ItemId;
using Microsoft.Win32;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// VirtualThermalDevice Class
    /// </summary>
    internal class VirtualThermalDevice : DefaultVirtualDeviceImpl
    {
         #region Constructors

        /// <summary>
        /// VirtualThermalDevice constructor.
        /// </summary>
        public VirtualThermalDevice(HardwareCommandProcessor hwCommandProcessor, VirtualDeviceCommandProcessor vdCommandProcessor)
            : base(hwCommandProcessor, vdCommandProcessor)
        {
            // One handler object is shared by all registrations, so a change to it applies to
            // every thermal id.
            OverrideHandlers ovHandlers;

            ovHandlers = new OverrideHandlers();

            //Add Override handlers for monitored items
            ovHandlers.GetItemDataFloat = m_DeviceDetection.GetThermalFloat;
            // Fan speeds are read through their own ushort getter.
            ovHandlers.GetItemDataUShort = m_DeviceDetection.GetThermalDataFanSpeed;
            ovHandlers.GetItemDataBool = m_DeviceDetection.GetThermalBool;
            ovHandlers.GetItemDataTcm = m_DeviceDetection.GetThermalTcm;


            //102-141
            for (ItemId id = ItemId.RESERVED_ITEM_FANCONTROLLER_START; id <= ItemId.RESERVED_ITEM_FANCONTROLLER_END; id++)
                m_Overrides.Add(id, ovHandlers);

            //142-192
            for (ItemId id = ItemId.RESERVED_ITEM_TEMP_START; id <= ItemId.RESERVED_ITEM_TEMP_END; id++)
                m_Overrides.Add(id, ovHandlers);

            //101
            m_Overrides.Add(ItemId.THERMAL_MODE, ovHandlers);

            //203-216
            for (ItemId id = ItemId.RESERVED_MONITOR_FAN_SPEED_START; id <= ItemId.RESERVED_MONITOR_FAN_SPEED_END; id++)
                m_Overrides.Add(id, ovHandlers);
            
            //217-281
            for (ItemId id = ItemId.RESERVED_MONITOR_TEMPERATURE_START; id <= ItemId.RESERVED_MONITOR_TEMPERATURE_END; id++)
                m_Overrides.Add(id, ovHandlers);

            // Runs after every range and THERMAL_MODE have been added, passing (true, false,
            // false).
            _DefaultInit(true, false, false);
        }

        /// <summary>
        /// InitializeDerivedItems override : here to enable correct testing, this one should be empty.
        /// </summary>
        public override void InitializeDerivedItems()
        {
            
        }//InitializeDerivedItems

        #endregion Constructors
    }//VirtualThermalDevice class
}//Intel.PerfTune.VirtualDevices namespace
