using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Virtual device for voltage items; it routes reads and applies for every listed voltage item
    /// to voltage-specific handlers.
    /// </summary>
    internal class VirtualVoltageDevice : DefaultVirtualDeviceImpl
    {
        public
        VirtualVoltageDevice(HardwareCommandProcessor hwCommandProcessor, VirtualDeviceCommandProcessor vdCommandProcessor)
                : base(hwCommandProcessor, vdCommandProcessor)
        {
            // One shared override instance serves every voltage item, so changing a handler here
            // changes it for all of them.
            OverrideHandlers override_ = new OverrideHandlers();

            // replace the GetItemDataFloat method of the inherited class with this derived
            //  class's instance function
            override_.GetItemDataFloat = m_DeviceDetection.GetVoltageData;

            // we also have to overrride the _ProcessApplyItem call
            override_.ProcessApply = _ProcessApplyVoltageItem;

            // Adding a key twice would throw, so each voltage item must appear only once across
            // these lines and the loop below.
            m_Overrides.Add(ItemId.CPU_VOLTAGE, override_);
            m_Overrides.Add(ItemId.FSB_VOLTAGE, override_);
            m_Overrides.Add(ItemId.MCH_VOLTAGE, override_);
            m_Overrides.Add(ItemId.ICH_VOLTAGE, override_);
            m_Overrides.Add(ItemId.PCH_VOLTAGE, override_);
            m_Overrides.Add(ItemId.MEMORY_VOLTAGE, override_);
            m_Overrides.Add(ItemId.IOH_VOLTAGE, override_);
            m_Overrides.Add(ItemId.UNCORE_VOLTAGE, override_);
            m_Overrides.Add(ItemId.QPI_VOLTAGE, override_);
            
            // at this time we've only defined one core (as opposed to the available QPI links)
            for (ItemId id = ItemId.PntCore0Voltage; id <= ItemId.PntCore0NehAndQPIVoltage; id++)
            {
                // The loop relies on the core-0 voltage items being contiguous in the enum from
                // PntCore0Voltage through PntCore0NehAndQPIVoltage; inserting an unrelated value
                // between them would register it too.
                m_Overrides.Add(id, override_);
            }

            // the voltage monitors, read through the same GetVoltageData
            for (ItemId id = ItemId.RESERVED_MONITOR_VOLT_START; id <= ItemId.RESERVED_MONITOR_VOLT_END; id++)
            {
                m_Overrides.Add(id, override_);
            }

            // Initialization runs after the overrides are registered, so it can see them.
            _DefaultInit(true, false, false);
        }

        // placeholder
        public override void InitializeDerivedItems() { }

        // support for apply routine
        protected void _ProcessApplyVoltageItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            // Every supported voltage item uses a fixed step of 0.2 here regardless of the value
            // requested.
            float oValueToUse;
            System.IComparable oValue;
            // The cast throws if a non-apply command is routed here; only apply commands should be
            // sent to this handler.
            VirtualDeviceApplyCommand oApply = (VirtualDeviceApplyCommand) cmdMsg;
            
            switch (oApply.IdOfItem)
            {
                // only support the 0.2 supplied as optional setting
                //  in the config file at this time
                case ItemId.CPU_VOLTAGE:
                case ItemId.FSB_VOLTAGE:
                case ItemId.MCH_VOLTAGE:
                case ItemId.ICH_VOLTAGE:
                case ItemId.PCH_VOLTAGE:
                case ItemId.MEMORY_VOLTAGE:
                case ItemId.IOH_VOLTAGE:
                case ItemId.UNCORE_VOLTAGE:
                case ItemId.QPI_VOLTAGE:
                    // only support the 0.2 supplied as optional setting in the config file at this time
                    oValueToUse = 0.2f;     
                    oValue = (System.IComparable)oValueToUse;
                    break;
                // The core-0 items registered in the constructor fall through to here and throw if
                // an apply reaches them.
                default:
                    // Reaching this means an item was routed to the voltage apply handler without
                    // a step defined for it.
                    throw new VirtualDeviceException("Unknown ItemId is requesting to be stepped during Apply processing: " + oApply.IdOfItem.ToString());
            }
            // Add it
            _ProcessApplySteppedItem(cmdMsg, oValue);
        }

        
        
    }
}
