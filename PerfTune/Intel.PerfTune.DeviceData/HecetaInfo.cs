/*
 * Describes HECETA fan-controller and thermal-zone settings as data items that turn requested
 * values into SMBus byte messages sent to HecetaInfo.TheHecetaSmbusAddress. Continuous settings
 * derive from HecetaDataContinuousNumericSetting, whose GetApplyMessage picks a register from the
 * item id range and emits one read-modify-write message. Discrete settings derive from
 * HecetaDiscreteSetting, which builds byte reads and leaves decoding and applying to subclasses
 * such as HecetaZoneTempRangeSetting. Initialization replays the value kept by DiskStoreDevice
 * through the apply path, and every commit request throws. Every continuous instance shares one
 * static mask cache, which is reset whenever any of them is constructed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.DeviceData.Thermals;
using EnumerationHelper = Intel.Utilities.EnumerationHelper;
using System.Diagnostics.CodeAnalysis;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// This class is intented to be used as IDataItem{float} for continuous
    /// numeric thermal HECETA data items.
    /// </summary>
    /// <remarks>This class uses global data structures for caching purposes.</remarks>
    internal class HecetaDataContinuousNumericSetting : HecetaDataContinuousNumeric
                                                       , ISettingItemData<float>
    {
        /// <summary>
        /// Passes the limits and flags to the base, then sets all three entries of the static
        /// m_OrMaskForAndigilog cache to 0xff. Because the field is static, constructing any
        /// instance, including through Clone, overwrites masks cached by every other instance.
        /// </summary>
        public HecetaDataContinuousNumericSetting(float min, float max, ItemId item_id, bool value_writable, bool reboot_required)
            : base(min, max, item_id, value_writable, reboot_required)
        {
            // Setup the masks to make sure we handle A0-A2 properly...
            for (byte i = 0; i < 3; ++i)
            {
                // Indexes 0–2 match the three controller cache indexes that GetApplyMessage
                // accepts; anything at 3 or above is rejected there.
                m_OrMaskForAndigilog[i] = 0xff;
            }
        }

        /// <summary>
        /// Creates a list of ByteReadModifyWrite hardware messages for initialization.
        /// </summary>
        /// <param name="hwResponse">The response receiver object.</param>
        /// <param name="exceptionContext">The context to use when Exceptions are thrown.</param>
        /// <returns>A list of hardware messages.</returns>
        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            // The stored value is looked up by item id. The unboxing cast below succeeds only if
            // it was stored as a boxed float; any other boxed type throws InvalidCastException.
            IComparable item_value = DiskStoreDevice.ReadCurrentValue(IdOfItem);

            List<IHardwareCommandMessage> init_msgs;

            // A null result means nothing was stored, so an empty list is returned and
            // initialization writes nothing for this item.
            if (item_value != null)
            {
                // Reuses the apply path, so initialization targets the same register and masks
                // that a normal apply would.
                init_msgs = GetApplyMessage((Single)item_value, hwResponse, exceptionContext);
            }
            else
            {
                init_msgs = new List<IHardwareCommandMessage>();
            }

            return init_msgs;
        }

        /// <summary>
        /// Chooses a register from the id range of this item and converts the value to an or_mask.
        /// Every branch sets register, and_mask and or_mask. Each path either throws before
        /// building a message or returns a list holding exactly one read-modify-write message.
        /// </summary>
        public List<IHardwareCommandMessage> GetApplyMessage(float appliedSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            List<IHardwareCommandMessage> sets = new List<IHardwareCommandMessage>();

            // based on id, get target registers
            byte register;
            byte or_mask;
            byte and_mask;
            byte data_cache_idx;

            // Manual fan-controller branch. The cache index counts from
            // FANCONTROLLER_01_DC_MANUAL, so only the first three ids in the reserved range
            // produce messages.
            if ((IdOfItem >= ItemId.RESERVED_ITEM_FANCONTROLLER_MANUAL_START) &&
                    (IdOfItem <= ItemId.RESERVED_ITEM_FANCONTROLLER_MANUAL_END))
            {
                // Handle the HF-01...
                and_mask = 0xff;
                or_mask = HecetaInfo.ConvertFloatToByte(appliedSetting);
                // Example: the third manual controller id gives index 2. An id past the third
                // gives 3 or more and is rejected below.
                data_cache_idx = (byte)(IdOfItem - ItemId.FANCONTROLLER_01_DC_MANUAL);
                if (data_cache_idx >= 3)
                {
                    throw new Exception("Invalid Fan Controller");
                }
                // Only on Andigilog parts is the computed mask kept in the shared cache, one slot
                // per controller.
                if (HecetaInfo.TheHecetaVendor == HecetaInfo.HecetaVendor.ANDIGILOG)
                {
                    // Keep up with the current value in our cache...
                    m_OrMaskForAndigilog[data_cache_idx] = or_mask;
                }
                // The register counts up from Fan1AMCControlRegister, so controller index 2 writes
                // Fan1AMCControlRegister + 2.
                register = (byte)((byte)Fans.HecetaSmbusRegisters.Fan1AMCControlRegister + data_cache_idx);
            }
            else
                if ((IdOfItem >= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MIN_START) &&
                        (IdOfItem <= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MIN_END))
                {
                    // Handle the HF-01...
                    and_mask = 0xff;
                    or_mask = HecetaInfo.ConvertFloatToByte(appliedSetting);
                    // Same indexing as the manual branch, counted from FANCONTROLLER_01_DC_MIN.
                    data_cache_idx = (byte)(IdOfItem - ItemId.FANCONTROLLER_01_DC_MIN);
                    if (data_cache_idx >= 3)
                    {
                        throw new Exception("Invalid Fan Controller");
                    }
                    // Registers run consecutively from 100, so index 1 writes register 101.
                    register = (byte)(100 + data_cache_idx);
                }
                else
                    if ((IdOfItem >= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_START) &&
                            (IdOfItem <= ItemId.RESERVED_ITEM_FANCONTROLLER_DC_MAX_END))
                    {
                        // Handle the HF-01...
                        and_mask = 0xff;
                        or_mask = HecetaInfo.ConvertFloatToByte(appliedSetting);
                        // Counted from FANCONTROLLER_01_DC_MAX, with the same three-controller
                        // limit.
                        data_cache_idx = (byte)(IdOfItem - ItemId.FANCONTROLLER_01_DC_MAX);
                        if (data_cache_idx >= 3)
                        {
                            throw new Exception("Invalid Fan Controller");
                        }
                        // Registers run from 56, so index 2 writes register 58.
                        register = (byte)(56 + data_cache_idx);
                    }
                    else
                        if ((IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN) &&
                                (IdOfItem <= ItemId.TEMP_GPU_HCTA_MIN))
                        {
                            // Handle HF-02 value items...
                            and_mask = 0xff;
                            // Passes the RelativeTemperatureItems entry for this id into the
                            // conversion, so the same float can encode differently per item.
                            or_mask = HecetaInfo.ConvertTemperatureFloatToByte(appliedSetting, HecetaInfo.TheHeceta.RelativeTemperatureItems[IdOfItem]);
                            // The offset from the first HCTA_MIN id is the temperature usage that
                            // indexes MappingTempUsageToZoneIndex; the third id gives usage 2.
                            byte temp_usage = (byte)(IdOfItem - ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN);
                            // Table 3.B.4 says "255 is the minimum temp for 'zone 4'"
                            data_cache_idx = (byte)(HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] - 1);
                            // The mapping holds zones numbered from 1. A mapped zone of 0 or above
                            // 4 never reaches a message.
                            if (data_cache_idx >= 4)
                            {
                                throw new Exception("Invalid Zone Index");
                            }
                            // Handle the case where this is Zone 4...
                            // Remember that the mapping looks like this:
                            // temp1 == zone1
                            // temp2 == zone2
                            // temp3 == zone3
                            // temp4 == zone4
                            // temp5 == zone1
                            // temp6 == zone2
                            // temp7 == zone3
                            // temp4 is the low temp for zone4. Yeah, that's it...
                            if (HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] == 4)
                            {
                                // Zone 4 does not continue the 103-based run; it has its own
                                // register.
                                register = 59;
                            }
                            else
                            {
                                // Zones 1–3 use 103 + (zone − 1); zone 2 gives index 1 and writes
                                // register 104.
                                register = (byte)(103 + (data_cache_idx));
                            }
                        }
                        else
                            if ((IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_ALLON) &&
                                    (IdOfItem <= ItemId.TEMP_GPU_ALLON))
                            {
                                // Handle HF-02 value items...
                                and_mask = 0xff;
                                // Same conversion as the minimum-temperature branch, keyed by this
                                // all-on id.
                                or_mask = HecetaInfo.ConvertTemperatureFloatToByte(appliedSetting, HecetaInfo.TheHeceta.RelativeTemperatureItems[IdOfItem]);
                                // Usage is counted from TEMP_UNKNOWN_OTHER_ALLON, so all-on and
                                // minimum items with the same offset share one zone lookup.
                                byte temp_usage = (byte)(IdOfItem - ItemId.TEMP_UNKNOWN_OTHER_ALLON);
                                // Table 3.B.4 says "255 is the minimum temp for 'zone 4'"
                                data_cache_idx = (byte)(HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] - 1);
                                // Same 1–4 zone check as the minimum-temperature branch.
                                if (data_cache_idx >= 4)
                                {
                                    throw new Exception("Invalid Zone Index");
                                }
                                // Handle the case where this is Zone 4...
                                // Remember that the mapping looks like this:
                                // temp1 == zone1
                                // temp2 == zone2
                                // temp3 == zone3
                                // temp4 == zone4
                                // temp5 == zone1
                                // temp6 == zone2
                                // temp7 == zone3
                                // temp4 is the low temp for zone4. Yeah, that's it...
                                if (HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] == 4)
                                {
                                    // Zone 4 has its own all-on register, outside the 106-based
                                    // run.
                                    register = 61;
                                }
                                else
                                {
                                    // Zones 1–3 use 106 + (zone − 1); zone 3 gives index 2 and
                                    // writes register 108.
                                    register = (byte)(106 + (data_cache_idx));
                                }
                            }
                            else
                            {
                                // We are done...
                                throw new Exception("Unhandled ItemId: " + IdOfItem);
                            }

            // One read-modify-write message goes to the chip address held by HecetaInfo, carrying
            // both masks; hwResponse and exceptionContext are passed through unchanged.
            sets.Add(new SmbusByteReadModifyWriteCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                                                                register,
                                                                and_mask,
                                                                or_mask,
                                                                hwResponse, exceptionContext));
            return sets;
        }

        /// <summary>
        /// Commit is not available for these settings; this overload throws for any value.
        /// </summary>
        public List<IHardwareCommandMessage> GetCommitMessage(float commitSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            throw new Exception("Heceta does not support COMMIT messages.");
        }
#pragma warning disable 109
        /// <summary>
        /// Unboxes to float and forwards, so it also ends in the commit exception; a value that is
        /// not a boxed float fails on the cast first.
        /// </summary>
        public new List<IHardwareCommandMessage> GetCommitMessage(Object commitSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
#pragma warning restore 109
        {
            return GetCommitMessage((float)commitSetting, hwResponse, exceptionContext);
        }

        /// <summary>
        /// Hides the base object overload so object-typed callers reach the float overload. The
        /// value must be a boxed float, because unboxing a boxed double throws.
        /// </summary>
        public new List<IHardwareCommandMessage> GetApplyMessage(Object appliedSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            return GetApplyMessage((float)appliedSetting, hwResponse, exceptionContext);
        }

        #region Clone Methods

        /// <summary>
        /// Builds a new instance from the same limits, id and flags. Because it runs the
        /// constructor, cloning also resets the shared Andigilog mask cache.
        /// </summary>
        public override Object Clone()
        {
            HecetaDataContinuousNumericSetting retVal = new HecetaDataContinuousNumericSetting((float)Minimum, (float)Maximum, IdOfItem, IsValueWritable, IsRebootRequired);

            return retVal;
        }

        #endregion

        #region Private data items...

        // These used to be in HecetaInfo, but Andigilog does things differently...
        [SuppressMessage("Microsoft.Maintainability", "CA1504:ReviewMisleadingFieldNames")]
        public static byte[] m_OrMaskForAndigilog = new byte[3];

        #endregion
    }

    /// <summary>
    /// Base for discrete Heceta settings whose allowed values are fixed at construction. It builds
    /// SMBus byte reads by item id, but GetValueFromData and the typed GetApplyMessage throw unless
    /// a subclass overrides them.
    /// </summary>
    internal abstract class HecetaDiscreteSetting<T> : BaseItemData<T>
                                                     , ISettingItemData<T>
                                                     , IInitializedDiscreteSetting<T>
                                                     , ICloneable
        where T : struct, IComparable
    {
        /// <summary>
        /// Filled once by the constructor; nothing shown here changes it afterwards, which is why
        /// the change events refuse subscribers.
        /// </summary>
        private List<T> m_SupportedValues = new List<T>();

        /// <summary>
        /// Copies the allowed values into the private list and registers the item with no setting
        /// modes and a supported-values constraint.
        /// </summary>
        public HecetaDiscreteSetting(IEnumerable<T> allowed_vals, ItemId item_id, bool value_writable, bool reboot_required)
            : base(item_id, value_writable, reboot_required, SettingModes.None, Intel.GenericParameters.ReadOnly.ParameterConstraintTypes.SupportedValues)
        {
            m_SupportedValues.AddRange(allowed_vals);
        }

        #region Implement IDataItem...

        /// <summary>
        /// Returns one or more byte reads based on the item id; ids outside the handled cases throw
        /// instead of returning an empty list.
        /// </summary>
        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            List<IHardwareCommandMessage> reads = new List<IHardwareCommandMessage>();

            // based on id, get target registers
            byte register;

            // Zone range items read the same registers that HecetaZoneTempRangeSetting writes,
            // selected by the same zone lookup.
            if ((IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE) && (IdOfItem <= ItemId.TEMP_GPU_HCTA_RANGE))
            {
                // Handle HF-02 value items...
                byte temp_usage = (byte)((int)IdOfItem - (int)ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE);
                // Table 3.B.4 says "255 is the minimum temp for 'zone 4'"
                byte data_cache_idx = (byte)(HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] - 1);
                // Zones are numbered 1–4 in the mapping; any other value throws before a read is
                // queued.
                if (data_cache_idx >= 4)
                {
                    throw new Exception("Invalid Zone Index");
                }
                // Handle the case where this is Zone 4...
                // Remember that the mapping looks like this:
                // temp1 == zone1
                // temp2 == zone2
                // temp3 == zone3
                // temp4 == zone4
                // temp5 == zone1
                // temp6 == zone2
                // temp7 == zone3
                // temp4 is the low temp for zone4. Yeah, that's it...
                if (HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] == 4)
                {
                    // Zone 4 reads its own register instead of continuing the 95-based run.
                    register = 60;
                }
                else
                {
                    // Zones 1–3 read 95 + (zone − 1); zone 1 reads register 95.
                    register = (byte)(95 + (data_cache_idx));
                }

                reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress, register, hwResponse, exceptionContext));
            }
            else if (IdOfItem == ItemId.HF02ZoneRangeAboveMinimumTemperatureAll)
            {
                // The combined item reads three consecutive registers, 92, 93 and 94, in that
                // order.
                for (int i = 0; i < 3; i++)
                {
                    register = (byte)(92 + i);
                    reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress, register, hwResponse, exceptionContext));
                }
            }
            else if ((IdOfItem >= ItemId.HF02FineTuneTemp1) && (IdOfItem <= ItemId.HF02FineTuneTemp1))
            {
                // A single fixed register is read for this fine-tune item.
                register = (byte)(98);
                reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress, register, hwResponse, exceptionContext));
            }
            else if (IdOfItem == ItemId.THERMAL_MODE)
            {
                // The operating mode reads the three fan controllers' configuration registers that
                // its apply writes.
                for (int i = 0; i < 3; i++)
                {
                    // The three configuration registers are consecutive, starting at
                    // FanControl1Configuration1.
                    register = (byte)((byte)Fans.HecetaSmbusRegisters.FanControl1Configuration1 + i);
                    reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress, register, hwResponse, exceptionContext));
                }
            }
            else
            {
                // Unknown ids throw, so callers never receive an empty read list.
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return reads;
        }


        /// <summary>
        /// Decoding depends on the concrete item, so this base version always throws;
        /// HecetaZoneTempRangeSetting overrides it.
        /// </summary>
        public override T GetValueFromData(Object hardwareData)
        {
            throw new Exception("Caller must specify the specific HecetaDiscreteSetting class for GetValueFromData.");
        }
        #endregion

        #region Settings specific...
        /// <summary>
        /// Virtual so subclasses supply register selection; the base throws for every value.
        /// </summary>
        public virtual List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            throw new Exception("Caller must specify the specific HecetaDiscreteSetting class for GetApplyMessage.");
        }

        /// <summary>
        /// Commit messages are rejected for every value.
        /// </summary>
        public List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            throw new Exception("Heceta does not support COMMIT messages.");
        }

        /// <summary>
        /// Unboxes to T and forwards, so it ends in the commit exception unless the cast fails
        /// first.
        /// </summary>
        public List<IHardwareCommandMessage> GetCommitMessage(Object commitSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            return GetCommitMessage((T)commitSetting, hwResponse, exceptionContext);
        }

        /// <summary>
        /// Unboxes to T and forwards to the typed overload; a boxed value of another type throws on
        /// the cast.
        /// </summary>
        public virtual List<IHardwareCommandMessage> GetApplyMessage(Object appliedSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            return GetApplyMessage((T)appliedSetting, hwResponse, exceptionContext);
        }
        #endregion

        #region IParameterReader Members

        /// <summary>
        /// Returns a read-only view over the internal list, so callers cannot add or remove allowed
        /// values.
        /// </summary>
        public ReadOnlyCollection<T> SupportedValues
        {
            get { return m_SupportedValues.AsReadOnly(); }
        }

        /// <summary>
        /// Builds a new IComparable copy of the supported values on every access.
        /// </summary>
        ReadOnlyCollection<System.IComparable> IInitializedDiscreteSetting.SupportedValues
        {
            get
            {
                return Intel.Utilities.TypeHelperFunctions.CopyCollection<System.IComparable, T>(SupportedValues).AsReadOnly();
            }
        }

        /// <summary>
        /// Merging extra values is refused, which keeps the supported set fixed.
        /// </summary>
        void IInitializedDiscreteSetting.UnionSupportedValues(ReadOnlyCollection<System.IComparable> values)
        {
            throw new Exception("This function is not supported by this implementation.");
        }

        /// <summary>
        /// Forwards to the IInitializedDiscreteSetting property, so both interfaces report the same
        /// values.
        /// </summary>
        ReadOnlyCollection<System.IComparable> Intel.GenericParameters.ReadOnly.IParameterReaderDiscrete.SupportedValues
        {
            get
            {
                return ((Intel.PerfTune.CommonDefs.IInitializedDiscreteSetting)this).SupportedValues;
            }
        }

        /// <summary>
        /// Subscribing or unsubscribing throws, because the supported values never change after
        /// construction.
        /// </summary>
        event Intel.GenericParameters.ReadOnly.DelegatePropertyChanged<Intel.GenericParameters.ReadOnly.IParameterReaderDiscrete, ReadOnlyCollection<System.IComparable>> Intel.GenericParameters.ReadOnly.IParameterReaderDiscrete.OnSupportedValuesChanged
        {
            add { throw new Exception("This method is intentionally not implemented. SupportedValues cannot change."); }
            remove { throw new Exception("This method is intentionally not implemented. SupportedValues cannot change."); }
        }

        /// <summary>
        /// Same as the untyped event: any add or remove throws.
        /// </summary>
        public event Intel.GenericParameters.ReadOnly.DelegatePropertyChanged<Intel.GenericParameters.ReadOnly.IParameterReaderDiscrete<T>, ReadOnlyCollection<T>> OnSupportedValuesChanged
        {
            add { throw new Exception("This method is intentionally not implemented. SupportedValues cannot change."); }
            remove { throw new Exception("This method is intentionally not implemented. SupportedValues cannot change."); }
        }

        #endregion
    }


    /// <summary>
    /// This class represents values that set HECETA fan controllers.  It is intended to be
    /// used for IDataItem{float} and IInitializedContinuousSetting{float}.
    /// </summary>
    internal class HecetaFanControllerSetting : HecetaDataContinuousNumericSetting
                                              , IInitializedFanControllerConfigSetting
    {
        /// <summary>
        /// Stores the fan usages after checking each one. The id check applies only when the object
        /// is exactly this type; subclasses such as HecetaAutoFanControllerSetting do their own id
        /// check.
        /// </summary>
        public HecetaFanControllerSetting(float min, float max, ItemId item_id, bool value_writable, bool reboot_required, byte[] fan_usages)
            : base(min, max, item_id, value_writable, reboot_required)
        {
            // Exact type comparison, so derived types skip the manual-id restriction.
            if (GetType() == typeof(HecetaFanControllerSetting))
            {
                // only a few item ids are valid for an instance of this class
                if ((item_id < ItemId.FANCONTROLLER_01_DC_MANUAL) ||
                    (item_id > ItemId.FANCONTROLLER_03_DC_MANUAL))
                {
                    throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
                }
            }

            // Accepted usage values are 0 through 13 inclusive; 14 is rejected.
            byte min_fan_usage = 0;
            byte max_fan_usage = 13;

            // A null array fails in this loop, and an empty array passes with no usages.
            foreach (byte usage in fan_usages)
            {
                if (usage < min_fan_usage || usage > max_fan_usage)
                {
                    // usage value is bad.
                    throw new ArgumentException("fan_usages contains an invalid fan usage: " + usage, "fan_usages");
                }
            }
            // Keeps the caller's array reference, not a copy.
            m_FanUsages = fan_usages;
        }

        /// <summary>
        /// Returns the stored array itself, so changes made by a caller show up in this setting.
        /// </summary>
        public byte[] FanUsages
        {
            get
            {
                return m_FanUsages;
            }
        }

        #region Clone Methods

        /// <summary>
        /// The clone shares the same FanUsages array with the original. Running the constructor
        /// also revalidates the usages and resets the shared mask cache.
        /// </summary>
        public override Object Clone()
        {
            HecetaFanControllerSetting retVal = new HecetaFanControllerSetting(Minimum, Maximum, IdOfItem, IsValueWritable, IsRebootRequired, FanUsages);

            return retVal;
        }
        #endregion
        /// <summary>
        /// Set once by the constructor, after validation.
        /// </summary>
        private byte[] m_FanUsages;
    }

    /// <summary>
    /// This class represents values that set HECETA fan controllers in automatic (temperature
    /// based) mode.  It is intended to be used for IDataItem{float} and
    /// IInitializedContinuousSetting{float}.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    internal class HecetaAutoFanControllerSetting : HecetaFanControllerSetting
                                                  , IInitializedHecetaAutoFanControllerConfigSetting
    {
        /// <summary>
        /// Adds temperature usages to the fan-controller data. When the object is exactly this
        /// type, only the DC_MIN and DC_MAX ids for controllers 01–03 are accepted.
        /// </summary>
        public HecetaAutoFanControllerSetting(float min, float max, ItemId item_id, bool value_writable, bool reboot_required, byte[] fan_usages, byte[] temp_usages)
            : base(min, max, item_id, value_writable, reboot_required, fan_usages)
        {
            // Exact type check, mirroring the base, so any further subclass would have to do its
            // own id check.
            if (GetType() == typeof(HecetaAutoFanControllerSetting))
            {
                // only a few item ids are valid for an instance of this class
                if (!(((item_id >= ItemId.FANCONTROLLER_01_DC_MIN) &&
                    (item_id <= ItemId.FANCONTROLLER_03_DC_MIN)) ||
                    ((item_id >= ItemId.FANCONTROLLER_01_DC_MAX) &&
                    (item_id <= ItemId.FANCONTROLLER_03_DC_MAX))))
                {
                    throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
                }
            }
            // Kept by reference with no range or null check, unlike fan_usages.
            m_TempUsages = temp_usages;
        }

        public byte[] TempUsages
        {
            get
            {
                return m_TempUsages;
            }
        }
        #region Clone Methods

        /// <summary>
        /// The clone shares both usage arrays with the original.
        /// </summary>
        public override Object Clone()
        {
            return new HecetaAutoFanControllerSetting(Minimum, Maximum, IdOfItem, IsValueWritable, IsRebootRequired, FanUsages, TempUsages);
        }

        #endregion
        private byte[] m_TempUsages;
    }

    /// <summary>
    /// This class represents HECETA HF-02 zone min temp values.  It is intended to be used for
    /// IDataItem{float} and IInitializedContinuousSetting{float}.
    /// </summary>
    internal class HecetaZoneMinTempSetting : HecetaDataContinuousNumericSetting
                                            , IInitializedHecetaMinTempSetting
    {
        /// <summary>
        /// Unlike the fan-controller classes, this id check runs for every instance, derived types
        /// included.
        /// </summary>
        public HecetaZoneMinTempSetting(float min, float max, ItemId item_id, bool value_writable, bool reboot_required)
            : base(min, max, item_id, value_writable, reboot_required)
        {
            // only a few item ids are valid for this class
            if ((item_id < ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN) ||
                (item_id > ItemId.TEMP_GPU_HCTA_MIN))
            {
                throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
            }

            // Same offset that GetApplyMessage uses for the zone lookup; the fourth HCTA_MIN id
            // gives usage 3.
            m_TempUsage = (byte)(item_id - ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN);
        }

        public byte TempUsage
        {
            get
            {
                return m_TempUsage;
            }
        }

        /// <summary>
        /// Derived once from the item id and never changed.
        /// </summary>
        private byte m_TempUsage;
    }

    /// <summary>
    /// This class represents HECETA HF-02 zone all on temp values.  It is intended to be used for
    /// IDataItem{float} and IInitializedContinuousSetting{float}.
    /// </summary>
    internal class HecetaZoneAllOnTempSetting : HecetaDataContinuousNumericSetting
                                            , IInitializedAllOnTempSetting
    {
        /// <summary>
        /// Accepts only the all-on id range, for any instance type.
        /// </summary>
        public HecetaZoneAllOnTempSetting(float min, float max, ItemId item_id, bool value_writable, bool reboot_required)
            : base(min, max, item_id, value_writable, reboot_required)
        {
            // only a few item ids are valid for this class
            if ((item_id < ItemId.TEMP_UNKNOWN_OTHER_ALLON) ||
                (item_id > ItemId.TEMP_GPU_ALLON))
            {
                throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
            }

            // Counted from TEMP_UNKNOWN_OTHER_ALLON; the first all-on id gives usage 0.
            m_TempUsage = (byte)(item_id - ItemId.TEMP_UNKNOWN_OTHER_ALLON);
        }

        public byte TempUsage
        {
            get
            {
                return m_TempUsage;
            }
        }

        /// <summary>
        /// Derived once from the item id.
        /// </summary>
        private byte m_TempUsage;
    }

    /// <summary>
    /// This class represents HECETA HF-02 zone temp range values.  It is intended to be used for
    /// IDataItem{float} and IInitializedContinuousSetting{float}.
    /// </summary>
    internal class HecetaZoneTempRangeSetting : HecetaDiscreteSetting<float>
                                              , IInitializedHecetaTempRangeSetting
    {
        /// <summary>
        /// The allowed values come from AllowedTempRanges.Values at construction time. That lookup
        /// runs before the id check, because the base constructor call is evaluated first.
        /// </summary>
        public HecetaZoneTempRangeSetting(ItemId item_id, bool value_writable, bool reboot_required)
            : base(HecetaInfo.TheHeceta.AllowedTempRanges.Values, item_id, value_writable, reboot_required)
        {
            // only a few item ids are valid for an instance of this class
            if ((item_id < ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE) ||
                (item_id > ItemId.TEMP_GPU_HCTA_RANGE))
            {
                throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
            }

            // Usage offset within the HCTA_RANGE ids, matching the index the apply and read paths
            // use.
            m_TempUsage = (byte)(item_id - ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE);
        }

        #region IDataItem Members

        /// <summary>
        /// Replays the stored value through GetApplyMessage; when nothing is stored, an empty list
        /// is returned and nothing is written.
        /// </summary>
        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            IComparable item_value = DiskStoreDevice.ReadCurrentValue(IdOfItem);

            List<IHardwareCommandMessage> init_msgs;

            if (item_value != null)
            {
                // Dispatches to the float override below, which sets only the range bits.
                init_msgs = GetApplyMessage((Single)item_value, hwResponse, exceptionContext);
            }
            else
            {
                init_msgs = new List<IHardwareCommandMessage>();
            }

            return init_msgs;
        }

        #endregion

        public byte TempUsage
        {
            get
            {
                return m_TempUsage;
            }
        }

        /// <summary>
        /// Overrides the base object overload and unboxes to float, so a boxed double throws on the
        /// cast.
        /// </summary>
        public override List<IHardwareCommandMessage> GetApplyMessage(Object appliedSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            return GetApplyMessage((float)appliedSetting, hwResponse, exceptionContext);
        }

        /// <summary>
        /// Encodes a range value into the upper four bits of the zone register that GetReadMessage
        /// reads, leaving the choice of register to the zone lookup.
        /// </summary>
        public override List<IHardwareCommandMessage> GetApplyMessage(float appliedSetting, HardwareCommandResponse hwResponse, Object exceptionContext)
        {
            List<IHardwareCommandMessage> sets = new List<IHardwareCommandMessage>();

            // based on id, get target registers
            byte register;
            byte or_mask;
            byte and_mask;
            byte data_cache_idx;

            if ((IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE) &&
                    (IdOfItem <= ItemId.TEMP_GPU_HCTA_RANGE))
            {
                // Handle HF-02 value items...
                and_mask = 0xF0;
                // RangeToRanx turns the float range into a code that is shifted into bits 4–7;
                // code 5 gives or_mask 0x50.
                or_mask = (byte)(HecetaInfo.TheHeceta.RangeToRanx[appliedSetting] << 4);
                // Offset from the first HCTA_RANGE id, used to look up the zone.
                byte temp_usage = (byte)(IdOfItem - ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE);
                // Table 3.B.4 says "255 is the minimum temp for 'zone 4'"
                data_cache_idx = (byte)(HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] - 1);
                // Zones must be 1–4; anything else throws before a message is built.
                if (data_cache_idx >= 4)
                {
                    throw new Exception("Invalid Zone Index");
                }
                // Handle the case where this is Zone 4...
                // Remember that the mapping looks like this:
                // temp1 == zone1
                // temp2 == zone2
                // temp3 == zone3
                // temp4 == zone4
                // temp5 == zone1
                // temp6 == zone2
                // temp7 == zone3
                // temp4 is the low temp for zone4. Yeah, that's it...
                if (HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[temp_usage] == 4)
                {
                    // Zone 4 writes the same separate register that GetReadMessage reads.
                    register = 60;
                }
                else
                {
                    // Zones 1–3 use 95 + (zone − 1), matching the read path.
                    register = (byte)(95 + (data_cache_idx));
                }

            }
            else
            {
                // We are done...
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            // One read-modify-write carrying the 0xF0 and_mask and the shifted code.
            sets.Add(new SmbusByteReadModifyWriteCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                                                                register,
                                                                and_mask,
                                                                or_mask,
                                                                hwResponse, exceptionContext));
            return sets;
        }

        /// <summary>
        /// Reverses the apply encoding: it takes bits 4–7 of the read byte and maps them back
        /// through RanxToRange.
        /// </summary>
        public override float GetValueFromData(Object hardwareData)
        {
            float value;
            if ((IdOfItem >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE) && (IdOfItem <= ItemId.TEMP_GPU_HCTA_RANGE))
            {
                // The unboxing cast needs a boxed byte. Example: 0x5A masks to 0x50 and shifts to
                // code 5.
                byte ranx = (byte)(((byte)hardwareData & 0xF0) >> 4);
                // The code indexes RanxToRange, the reverse of the RangeToRanx table used by
                // apply.
                value = HecetaInfo.TheHeceta.RanxToRange[ranx];
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return (float)value;
        }

        #region Clone Methods

        /// <summary>
        /// Recreates the instance from id and flags. AllowedTempRanges is read again, so the clone
        /// takes whatever that table holds at that moment.
        /// </summary>
        public override Object Clone()
        {
            HecetaZoneTempRangeSetting retVal = new HecetaZoneTempRangeSetting(IdOfItem, IsValueWritable, IsRebootRequired);

            return retVal;
        }

        #endregion

        /// <summary>
        /// Set once in the constructor from the item id.
        /// </summary>
        private byte m_TempUsage;
    }
}
