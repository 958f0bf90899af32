namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Intel.GenericParameters.ReadOnly;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;
    using Intel.Utilities;

    /// <summary>
    /// One entry of a setting table: the hardware data that selects a value, and that value.
    /// </summary>
    public class GenericSetting<S, T>
    {
        public S GenericSettingHardwareData;
        public T Value;

        public GenericSetting(S hardwareData, T value)
        {
            GenericSettingHardwareData = hardwareData;
            Value = value;
        }
    }

    /// <summary>
    /// Base of the setting items whose values come from a firmware table: each supported value
    /// has the hardware data (S) that selects it, and an optional auto-mode entry.
    /// </summary>
    public abstract class GenericSettingItemData<S, T> : BaseItemData<T>, ISettingItemData<T>, IInitializedDiscreteSetting where T : struct, IComparable
    {
        protected List<GenericSetting<S, T>> m_Settings = new List<GenericSetting<S, T>>();
        protected GenericSetting<S, T> m_AutoModeSetting = null;
        protected bool m_DeviceReady = false;

        protected GenericSettingItemData(ItemId idOfItem, bool valueWritable, bool rebootRequired, SettingModes mode)
            : base(idOfItem, valueWritable, rebootRequired, mode, ParameterConstraintTypes.Discrete)
        {
            m_ApplySupported = valueWritable;
        }

        public virtual void LoadNewSettingValuePair(S hardwareData, T value)
        {
            m_Settings.Add(new GenericSetting<S, T>(hardwareData, value));
        }

        public virtual void LoadAutoModeData(S hardwareData, T value)
        {
            m_AutoModeSetting = new GenericSetting<S, T>(hardwareData, value);
        }

        /// <summary>
        /// The table entry of a value: the auto-mode entry if it has that value, else the first
        /// setting with it. A value the table lacks cannot be applied.
        /// </summary>
        protected GenericSetting<S, T> GetInstance(T value)
        {
            if (m_AutoModeSetting != null && m_AutoModeSetting.Value.CompareTo(value) == 0)
            {
                return m_AutoModeSetting;
            }
            foreach (GenericSetting<S, T> setting in m_Settings)
            {
                if (setting.Value.CompareTo(value) == 0)
                {
                    return setting;
                }
            }
            throw new ArgumentOutOfRangeException("value", value, "No setting of " + IdOfItem + " has this value");
        }

        /// <summary>
        /// The table's values, for callers that list what can be applied.
        /// </summary>
        public IList<T> SupportedValues
        {
            get { return m_Settings.ConvertAll(s => s.Value); }
        }

        ReadOnlyCollection<IComparable> IInitializedDiscreteSetting.SupportedValues
        {
            get { return m_Settings.ConvertAll(s => (IComparable)s.Value).AsReadOnly(); }
        }

        ReadOnlyCollection<IComparable> IParameterReaderDiscrete.SupportedValues
        {
            get { return ((IInitializedDiscreteSetting)this).SupportedValues; }
        }

        // the table is read once: its values never change
        event DelegatePropertyChanged<IParameterReaderDiscrete, ReadOnlyCollection<IComparable>> IParameterReaderDiscrete.OnSupportedValuesChanged { add { } remove { } }

        void IInitializedDiscreteSetting.UnionSupportedValues(ReadOnlyCollection<IComparable> values)
        {
            throw new NotSupportedException("The values of a firmware table come with their hardware data");
        }

        public abstract List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext);

        public abstract List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext);

        List<IHardwareCommandMessage> ISettingItemData.GetApplyMessage(object appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return GetApplyMessage(_ToT(appliedSetting), hwResponse, exceptionContext);
        }

        List<IHardwareCommandMessage> ISettingItemData.GetCommitMessage(object commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return GetCommitMessage(_ToT(commitSetting), hwResponse, exceptionContext);
        }

        protected static T _ToT(object value)
        {
            return (value is T) ? (T)value : (T)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), (IComparable)value);
        }

        /// <summary>
        /// The read values by register: a single boxed value, or object[] in the order the read
        /// messages were built.
        /// </summary>
        protected static object[] _ReadValues(object hardwareData)
        {
            object[] values = hardwareData as object[];
            return values ?? new object[] { hardwareData };
        }
    }
}
