using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Intel.Utilities;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.DeviceData
{
    // A monitor item which data is read from ACPI thermal reporting devices
    //   *** USE THIS CLASS FOR ACPI THERMAL DATA


    // An generic version to for all T types for ACPI thermal data
    abstract class AcpiThermalDataMonitor<T> : MonitorItemData<T> where T : struct, System.IComparable
    {
        /// <summary>
        /// Item ids are accepted only inside the fan, temperature or voltage ranges, with inclusive
        /// bounds; any other id throws ArgumentException after the base constructor has already
        /// run.
        /// </summary>
        public AcpiThermalDataMonitor(Intel.PerfTune.CommonDefs.ItemId item_id, T range_min, T range_max)
            : base(item_id, range_min, range_max)
        {
            // Nested checks: an id is rejected only if it falls outside all three ranges.
            if (item_id < ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_START ) || 
                item_id > ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_END ) )
            {
                if (item_id < (Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_START ) ||
                    item_id > ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_END ))
                {
                    if (item_id  < ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_START ) ||
                    item_id > ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_END ))
                    {
                        throw new ArgumentException("item_id is not valid for this class: " + item_id.ToString(), "item_id");
                    }
                }
            }
        }

        /// <summary>
        /// Same range check as the three-argument constructor, applied after the base class has
        /// stored the normal and warning thresholds.
        /// </summary>
        public AcpiThermalDataMonitor(Intel.PerfTune.CommonDefs.ItemId item_id, T range_min, T range_max,
            T normal_min, T normal_max, T warning_danger_low, T warning_danger_high )
            : base(item_id, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {
            if (item_id < ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_START ) || 
                item_id > ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_END ) )
            {
                if (item_id < ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_START ) ||
                    item_id > ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_END ))
                {
                    if (item_id < ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_START ) ||
                    item_id > ( Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_END ))
                    {
                        throw new ArgumentException("item_id is not valid for this class: " + item_id.ToString(), "item_id");
                    }
                }
            }
        }

        /// <summary>
        /// ACPI thermal items need no setup, so an empty list is returned rather than null.
        /// </summary>
        public override List<HardwareAbstraction.IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            // No hardware action available, but need to return empty List
            return new List<HardwareAbstraction.IHardwareCommandMessage>();
        }

        // Generates the hardware commands to retrieve the data from devices
        // List contains a command to read the device
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override List<HardwareAbstraction.IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            // At most one read command is added, and the list can come back empty for temperature
            // items whose devIndex is beyond the device count.
            List<HardwareAbstraction.IHardwareCommandMessage> cmds = new List<HardwareAbstraction.IHardwareCommandMessage>();

            //********************************************
            // Fan device
            if (IdOfItem >= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_START && 
                IdOfItem <= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_END)
            {
                // A new COM device object is created on every call, and each sensor family below
                // queries it separately.
                BiosAccessLib.ACPIThermalDeviceClass acpidev = new BiosAccessLib.ACPIThermalDeviceClass();
                System.Array devs = null;
                // Declared outside the try so the catch message can report the usage id, which is
                // 0 if the failure happened before it was computed.
                UInt32 UsageId = 0;

                try
                {
                    // The usage id is the item's offset within the fan range, so BEGIN+2 queries
                    // usage id 2.
                    UsageId = (UInt32)IdOfItem - (UInt32)Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_START;
                    // usageidToQuery = 0 for ACPI GUID: 5BC24C02-045C-11DC-8AE3-FF1355D89593
                    acpidev.GetFanDeviceData(UsageId, out devs);

                    // If devices not found, throw an exception indicating this
                    if (devs == null || devs.Length == 0)
                    {
                        // This throw is caught by the catch below and replaced, so callers see the
                        // "Unable to retrieve" message, not this one.
                        throw new Exception("No ACPI Thermal Fan devices (FSDD) found for usageid: " + UsageId.ToString());
                    }

                    // Found devices, add commands to the list
                    //    Just get the values from the first device found
                    cmds.Add(new Intel.PerfTune.HardwareAbstraction.AcpiFanspeedReadCommandMessage((UInt32)devs.GetValue(0), hwResponse, exceptionContext));
                }
                catch
                {
                    // Any Exceptions generated from the COM call we catch and convert
                    // to an exception containing our custom message
                    //   We can do something with the original exception if we want, but for now
                    //   we make a more understandable exception
                    throw new Exception("Unable to retrieve ACPI Thermal Fan devices (FSDD) information for usageid: " + UsageId.ToString());
                }
            }


            //********************************************
            // Temperature device
            else if (IdOfItem >= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_START &&
                        IdOfItem <= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_END)
            {
                // Temperature items use a usage id and also a device index into the returned
                // array, unlike fan and voltage items, which always use entry 0.
                BiosAccessLib.ACPIThermalDeviceClass acpidev = new BiosAccessLib.ACPIThermalDeviceClass();
                System.Array devs = null;
                UInt32 UsageId = 0;
                // Defaults to the first device for ids without a mapping in the switch.
                UInt32 devIndex = 0;

                try
                {
                    // Default usage id is the offset within the temperature range; the switch
                    // below overrides it for the listed ids.
                    UsageId = (UInt32)IdOfItem - (UInt32)Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_START;
                    // Map hardcoded usageids for the related temperatures
                    switch (IdOfItem)
                    {
                        // Several ids share one usage id and differ only in devIndex, which
                        // selects which entry of the returned device array is read.
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_DIMM_PCH:
                            UsageId = 1; // DIMM sensor 0 PECI/TSOD
                            devIndex = 0; // PCH
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_DIMM_1:
                            UsageId = 1; // DIMM sensor 0 PECI/TSOD
                            devIndex = 1; // DIMM 1
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_DIMM_2:
                            UsageId = 1; // DIMM sensor 0 PECI/TSOD
                            devIndex = 2; // DIMM 2
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_DIMM_3:
                            UsageId = 1; // DIMM sensor 0 PECI/TSOD
                            devIndex = 3; // DIMM 3
                            break;

                        // This group uses usage id 8, with indexes 0 to 3.
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMA_EGRS_CHN1:
                            UsageId = 8; // Voltage Regulator
                            devIndex = 0; // DIMM A
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMB_EGRS_CHN1:
                            UsageId = 8; // Voltage Regulator
                            devIndex = 1; // DIMM B
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMC_EGRS_CHN2:
                            UsageId = 8; // Voltage Regulator
                            devIndex = 2; // DIMM C
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_PWRCLK_DIMMD_EGRS_CHN2:
                            UsageId = 8; // Voltage Regulator
                            devIndex = 3; // DIMM D
                            break;

                        // These ids all use usage id 6, with indexes 0 to 7 for the different
                        // processor and PCH readings.
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_VR_CPU_SA:
                            UsageId = 6; // Processor
                            devIndex = 0; // CPU VR SA
                            break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_VR_CPU_PKG:
                                UsageId = 6; // Processor
                                devIndex = 1; // CPU VR Pkg
                                break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_VR_CPU_CORE1:
                                UsageId = 6; // Processor
                                devIndex = 2; // CPU VR Core 1
                                break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_VR_CPU_CORE2:
                                UsageId = 6; // Processor
                                devIndex = 3; // CPU VR Core 2
                                break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_CPU_PKG_MAX:
                                UsageId = 6; // Processor
                                devIndex = 4; // Max temp of any package element
                                break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_CPU_PARTS_MAX:
                                UsageId = 6; // Processor
                                devIndex = 5; // Max temp of any CPU thermal zone
                                break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_PCH_MAX:
                                UsageId = 6; // Processor
                                devIndex = 6; // Max temp of any PCH thermal zone
                                break;
                        case Intel.PerfTune.CommonDefs.ItemId.ACPI_ThermalTemperature_IE_MIN:
                            UsageId = 6; // Processor
                            devIndex = 7; // Min temp of any Intel Engine (non-graphics) zone
                            break;
                        // Unlisted temperature ids keep the offset-derived usage id and read
                        // device 0.
                        default:
                            devIndex = 0;
                            break;
                    }

                    // usageidToQuery = 0 for ACPI GUID: 5BC24C02-045C-11DC-8AE3-FF1355D89593
                    acpidev.GetTemperatureDeviceData(UsageId, out devs);

                    // If devices not found, throw an exception indicating this
                    if (devs == null || devs.Length == 0)
                    {
                        // Caught below and rethrown with the generic temperature message.
                        throw new Exception("No ACPI Thermal Temperature devices (TSDD) found for usageid: " + UsageId.ToString());
                    }

                    // Found devices, add commands to the list
                    //    Get the value from the device at devIndex, if present
                    if (devs.Length > devIndex)
                    {
                        // Only reached when devIndex is within the array, so a short device list
                        // gives an empty command list instead of an error.
                        cmds.Add(new Intel.PerfTune.HardwareAbstraction.AcpiTemperatureReadCommandMessage((UInt32)devs.GetValue(devIndex), hwResponse, exceptionContext));
                    }
                }
                catch
                {
                    // Any Exceptions generated from the COM call we catch and convert
                    // to an exception containing our custom message
                    //   We can do something with the original exception if we want, but for now
                    //   we make a more understandable exception
                    throw new Exception("Unable to retrieve ACPI Thermal Temperature devices (TSDD) information for usageid: " + UsageId.ToString());
                }
            }


            //********************************************
            // Voltage device
            else if (IdOfItem >= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_START &&
                        IdOfItem <= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_END)
            {
                // The voltage branch mirrors the fan branch: usage id from the range offset, and
                // the first device is read.
                BiosAccessLib.ACPIThermalDeviceClass acpidev = new BiosAccessLib.ACPIThermalDeviceClass();
                System.Array devs = null;
                UInt32 UsageId = 0;

                try
                {
                    // For example, RESERVED_MONITOR_VOLT_START+1 gives usage id 1.
                    UsageId = (UInt32)IdOfItem - (UInt32)Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_START;
                    // usageidToQuery = 0 for ACPI GUID: 5BC24C02-045C-11DC-8AE3-FF1355D89593
                    acpidev.GetVoltageDeviceData(UsageId, out devs);

                    // If devices not found, throw an exception indicating this
                    if (devs == null || devs.Length == 0)
                    {
                        // Caught below and replaced; the caller sees the ItemId-based message.
                        throw new Exception("No ACPI Thermal Voltages devices (VSDD) found for usageid: " + UsageId.ToString());
                    }

                    // Found devices, add commands to the list
                    //    Just get the values from the first device found
                    cmds.Add(new Intel.PerfTune.HardwareAbstraction.AcpiVoltageReadCommandMessage((UInt32)devs.GetValue(0), hwResponse, exceptionContext));
                }
                catch
                {
                    // Unlike the fan and temperature branches, this message names the ItemId
                    // rather than the usage id.
                    throw new Exception("No devices found with ItemId: " + IdOfItem);
                }
            }

            else
            {
                // Only reachable if IdOfItem lies outside all three ranges, which the constructors
                // already reject.
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return cmds;
        }


        /// <summary>
        /// The integer and float subclasses supply the real conversion for their type.
        /// </summary>
        public override T GetValueFromData(object hardwareData)
        {
            // Not the proper generic datatype, don't implement
            // This code doesn't get executed
            throw new Exception("GetValueFromData() must be overridden");
        }


        /// <summary>
        /// Subclasses must override this so that the copy is created with the concrete type.
        /// </summary>
        public override object Clone()
        {
            // Code does not get executed
            throw new Exception("Clone() must be overridden");
        }


    }


    // ========================================================================================

    // Integer specific version
    class AcpiThermalIntegerMonitor : AcpiThermalDataMonitor<UInt16>
    {
        /// <summary>
        /// Fan speeds come back as UInt16 values through this class.
        /// </summary>
        public AcpiThermalIntegerMonitor(Intel.PerfTune.CommonDefs.ItemId item_id, UInt16 range_min, UInt16 range_max)
            : base(item_id, range_min, range_max)
        {
        }

        public AcpiThermalIntegerMonitor(Intel.PerfTune.CommonDefs.ItemId item_id, UInt16 range_min, UInt16 range_max,
            UInt16 normal_min, UInt16 normal_max, UInt16 warning_danger_low, UInt16 warning_danger_high)
            : base(item_id, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {

        }


        /// <summary>
        /// Only fan items are converted here; a temperature or voltage id throws, so those ids
        /// belong in AcpiThermalFloatMonitor.
        /// </summary>
        public override UInt16 GetValueFromData(object hardwareData)
        {
            // Fan speed
            if (IdOfItem >= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_START &&
                IdOfItem <= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_FAN_SPEED_END)
            {
                // The COM object returned this as state value (which should be an unsigned int)
                //   This was converted to an object, use the object deferencing operator to get the
                //   original data type, and save it in the monitor item
                UInt32 UIntSpeed = (UInt32)hardwareData;
                // Convert.ToUInt16 throws OverflowException for speeds above 65535 instead of
                // truncating them.
                UInt16 temp = Convert.ToUInt16(UIntSpeed);
                return temp;
            }

            // A non-fan id given to the integer monitor ends up here.
            throw new Exception("Unhandled ItemId: " + IdOfItem.ToString());
        }


        public override object Clone()
        {
            // Copies the thresholds as well as the range, so the clone uses the seven-argument
            // constructor.
            return new AcpiThermalIntegerMonitor(this.IdOfItem, this.Minimum, this.Maximum,
                this.NormalMin, this.NormalMax, this.LowWarningThreshold, this.HighWarningThreshold);
        }


    }


    // ===================================================================

    // Float specific version
    class AcpiThermalFloatMonitor : AcpiThermalDataMonitor<float>
    {
        public AcpiThermalFloatMonitor(Intel.PerfTune.CommonDefs.ItemId item_id, float range_min, float range_max)
            : base(item_id, range_min, range_max)
        {
        }

        public AcpiThermalFloatMonitor(Intel.PerfTune.CommonDefs.ItemId item_id, float range_min, float range_max,
            float normal_min, float normal_max, float warning_danger_low, float warning_danger_high)
            : base(item_id, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {
        }


        /// <summary>
        /// Temperature and voltage readings are delivered as boxed floats; unboxing any other boxed
        /// type throws InvalidCastException.
        /// </summary>
        public override float GetValueFromData(object hardwareData)
        {
            if ((IdOfItem >= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_START &&
                        IdOfItem <= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_TEMPERATURE_END) ||
                (IdOfItem >= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_START &&
                        IdOfItem <= Intel.PerfTune.CommonDefs.ItemId.RESERVED_MONITOR_VOLT_END))
            {
                // The COM object returned a float (which should be a float)
                //   This was converted to an object, use the object deferencing operator to get the
                //   original data type, and save it in the monitor item
                return (float)hardwareData;
            }

            // Fan ids passed to the float monitor end up here.
            throw new Exception("Unhandled ItemId: " + IdOfItem.ToString());
        }


        public override object Clone()
        {
            // Rebuilt with the same id, range and thresholds.
            return new AcpiThermalFloatMonitor(this.IdOfItem, this.Minimum, this.Maximum,
                this.NormalMin, this.NormalMax, this.LowWarningThreshold, this.HighWarningThreshold);
        }

    }

    // ==========================================================================

    public class IoDataEntry<T> where T : struct, System.IComparable
    {
        // I/O location to write to
        public UInt32 location;

        // Mask to specify which bits of read data are to be used
        // If bit is 1, the destination value will be set to the value of the IoOrMask at that bit.
        //   If bit is 0, the bit will be left unmodified.
        // Specify -1 to allow checking entire 32 bit I/O value
        public T andMask;

        // Specific bits of these mask are to be modified if specified by AndMask
        public T orMask;

        /// <summary>
        /// The masks are stored as given; CheckMatch only recognises byte, UInt16 or UInt32 as T.
        /// </summary>
        public IoDataEntry(UInt32 localIndex, T localAndMask,
            T localOrMask)
        {
            location = localIndex;
            andMask = localAndMask;
            orMask = localOrMask;
        }

        /// <summary>
        /// True when every bit selected by andMask matches the same bit in orMask. Example: andMask
        /// 0x0F, orMask 0x05, testData 0x35 gives 0x05 == 0x05, so it matches. An andMask of zero
        /// always matches.
        /// </summary>
        public bool CheckMatch(T testData)
        {
            // Set to same initial value as when masks are not used
            bool retValue = false;

            // Each supported width converts through the helper so that the bitwise AND runs on a
            // concrete integer type rather than on T.
            if (typeof(T) == typeof(byte))
            {
                byte localAndMask = (byte)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), andMask);
                byte localOrMask = (byte)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), orMask);
                byte localTestData = (byte)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), testData);
                // Mask off bits of the hw value with the andmask
                //   and compare against the ormask
                if ((localAndMask & localTestData) == (localAndMask & localOrMask))
                {
                    retValue = true;
                }
            }
            else if (typeof(T) == typeof(UInt16))
            {
                UInt16 localAndMask = (UInt16)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), andMask);
                UInt16 localOrMask = (UInt16)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), orMask);
                UInt16 localTestData = (UInt16)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), testData);
                // Mask off bits of the hw value with the andmask
                //   and compare against the ormask
                if ((localAndMask & localTestData) == (localAndMask & localOrMask))
                {
                    retValue = true;
                }
            }
            else if (typeof(T) == typeof(UInt32))
            {
                UInt32 localAndMask = (UInt32)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), andMask);
                UInt32 localOrMask = (UInt32)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), orMask);
                UInt32 localTestData = (UInt32)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), testData);
                // Mask off bits of the hw value with the andmask
                //   and compare against the ormask
                if ((localAndMask & localTestData) == (localAndMask & localOrMask))
                {
                    retValue = true;
                }
            }
            else
            {
                // Any other T, including signed types, throws here instead of returning false.
                throw new Exception("Unexpected type conversion in IoDataEntry");
            }

            return retValue;
        }


        // ============================================================

        #region System.Object overrides

        public override int GetHashCode()
        {
            // Built from the same three fields that Equals compares, so equal entries hash alike.
            return location.GetHashCode() ^ andMask.GetHashCode() ^ orMask.GetHashCode();
        }


        /// <summary>
        /// Two entries are equal only when location and both masks match; entries of a different T
        /// or of another type are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            IoDataEntry<T> ToCompare = obj as IoDataEntry<T>;
            if ((object)ToCompare == null)
            {
                return false;
            }

            if (this.location.CompareTo(ToCompare.location) != 0 ||
                this.andMask.CompareTo(ToCompare.andMask) != 0 ||
                this.orMask.CompareTo(ToCompare.orMask) != 0)
            {
                return false;
            }

            return true;
        }


        #endregion


        // =======================================================

        #region Operator Overloads

        public static bool operator ==(IoDataEntry<T> a, IoDataEntry<T> b)
        {
            // Casting to object avoids calling this operator again, so two nulls compare equal and
            // null never equals an instance.
            if ((object)a == null)
            {
                return (object)b == null;
            }
            return a.Equals(b);
        }

        public static bool operator !=(IoDataEntry<T> a, IoDataEntry<T> b)
        {
            // Defined through == so that the null handling stays in one place.
            return !(a == b);
        }

        #endregion

    }


    //                            =================================================

    //       Typed I/O read/modify/write initialization data

    public class IoSettingsInitData<T> where T : struct, System.IComparable
    {
        /// <summary>
        /// Entries are kept in order; Equals compares them position by position.
        /// </summary>
        public List<IoDataEntry<T>> hwValueEntries;

        public IoSettingsInitData()
        {
            hwValueEntries = new List<IoDataEntry<T>>();
        }

        /// <summary>
        /// A List is shared with the caller, not copied; any other ICollection is copied into a
        /// new List. Either replaces the empty list created by this().
        /// </summary>
        public IoSettingsInitData(ICollection<IoDataEntry<T>> initSettings)
            : this()
        {
            hwValueEntries = (initSettings as List<IoDataEntry<T>>) ?? (initSettings != null ? new List<IoDataEntry<T>>(initSettings) : null);
        }

        // Convenience method to allow initializing multiple values
        public IoSettingsInitData(System.Array IndexArray, System.Array AndMasks, System.Array OrMasks)
            : this()
        {
            // The masks must be convertible to T and the three arrays must be the same length; a
            // shorter mask array causes IndexOutOfRangeException in the loop.
            UInt32[] localIndexArray = new UInt32[IndexArray.Length];
            T[] localAndMasks = new T[AndMasks.Length];
            T[] localOrMasks = new T[OrMasks.Length];

            // Copy passed arrays to a local copy; This copies the array
            // and allows conversion to the known return types
            IndexArray.CopyTo(localIndexArray, 0);
            // Array.CopyTo converts elements to T, so an incompatible element type throws during
            // the copy.
            AndMasks.CopyTo(localAndMasks, 0);
            OrMasks.CopyTo(localOrMasks, 0);

            // The loop count comes from IndexArray, so any extra mask elements are ignored.
            for (int i = 0; i < IndexArray.Length; ++i)
            {
                hwValueEntries.Add(new IoDataEntry<T>((UInt32)localIndexArray[i], localAndMasks[i], localOrMasks[i]));
            }
        }

        /// <summary>
        /// Each of these three properties returns a new array in entry order, so editing it does
        /// not change the entries.
        /// </summary>
        public UInt32[] Locations
        {
            get
            {
                UInt32[] locs = new UInt32[hwValueEntries.Count];
                for (int i = 0; i < hwValueEntries.Count; ++i)
                {
                    locs[i] = hwValueEntries[i].location;
                }
                return locs;
            }
        }

        public T[] AndMasks
        {
            get
            {
                T[] locs = new T[hwValueEntries.Count];
                for (int i = 0; i < hwValueEntries.Count; ++i)
                {
                    locs[i] = hwValueEntries[i].andMask;
                }
                return locs;
            }
        }

        public T[] OrMasks
        {
            get
            {
                T[] locs = new T[hwValueEntries.Count];
                for (int i = 0; i < hwValueEntries.Count; ++i)
                {
                    locs[i] = hwValueEntries[i].orMask;
                }
                return locs;
            }
        }


        #region System.Object overrides

        /// <summary>
        /// Based on the entries in order, so equal objects hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            foreach (IoDataEntry<T> entry in hwValueEntries)
            {
                hash = unchecked(hash * 31 + ((object)entry == null ? 0 : entry.GetHashCode()));
            }
            return hash;
        }

        /// <summary>
        /// Equal when both hold the same number of entries and each pair at the same position
        /// compares equal with IoDataEntry's ==; order matters.
        /// </summary>
        public override bool Equals(object obj)
        {
            IoSettingsInitData<T> ToCompare = obj as IoSettingsInitData<T>;
            if ((object)ToCompare == null)
            {
                return false;
            }

            if (hwValueEntries.Count != ToCompare.hwValueEntries.Count)
            {
                return false;
            }

            for (int i = 0; i < hwValueEntries.Count; ++i)
            {
                // Uses the overloaded !=, so the check is value equality and includes null
                // entries.
                if (hwValueEntries[i] != ToCompare.hwValueEntries[i])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion


        #region Operator Overloads

        public static bool operator ==(IoSettingsInitData<T> a, IoSettingsInitData<T> b)
        {
            // Cast to object so the null check does not call this operator again.
            if ((object)a == null)
            {
                return (object)b == null;
            }
            return a.Equals(b);
        }

        public static bool operator !=(IoSettingsInitData<T> a, IoSettingsInitData<T> b)
        {
            return !(a == b);
        }

        #endregion

    }



}
