/*
 * Holds a numeric setting whose values lie between a minimum and a maximum, and a float setting
 * read from a Heceta chip over SMBus. NumericRangeData adds Minimum and Maximum to the base item
 * data. Each has its own change events, handled the same way as Value: the new value is compared
 * and stored under the shared m_Lock, then the typed event and the untyped interface event are
 * raised outside the lock. HecetaDataContinuousNumeric fixes the mode to Deferred and rejects
 * values outside the range. It also maps its item id to one SMBus byte-read message, and the byte
 * that GetValueFromData unboxes matches that single byte read.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.CommonDefs;
using Intel.GenericParameters.ReadOnly;
using Intel.Utilities;
using Intel.GenericParameters.Input;

namespace Intel.PerfTune.DeviceData
{
    abstract internal class NumericRangeData<T> : BaseItemData<T>,
        IInitializedContinuousSetting<T> where T : struct, IComparable
    {
        #region 

        /// <summary>
        /// Always passes Continuous to the base constructor, which throws ArgumentException when
        /// mode is Delayed because that mode demands Discrete; Deferred and Immediate are accepted.
        /// </summary>
        public NumericRangeData(T min, T max, ItemId item_id, bool value_writable, bool reboot_required,
            SettingModes mode)
            : base(item_id, value_writable, reboot_required, mode, ParameterConstraintTypes.Continuous)
        {
            this.m_Minimum = min;
            this.m_Maximum = max;
        }
        
        /// <summary>
        /// Leaves m_Minimum and m_Maximum at default(T), for example 0 for float, until a subclass
        /// assigns them; assigning the fields directly raises no change events.
        /// </summary>
        protected NumericRangeData(ItemId item_id, bool value_writable, bool reboot_required,
            SettingModes mode) :
            base(item_id, value_writable, reboot_required, mode, ParameterConstraintTypes.Continuous)
        {
        }
        #endregion

        #region 
        /// <summary>
        /// current minimum value
        /// </summary>
        public T Minimum
        {
            get
            {
                return m_Minimum;
            }
            set
            {
                // Setting a value equal to the current minimum (CompareTo returns 0) stores
                // nothing and raises no event; the flag carries the decision out of the lock so
                // handlers run without m_Lock held.
                bool raise_event = false;
                lock (m_Lock)
                {
                    if (value.CompareTo(m_Minimum) != 0)
                    {
                        m_Minimum = value;
                        raise_event = true;
                    }
                }
                // The typed event is raised before the untyped one, and both receive the new value
                // rather than the old one.
                if (raise_event && OnMinimumChanged != null)
                {
                    OnMinimumChanged((IParameterReaderContinuousNumeric<T>)this, value);
                }
                if (raise_event && m_EventOnMinimumChanged != null)
                {
                    m_EventOnMinimumChanged((IParameterReaderContinuousNumeric)this, value);
                }
            }
        }
        protected T m_Minimum;
        /// <summary>
        /// current maximum value
        /// </summary>
        public T Maximum
        {
            get
            {
                return m_Maximum;
            }
            set
            {
                // Mirrors the Minimum setter: an unchanged value raises nothing, otherwise the
                // field is stored under m_Lock and the two Maximum events fire afterwards in the
                // same order.
                bool raise_event = false;
                lock (m_Lock)
                {
                    if (value.CompareTo(m_Maximum) != 0)
                    {
                        m_Maximum = value;
                        raise_event = true;
                    }
                }
                if (raise_event && OnMaximumChanged != null)
                {
                    OnMaximumChanged((IParameterReaderContinuousNumeric<T>)this, value);
                }
                if (raise_event && m_EventOnMaximumChanged != null)
                {
                    m_EventOnMaximumChanged((IParameterReaderContinuousNumeric)this, value);
                }
            }
        }
        protected T m_Maximum;

        #endregion

        #region IInitializedContinuousSetting Members
        /// <summary>
        /// current minimum value
        /// </summary>
        IComparable IInitializedContinuousSetting.Minimum
        {
            // Reads the field directly, giving the same result as
            // IParameterReaderContinuousNumeric.Minimum because Minimum is not virtual and its
            // getter returns m_Minimum.
            get { return m_Minimum; }
        }
        /// <summary>
        /// current maximum value
        /// </summary>
        IComparable IInitializedContinuousSetting.Maximum
        {
            get { return m_Maximum; }
        }
        #endregion

        #region IParameterReaderContinuousNumeric Members
        /// <summary>
        /// current minimum value
        /// </summary>
        IComparable IParameterReaderContinuousNumeric.Minimum
        {
            get { return Minimum; }
        }
        /// <summary>
        /// current maximum value
        /// </summary>
        IComparable IParameterReaderContinuousNumeric.Maximum
        {
            get { return Maximum; }
        }

        /// <summary>
        /// event triggered when Minimum changes
        /// </summary>
        private event DelegatePropertyChanged<IParameterReaderContinuousNumeric,
            IComparable> m_EventOnMinimumChanged;
        /// <summary>
        /// Handlers added through the untyped interface go to the private m_EventOnMinimumChanged,
        /// separate from the public OnMinimumChanged; the Minimum setter raises both.
        /// </summary>
        event DelegatePropertyChanged<IParameterReaderContinuousNumeric, IComparable> IParameterReaderContinuousNumeric.OnMinimumChanged
        {
            add
            {
                m_EventOnMinimumChanged += value;
            }
            remove
            {
                m_EventOnMinimumChanged -= value;
            }
        }

        /// <summary>
        /// event triggered when Maximum changes
        /// </summary>
        private event DelegatePropertyChanged<IParameterReaderContinuousNumeric,
            IComparable> m_EventOnMaximumChanged;
        event DelegatePropertyChanged<IParameterReaderContinuousNumeric, IComparable> IParameterReaderContinuousNumeric.OnMaximumChanged
        {
            add
            {
                m_EventOnMaximumChanged += value;
            }
            remove
            {
                m_EventOnMaximumChanged -= value;
            }
        }
        /// <summary>
        /// event triggered when Minimum changes
        /// </summary>
        public event DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>,
            T> OnMinimumChanged;
        /// <summary>
        /// event triggered when Maximum changes
        /// </summary>
        public event DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>,
            T> OnMaximumChanged;
        #endregion
        
    }

    /// <summary>
    /// The Heceta got a new data class because the original class sends SMBus messages
    /// that do not confrom to the ConfigSpace standard
    /// </summary>
    internal class HecetaDataContinuousNumeric : NumericRangeData<float>, IInitializedSettingDeferred
    {
        /// <summary>
        /// Sets the range fields directly after the protected base constructor, so construction
        /// raises no Minimum or Maximum events; Deferred mode passes the base check because the
        /// constraint is Continuous.
        /// </summary>
        public HecetaDataContinuousNumeric(float min, float max, ItemId item_id, bool value_writable,
            bool reboot_required) 
                : base(item_id, value_writable, reboot_required, SettingModes.Deferred)
        {
            this.m_Minimum = min;
            this.m_Maximum = max;
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            // No initialization commands are produced; callers get an empty list, not null.
            return new List<IHardwareCommandMessage>();
        }

        public override float Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Bounds are inclusive: with Minimum 20 and Maximum 80, 80 is accepted and 80.5
                // throws before the base setter stores anything or raises events.
                if (value < Minimum || value > Maximum)
                {
                    throw new InvalidOperationException("Value set is outside of the range of acceptable values");
                }
                base.Value = value;
            }
        }
        /// <summary>
        /// Heceta does not use WORD-sized registers
        /// </summary>
        /// <param name="hwResponse"></param>
        /// <param name="exceptionContext"></param>
        /// <returns></returns>
        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            byte dest;
            byte fan_loc;
            // Each branch below picks a register address dest from the item id, and the method
            // returns a list holding exactly one byte-read message; an id outside every range
            // throws instead.
            List<IHardwareCommandMessage> ret = new List<IHardwareCommandMessage>();
            if (IdOfItem >= ItemId.FANCONTROLLER_00_DC_MANUAL
                && IdOfItem <= ItemId.FANCONTROLLER_03_DC_MANUAL)
            {
                // FANCONTROLLER_00_DC_MANUAL itself gives -1, which the byte cast turns into 255
                // and the check below rejects; the id one past it gives index 0 and reads
                // Fan1AMCControlRegister.
                fan_loc = (byte)(IdOfItem - ItemId.FANCONTROLLER_00_DC_MANUAL - 1); // 0, then 1, then 2 (index into array)
                if (fan_loc >= 3)
                    throw new Exception("Invalid Fan Controller");
                dest = (byte)((byte)Fans.HecetaSmbusRegisters.Fan1AMCControlRegister + fan_loc);
            }
            else if (IdOfItem >= ItemId.FANCONTROLLER_00_DC_MIN
                && IdOfItem <= ItemId.FANCONTROLLER_03_DC_MIN)
            {
                fan_loc = (byte)(IdOfItem - ItemId.FANCONTROLLER_00_DC_MIN - 1); // 0, then 1, then 2 (index into array)
                if (fan_loc >= 3)
                    throw new Exception("Invalid Fan Controller");
                // Same indexing as the manual range with 100 as the base address, so index 2 reads
                // register 102.
                dest = (byte)(100 + fan_loc);
            }
            else if (IdOfItem >= ItemId.FANCONTROLLER_00_DC_MAX
                && IdOfItem <= ItemId.FANCONTROLLER_03_DC_MAX)
            {
                fan_loc = (byte)(IdOfItem - ItemId.FANCONTROLLER_00_DC_MAX - 1); // 0, then 1, then 2 (index into array)
                if (fan_loc >= 3)
                    throw new Exception("Invalid Fan Controller");
                // Same indexing again with base 56, so index 1 reads register 57.
                dest = (byte)(56 + fan_loc);
            }
            else if (IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN
                && IdOfItem <= ItemId.TEMP_GPU_HCTA_MIN)
            {
                // loc1 is the offset from the first HCTA_MIN id and indexes the usage-to-zone
                // table; zones 1 to 4 become 0 to 3, zone 0 wraps to 255, and both that and any
                // zone above 4 fail the check.
                byte loc1 = (byte)(IdOfItem - ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN);
                fan_loc = (byte)(Thermals.HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[loc1] - 1);
                // Zone 4 reads the fixed address 59; zones 1 to 3 read 103 plus the index, so zone
                // 2 gives 104.
                if (fan_loc >= 4)
                    throw new Exception("Invalid Zone Index");
                // _Sec temperatures do not have continuous register space.  Pick the base address of _Sec temperature registers
                if (Thermals.HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[loc1] == 4)
                    dest = 59;
                else
                    dest = (byte)(103 + fan_loc);
            }
            else if (IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_ALLON
                && IdOfItem <= ItemId.TEMP_GPU_ALLON)
            {
                // Same scheme for the ALLON range with offsets from TEMP_UNKNOWN_OTHER_ALLON: zone
                // 4 reads the fixed address 61, zones 1 to 3 read 106 plus the index, so zone 3
                // gives 108.
                byte loc1 = (byte)(IdOfItem - ItemId.TEMP_UNKNOWN_OTHER_ALLON);
                fan_loc = (byte)(Thermals.HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[loc1] - 1);
                if (fan_loc >= 4)
                    throw new Exception("Invalid Zone Index");
                // _Sec temperatures do not have continuous register space.  Pick the base address of _Sec temperature registers
                if (Thermals.HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[loc1] == 4)
                    dest = 61;
                else
                    dest = (byte)(106 + fan_loc);
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem.ToString());
            }
            // hwResponse and exceptionContext are handed unchanged to the single read message.
            ret.Add(new SmbusByteReadCommandMessage(Thermals.HecetaInfo.TheHecetaSmbusAddress,
                dest, hwResponse, exceptionContext));
            return ret;
        }

        public override float
 GetValueFromData(object hardwareData)
        {
            // hardwareData must be a boxed byte, because every branch unboxes it with a byte cast;
            // any other boxed type, even an int, throws InvalidCastException.
            float ret;
            if (IdOfItem >= ItemId.FANCONTROLLER_00_DC_MANUAL
                && IdOfItem <= ItemId.FANCONTROLLER_03_DC_MANUAL)
            {
                ret = Thermals.HecetaInfo.ConvertByteToFloat((byte)hardwareData);
            }
            else if ((IdOfItem >= ItemId.FANCONTROLLER_00_DC_MIN
                && IdOfItem <= ItemId.FANCONTROLLER_03_DC_MIN)
                ||(IdOfItem >= ItemId.FANCONTROLLER_00_DC_MAX
                && IdOfItem <= ItemId.FANCONTROLLER_03_DC_MAX))
            {
                // DC_MIN and DC_MAX ids share the same byte conversion as the manual ids; only the
                // register address differs between them.
                ret = Thermals.HecetaInfo.ConvertByteToFloat((byte)hardwareData);
            }
            else if (IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN
                && IdOfItem <= ItemId.TEMP_GPU_HCTA_MIN
                || IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_ALLON
                && IdOfItem <= ItemId.TEMP_GPU_ALLON)
            {
                // The flag is true only for the CPU core and CPU die ids of either range, so only
                // those four ids pass true as the second argument.
                ret = Thermals.HecetaInfo.ConvertTemperatureByteToFloat((byte)hardwareData,
                    (IdOfItem == ItemId.TEMP_CPU_CORE_HCTA_MIN
                    || IdOfItem == ItemId.TEMP_CPU_DIE_HCTA_MIN
                    || IdOfItem == ItemId.TEMP_CPU_CORE_ALLON
                    || IdOfItem == ItemId.TEMP_CPU_DIE_ALLON));
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem.ToString());
            }
            return ret;
        }

        public override object Clone()
        {
            // The copy keeps range, id, writability and the reboot flag and is Deferred again; the
            // current value, system default, value on boot and the commit and apply flags start at
            // their defaults.
            HecetaDataContinuousNumeric ret = new HecetaDataContinuousNumeric(Minimum, 
                Maximum, IdOfItem, IsValueWritable, IsRebootRequired);
            return ret;
        }
    }
}
