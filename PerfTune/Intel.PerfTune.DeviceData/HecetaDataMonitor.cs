/*
 * Builds the SMBus byte-read messages that fetch one raw Heceta reading: a fan tachometer byte
 * pair, a temperature zone byte or a voltage rail byte, picked by which ItemId range the monitor's
 * id falls in. The constructors check that id against those ranges up front, and GetReadMessage
 * repeats the same range tests to choose its registers. Turning the raw bytes into a value, and
 * cloning, are left to subclasses, because the base versions of GetValueFromData and Clone only
 * throw. No initialization messages are produced.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData.Fans;
using Intel.PerfTune.HardwareAbstraction;
namespace Intel.PerfTune.DeviceData
{
    using HecetaInfo = Intel.PerfTune.DeviceData.Thermals.HecetaInfo;

    internal abstract class HecetaDataMonitor<T> : MonitorItemData<T>
        where T : struct, IComparable
    {

        /// <summary>
        /// Accepts only temperature or voltage-rail ids. Fan-speed ids are rejected by this
        /// overload and need the seven-argument one. The check runs after the base constructor has
        /// already stored the range.
        /// </summary>
        public HecetaDataMonitor(ItemId item_id, T range_min, T range_max)
            : base(item_id, range_min, range_max)
        {
            if ((!((ItemId.UNKNOWN_OTHER_TEMPERATURE_MONITOR <= item_id) && (item_id <= ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR))) &&
                (!((ItemId.UNKNOWN_OTHER_VOLT_RAIL_MONITOR <= item_id) && (item_id <= ItemId.PCH_VOLTAGE_MONITOR))))
            {
                throw new ArgumentException("item_id is not valid for this class: " + item_id, "item_id");
            }
        }

        /// <summary>
        /// Same range check as the three-argument overload, but the reserved fan-speed range is
        /// accepted as well.
        /// </summary>
        public HecetaDataMonitor(ItemId item_id, T range_min, T range_max, T normal_min, T normal_max,
            T warning_danger_low, T warning_danger_high)
            : base(item_id, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {
            if ((!((ItemId.UNKNOWN_OTHER_TEMPERATURE_MONITOR <= item_id) && (item_id <= ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR))) &&
                (!((ItemId.UNKNOWN_OTHER_VOLT_RAIL_MONITOR <= item_id) && (item_id <= ItemId.PCH_VOLTAGE_MONITOR))) &&
                (!((ItemId.RESERVED_MONITOR_FAN_SPEED_START <= item_id) && (item_id <= ItemId.RESERVED_MONITOR_FAN_SPEED_END))))
            {
                throw new ArgumentException("item_id is not valid for this class: " + item_id, "item_id");
            }
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            // No initialization is required because the resultant values are not written to the
            // diskstore device.
            return new List<IHardwareCommandMessage>();
        }

        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            var reads = new List<IHardwareCommandMessage>();

            // Fan-speed ids go through the fan usage table. The id's offset from
            // RESERVED_MONITOR_FAN_SPEED_START indexes MappingFanUsageToFanIndex, whose entry is
            // treated as one-based, hence the minus one.
            if ((ItemId.RESERVED_MONITOR_FAN_SPEED_START <= IdOfItem) && (IdOfItem <= ItemId.RESERVED_MONITOR_FAN_SPEED_END))
            {
                var usage = (byte) (HecetaInfo.TheHeceta.MappingFanUsageToFanIndex[(byte) (IdOfItem -
                                                                                            ItemId
                                                                                                .RESERVED_MONITOR_FAN_SPEED_START)]
                                    - 1);

                // Each fan owns two consecutive registers starting at Fan1TachLower. For a usage
                // index of 2 the reads go to Fan1TachLower + 4 and then Fan1TachLower + 5. The
                // lower register is listed first, and the fan-speed subclass takes element 0 as
                // the low byte and element 1 as the high byte.
                reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                    (byte) ((byte) HecetaSmbusRegisters.Fan1TachLower + ((byte) (usage*2))),
                    hwResponse, exceptionContext));

                reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                    (byte)((byte)HecetaSmbusRegisters.Fan1TachLower + ((byte)((usage * 2) + 1))),
                    hwResponse, exceptionContext));
            }
            else if ((ItemId.UNKNOWN_OTHER_TEMPERATURE_MONITOR <= IdOfItem) && (IdOfItem <= ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR))
            {
                // Temperature ids likewise index MappingTempUsageToZoneIndex by their offset from
                // UNKNOWN_OTHER_TEMPERATURE_MONITOR and subtract one to get a zero-based zone. In
                // an unchecked context, a table entry of zero wraps to 255 after the byte cast.
                var daZone =
                    (byte)
                        (HecetaInfo.TheHeceta.MappingTempUsageToZoneIndex[(byte) (IdOfItem - ItemId.UNKNOWN_OTHER_TEMPERATURE_MONITOR)] -
                         1);

                // Zones below MAXIMUM_NUMBER_OF_ZONES_SUPPORTED read RemoteZone1Temp plus the zone
                // index; for example, zone 1 reads RemoteZone1Temp + 1. Any other value, including
                // a wrapped 255, falls through to the fixed register in the else branch.
                if (daZone < (byte)HecetaSmbusZoneRegisters.MAXIMUM_NUMBER_OF_ZONES_SUPPORTED)
                {
                    reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                        (byte) ((byte) HecetaSmbusRegisters.RemoteZone1Temp + daZone), hwResponse,
                        exceptionContext));
                }
                else
                {
                    reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                        0x33, hwResponse,
                        exceptionContext));
                }
            }
            else if ((ItemId.UNKNOWN_OTHER_VOLT_RAIL_MONITOR <= IdOfItem) && (IdOfItem <= ItemId.PCH_VOLTAGE_MONITOR))
            {
                // Each voltage rail reads exactly one fixed register. Ids inside the voltage range
                // that have no case here throw in the default.
                switch (IdOfItem)
                {
                    case ItemId.POS_12_VOLT_RAIL_MONITOR:
                        reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                            0x24, hwResponse, exceptionContext));
                            break;
                    case ItemId.POS_5_VOLT_RAIL_MONITOR:
                        reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                            0x23, hwResponse, exceptionContext));
                            break;
                    case ItemId.POS_3_3_VOLT_RAIL_MONITOR:
                        reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                            0x22, hwResponse, exceptionContext));
                            break;
                    case ItemId.PROC1_VOLTAGE_MONITOR:
                        reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                            0x21, hwResponse, exceptionContext));
                            break;
                    case ItemId.MCH_VOLTAGE_MONITOR:
                            reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                                0x20, hwResponse, exceptionContext));
                            break;
                    case ItemId.UNCORE_VOLTAGE_MONITOR:
                            // UNCORE_VOLTAGE_MONITOR has a register only on ONSEMI parts. For any
                            // other vendor, building the read throws instead of returning a
                            // partial list.
                            if(HecetaInfo.TheHecetaVendor == HecetaInfo.HecetaVendor.ONSEMI)
                            {
                                reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                                    0x1E, hwResponse, exceptionContext)); 
                            }
                            else
                            {
                                throw new Exception(IdOfItem + " is not handled for non-OnSemi Heceta parts");
                            }
                            break;
                    // This reads the same register as MCH_VOLTAGE_MONITOR.
                    case ItemId.IOH_VOLTAGE_MONITOR:
                            reads.Add(new SmbusByteReadCommandMessage(HecetaInfo.TheHecetaSmbusAddress,
                                0x20, hwResponse, exceptionContext));
                            break;
                    default:
                            throw new Exception("Unhandled ItemId: " + IdOfItem);
                }
            }
            else
            {
                // Reached only by ids that fall outside all three ranges.
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return reads;
        }

        /// <summary>
        /// Subclasses replace this with the conversion for their value type; calling the base
        /// version always throws.
        /// </summary>
        public override T GetValueFromData(object hardwareData)
        {
            throw new Exception("GetValueFromData() must be overridden");
        }

        /// <summary>
        /// Each concrete monitor supplies its own copy carrying its range and thresholds; this base
        /// version always throws.
        /// </summary>
        public override object Clone()
        {
            throw new Exception("Clone() must be overridden");
        }
    }
}
