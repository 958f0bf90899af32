using System;
using System.Collections.Generic;
using System.Linq;
using Intel.GenericParameters.ReadOnly;
using Intel.GenericParameters.Input;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;


namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// Base class that does most of the Item data
    /// </summary>
    public abstract class BaseItemData<T> : 
        IItemData<T>, IInitializedSetting<T> where T : struct, IComparable
    {
        /// <summary>
        /// Constructor for enforcing settiongs
        /// </summary>
        /// <param name="item_id"></param>
        /// <param name="value_writable"></param>
        /// <param name="reboot_required"></param>
        /// <param name="mode"></param>
        /// <param name="constraint_types"></param>
        public BaseItemData(ItemId item_id, bool value_writable, bool reboot_required,
            SettingModes mode, ParameterConstraintTypes constraint_types)
        {
            // Deferred items must be Continuous and Delayed items must be Discrete; the
            // constructor throws ArgumentException before any field is set. Immediate and any
            // other mode accept every constraint type.
            switch (mode)
            {
                case SettingModes.Deferred:
                    if (constraint_types != ParameterConstraintTypes.Continuous)
                        throw new ArgumentException("constraint_type must be " + 
                            ParameterConstraintTypes.Continuous.ToString());
                    break;
                case SettingModes.Delayed:
                    if (constraint_types != ParameterConstraintTypes.Discrete)
                        throw new ArgumentException("constraint_type must be " + 
                            ParameterConstraintTypes.Discrete.ToString());
                    break;
                case SettingModes.Immediate:
                default:
                    break;
            }

            m_ItemId = item_id;
            m_IsValueWritable = value_writable;
            m_IsRebootRequired = reboot_required;
            m_Mode = mode;
            m_Constraint = constraint_types;
            // A null default makes SystemDefaultValue return null until a caller sets it.
            // m_ValueOnBoot starts out null in the same way.
            this.m_SystemDefaultValue = null;
        }
        protected ItemId m_ItemId;

        // info for IParameterReader<T>
        protected ParameterConstraintTypes m_Constraint;
        protected T m_CurrentValue;

        // info for IParameterReader
        protected bool m_IsValueWritable;

        // info for IInitializedSetting
        protected bool m_IsRebootRequired;
        
        /// <summary>
        /// current value cached
        /// </summary>
        public virtual T Value
        {
            get
            {
                return m_CurrentValue;
            }
            set
            {
                // The value is compared and stored under m_Lock, but both events fire after the
                // lock is released. A handler that reads or sets this item therefore runs without
                // holding the lock.
                bool raise_event = false;
                lock (m_Lock)
                {
                    // CompareTo equality suppresses events, so setting the current value again
                    // notifies no one.
                    if (value.CompareTo(m_CurrentValue) != 0)
                    {
                        m_CurrentValue = value;
                        raise_event = true;
                    }
                }
                // The typed and untyped events both fire, in this order, with the same new value.
                // Subscribers through either interface see every change.
                if (raise_event && OnValueChanged != null)
                {
                    OnValueChanged((IParameterReader<T>)this, value);
                }
                if (raise_event && m_EventOnValueChanged != null)
                {
                    m_EventOnValueChanged((IParameterReader)this, value);
                }
            }
        }
        /// <summary>
        /// Hardware data can be read and set
        /// </summary>
        public bool IsValueWritable { get { return m_IsValueWritable; } }

        /// <summary>
        /// not supported; IsValueWritable cannot change
        /// </summary>
        event DelegatePropertyChanged<IParameterInput, bool> IParameterInput.OnIsValueWritableChanged
        {
            add
            {
                // The writable flag is fixed at construction, so subscribing or unsubscribing
                // through this interface always throws.
                throw new Exception("This method is intentionally not implemented. IsValueWritable cannot change.");
            }
            remove
            {
                throw new Exception("This method is intentionally not implemented. IsValueWritable cannot change.");
            }
        }

        /// <summary>
        /// IParameterInput says: "For setting value"
        /// </summary>
        IComparable IParameterInput.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // An unboxing cast, not a conversion: the boxed value must already be exactly T.
                // For example, a boxed int assigned to a float item throws InvalidCastException.
                Value = (T)value;
            }
        }
        /// <summary>
        /// gets the data type that this can hold
        /// </summary>
        Type IParameterReader.DataType { get { return typeof(T); } }

        /// <summary>
        /// what kind of constraint this has
        /// </summary>
        public ParameterConstraintTypes ConstraintType { get { return m_Constraint; } }
        /// <summary>
        /// current value
        /// </summary>
        IComparable IParameterReader.Value
        {
            get { return Value; }
        }
        /// <summary>
        /// event triggered when value changes
        /// </summary>
        private event DelegatePropertyChanged<IParameterReader, IComparable> m_EventOnValueChanged;
        /// <summary>
        /// Explicit interface event backed by the private field, so it is raised from the same
        /// Value setter as the public typed event.
        /// </summary>
        event DelegatePropertyChanged<IParameterReader, IComparable> IParameterReader.OnValueChanged
        {
            add
            {
                m_EventOnValueChanged += value;
            }
            remove
            {
                m_EventOnValueChanged -= value;
            }
        }
        /// <summary>
        /// event triggered when value changes
        /// </summary>
        public event DelegatePropertyChanged<IParameterReader<T>, T> OnValueChanged;


        // information for IInitializedSetting

        /// <summary>
        /// some values require a reboot to be taken into affect
        /// </summary>
        public bool IsRebootRequired { get { return m_IsRebootRequired; } }

        /// <summary>
        /// method for programatically setting values
        /// </summary>
        public SettingModes Mode { get { return m_Mode; } }

        /// <summary>
        /// The default setting on a clean install of the system. This is stored as an IComparable because the type of the setting
        /// is unknown when the object is declared"
        /// </summary>
        public IComparable SystemDefaultValue
        {
            get
            {
                // Unset returns null rather than default(T), so callers can tell "no default
                // known" from a zero default.
                return m_SystemDefaultValue.HasValue ? (IComparable)m_SystemDefaultValue.Value : null;
            }
            set
            {
                // Converts any numeric IComparable to T before storing. The cast throws if the
                // helper returns something that is not a boxed T.
                this.m_SystemDefaultValue = (T)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), value);
            }
        }
        /// <summary>
        /// cached memory of what the last value was on boot
        /// </summary>
        public IComparable ValueOnBoot
        {
            get
            {
                return m_ValueOnBoot.HasValue ? (IComparable)m_ValueOnBoot.Value : null;
            }
            set
            {
                // Same conversion rule as SystemDefaultValue.
                this.m_ValueOnBoot = (T)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), value);
            }
        }
        /// <summary>
        /// false = the value after hardware has been read cannot be changed.
        /// </summary>
        public bool CommitSupported
        {
            get
            {
                return this.m_CommitSupported;
            }
            set
            {
                this.m_CommitSupported = value;
            }
        }
        /// <summary>
        /// false = the value after hardware has been read cannot be changed
        /// </summary>
        public bool ApplySupported
        {
            get
            {
                return this.m_ApplySupported;
            }
            set
            {
                this.m_ApplySupported = value;
            }
        }
        /// <summary>
        /// id of item
        /// </summary>
        public ItemId IdOfItem
        {
            get { return m_ItemId; }
        }

        // abstract things:
        /// <summary>
        /// Extracts the value from hardware data. This function is not meant to 
        /// force a read of that value; it is assumed the data passed in is still 
        /// fresh
        /// </summary>
        /// <param name="hardwareData"></param>
        /// <returns></returns>
        public abstract T GetValueFromData(object hardwareData);

        /// <summary>
        /// like ICloneable.Clone
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();

        // things that might need to be implemented by subclasses:
        /// <summary>
        /// Gets the message for writing the value to hardware. (for values that cannot be set)
        /// If value cannot be set, throw an exception.
        /// </summary>
        /// <param name="hwResponse"></param>
        /// <param name="exceptionContext"></param>
        /// <returns></returns>
        public abstract List<IHardwareCommandMessage> GetInitializationMessage(
            HardwareCommandResponse hwResponse, object exceptionContext);

        /// <summary>
        /// Raad message used for Device supports IConfigAccessSetting
        /// </summary>
        /// <param name="hwResponse"></param>
        /// <param name="exceptionContext"></param>
        /// <returns></returns>
        public abstract List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse,
            object exceptionContext);
        /// <summary>
        /// The default setting on a clean install of the system.
        /// </summary>
        protected T? m_SystemDefaultValue;

        /// <summary>
        /// cached memory from last boot
        /// </summary>
        protected T? m_ValueOnBoot;

        /// <summary>
        /// lock used when updating value in memory
        /// </summary>
        protected object m_Lock = new object();

        protected SettingModes m_Mode;

        protected bool m_CommitSupported;

        protected bool m_ApplySupported;

        #region IItemData (                  )
        /// <summary>
        /// Boxes the typed result so that non-generic IItemData callers get the same value as the
        /// typed override.
        /// </summary>
        IComparable IItemData.GetValueFromData(object hardwareData)
        {
            return GetValueFromData(hardwareData);
        }
        #endregion
    }
}
