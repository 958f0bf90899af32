// STAND-IN for the driver library BiosAccessLib (firmware tables, BIOS settings and ACPI thermal
// devices; a COM interop library on Windows). It serves the simulated board of BoardData.cs with
// the types and members the server calls.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Board;

namespace BiosAccessLib
{
    public interface BiosTableAccess
    {
        void GetSmbusClockDevice(byte type, out SmbusClockDevice device);
        void GetBiosSettingDevice(byte id, out BiosSettingDevice device);
        void GetSmbusVoltageDevice(byte type, out SmbusVoltageDevice device);
        void GetGpioVoltageDevice(byte type, out GpioVoltageDevice device);
        void GetQstThermalDevice(byte index, out QstThermalDevice device);
        void GetHecetaThermalDevice(byte index, out HecetaThermalDevice device);
    }

    /// <summary>
    /// The firmware's device tables; a device the board lacks comes back as null.
    /// </summary>
    public class BiosTableAccessClass : BiosTableAccess
    {
        private readonly BoardData m_Board = BoardData.Current;

        public void GetSmbusClockDevice(byte type, out SmbusClockDevice device)
        {
            XElement e;
            device = m_Board.Clocks.TryGetValue(type, out e) ? new SmbusClockDevice(e) : null;
        }

        public void GetBiosSettingDevice(byte id, out BiosSettingDevice device)
        {
            XElement e;
            device = m_Board.BiosSettings.TryGetValue(id, out e) ? new BiosSettingDevice(e) : null;
        }

        public void GetSmbusVoltageDevice(byte type, out SmbusVoltageDevice device)
        {
            XElement e;
            device = m_Board.SmbusVoltages.TryGetValue(type, out e) ? new SmbusVoltageDevice(e) : null;
        }

        public void GetGpioVoltageDevice(byte type, out GpioVoltageDevice device)
        {
            XElement e;
            device = m_Board.GpioVoltages.TryGetValue(type, out e) ? new GpioVoltageDevice(e) : null;
        }

        public void GetQstThermalDevice(byte index, out QstThermalDevice device)
        {
            device = m_Board.Qst.ContainsKey(index) ? new QstThermalDevice() : null;
        }

        public void GetHecetaThermalDevice(byte index, out HecetaThermalDevice device)
        {
            XElement e;
            device = m_Board.Heceta.TryGetValue(index, out e) ? new HecetaThermalDevice(e) : null;
        }
    }

    /// <summary>
    /// A clock generator on the SMBus: each setting entry is a frequency with the block bytes
    /// (index, and-mask of the bits written, their values, ignore-on-read flag) that select it.
    /// </summary>
    public class SmbusClockDevice
    {
        private readonly XElement m_Data;

        internal SmbusClockDevice(XElement data)
        {
            m_Data = data;
        }

        public ushort SettingsEntryCount { get { return (ushort)m_Data.Elements("entry").Count(); } }
        public bool PciDerivedClock { get { return BoardData.B(m_Data, "pciDerived"); } }
        public float PciClockRatio { get { return (float)BoardData.D(m_Data, "pciRatio"); } }
        public byte SmbusAddress { get { return (byte)BoardData.U(m_Data, "smbus"); } }

        public void GetInitByteCountData(out byte byteCount, out byte startBit, out byte endBit)
        {
            byteCount = (byte)BoardData.U(m_Data, "byteCount");
            startBit = (byte)BoardData.U(m_Data, "startBit");
            endBit = (byte)BoardData.U(m_Data, "endBit");
        }

        public void GetSettingEntryEx(ushort entry, out float value, out ushort dataByte, out Array settingBytes, out Array maskBytes, out Array valueBytes, out Array verifyBytes)
        {
            XElement e = m_Data.Elements("entry").ElementAt(entry);
            dataByte = (ushort)BoardData.U(e, "dataByte");
            ReadEntry(e, "index", out value, out settingBytes, out maskBytes, out valueBytes, out verifyBytes);
        }

        /// <summary>The value is NaN when the board has no auto mode for this clock.</summary>
        public void GetAutoModeInfoEx(out float value, out Array settingBytes, out Array maskBytes, out Array valueBytes, out Array verifyBytes)
        {
            ReadEntry(m_Data.Element("auto"), "index", out value, out settingBytes, out maskBytes, out valueBytes, out verifyBytes);
        }

        /// <summary>
        /// One table entry: its value and the register bytes (named by registerAttribute), masks
        /// and ignore-on-read flags that select it; NaN for a missing entry.
        /// </summary>
        internal static void ReadEntry(XElement e, string registerAttribute, out float value, out Array settingBytes, out Array maskBytes, out Array valueBytes, out Array verifyBytes)
        {
            value = e == null ? float.NaN : (float)BoardData.D(e, "value");
            settingBytes = BoardData.Bytes(e, registerAttribute);
            maskBytes = BoardData.Bytes(e, "and");
            valueBytes = BoardData.Bytes(e, "or");
            verifyBytes = BoardData.Bytes(e, "ignoreOnRead").Select(b => (int)b).ToArray();
        }
    }

    /// <summary>
    /// A BIOS setting: a table of entries (value and data type) and the default entry.
    /// </summary>
    public class BiosSettingDevice
    {
        private readonly XElement m_Data;

        internal BiosSettingDevice(XElement data)
        {
            m_Data = data;
        }

        public ushort SettingEntryCount { get { return (ushort)m_Data.Elements("entry").Count(); } }
        public ushort DefaultSetting { get { return (ushort)BoardData.U(m_Data, "default"); } }

        public void GetSettingEntry(ushort entry, out float value, out byte dataType)
        {
            XElement e = m_Data.Elements("entry").ElementAt(entry);
            value = (float)BoardData.D(e, "value");
            dataType = (byte)BoardData.U(e, "type");
        }
    }

    /// <summary>
    /// A voltage regulator on the SMBus: each entry is a voltage with the register writes
    /// (command, and-mask, or-mask, ignore-on-read flag) that select it.
    /// </summary>
    public class SmbusVoltageDevice
    {
        private readonly XElement m_Data;

        internal SmbusVoltageDevice(XElement data)
        {
            m_Data = data;
        }

        public ushort SettingsEntryCount { get { return (ushort)m_Data.Elements("entry").Count(); } }
        public byte SmbusAddress { get { return (byte)BoardData.U(m_Data, "smbus"); } }

        public void GetByteSettingEntryEx(uint entry, out float value, out Array commands, out Array andMasks, out Array orMasks, out Array ignoreOnRead)
        {
            SmbusClockDevice.ReadEntry(m_Data.Elements("entry").ElementAt((int)entry), "command", out value, out commands, out andMasks, out orMasks, out ignoreOnRead);
        }
    }

    /// <summary>
    /// A voltage selected by GPIO bits behind an IO port (ioType 2) or memory-mapped register
    /// (ioType 1).
    /// </summary>
    public class GpioVoltageDevice
    {
        private readonly XElement m_Data;

        internal GpioVoltageDevice(XElement data)
        {
            m_Data = data;
        }

        public ushort SettingEntryCount { get { return (ushort)m_Data.Elements("entry").Count(); } }

        public void GetGpioVoltageData(out uint port, out byte ioType, out bool isIndexedPort, out uint portIndex, out byte ioRegSizeBits)
        {
            port = BoardData.U(m_Data, "port");
            ioType = (byte)BoardData.U(m_Data, "ioType");
            isIndexedPort = BoardData.B(m_Data, "indexed");
            portIndex = BoardData.U(m_Data, "portIndex");
            ioRegSizeBits = (byte)BoardData.U(m_Data, "bits");
        }

        public void GetSettingEntry(ushort entry, out float value, out ushort numValues)
        {
            XElement e = m_Data.Elements("entry").ElementAt(entry);
            value = (float)BoardData.D(e, "value");
            numValues = (ushort)e.Elements("bit").Count();
        }

        public void GetValueEntry(ushort entry, byte index, out uint mask, out uint value, out uint bitNumber)
        {
            XElement e = m_Data.Elements("entry").ElementAt(entry).Elements("bit").ElementAt(index);
            mask = BoardData.U(e, "mask");
            value = BoardData.U(e, "value");
            bitNumber = BoardData.U(e, "number");
        }
    }

    /// <summary>A QST thermal controller; only its presence is reported.</summary>
    public class QstThermalDevice
    {
    }

    /// <summary>
    /// The firmware's description of the Heceta fan/thermal chip: its SMBus address and which
    /// fans, zones and PWM outputs the board wires.
    /// </summary>
    public class HecetaThermalDevice
    {
        private readonly XElement m_Data;

        internal HecetaThermalDevice(XElement data)
        {
            m_Data = data;
        }

        public void GetSmbusAddress(out byte address)
        {
            address = (byte)BoardData.U(m_Data, "address");
        }

        public void GetFanTachUsage(byte tach, out byte usage)
        {
            usage = (byte)BoardData.U(Numbered("tach", tach), "usage");
        }

        public void GetTempUsage(byte zone, out int isSupported, out byte usage)
        {
            XElement e = Numbered("zone", zone);
            isSupported = (int)BoardData.U(e, "supported");
            usage = (byte)BoardData.U(e, "usage");
        }

        public void GetPwmInfo(byte pwm, out int isSupported, out Array fanUsages)
        {
            XElement e = Numbered("pwm", pwm);
            isSupported = (int)BoardData.U(e, "supported");
            fanUsages = BoardData.Bytes(e, "fans");
        }

        public void GetTControlTemp(out float temperature)
        {
            temperature = (float)BoardData.D(m_Data, "tcontrol");
        }

        private XElement Numbered(string name, byte n)
        {
            XElement e = m_Data.Elements(name).FirstOrDefault(x => BoardData.U(x, "n") == n);
            if (e == null)
            {
                throw new ArgumentOutOfRangeException(name, n, "The board has no such " + name);
            }
            return e;
        }
    }

    /// <summary>
    /// The ACPI thermal devices: for a usage id, the handles of the devices that report it; for a
    /// handle, its current reading.
    /// </summary>
    public interface ACPIThermalDevice
    {
        void GetTemperatureDeviceData(uint usageId, out Array devices);
        void GetVoltageDeviceData(uint usageId, out Array devices);
        void GetFanDeviceData(uint usageId, out Array devices);
        void ReadTemperature(uint device, out float temperature);
        void ReadVoltage(uint device, out float voltage);
        void ReadFanSpeed(uint device, out uint rpm);
    }

    public class ACPIThermalDeviceClass : ACPIThermalDevice
    {
        private readonly BoardData m_Board = BoardData.Current;

        public void GetTemperatureDeviceData(uint usageId, out Array devices)
        {
            devices = Devices("temperature", usageId);
        }

        public void GetVoltageDeviceData(uint usageId, out Array devices)
        {
            devices = Devices("voltage", usageId);
        }

        public void GetFanDeviceData(uint usageId, out Array devices)
        {
            devices = Devices("fan", usageId);
        }

        public void ReadTemperature(uint device, out float temperature)
        {
            temperature = (float)Value(device);
        }

        public void ReadVoltage(uint device, out float voltage)
        {
            voltage = (float)Value(device);
        }

        public void ReadFanSpeed(uint device, out uint rpm)
        {
            rpm = (uint)Value(device);
        }

        private Array Devices(string kind, uint usageId)
        {
            System.Collections.Generic.Dictionary<uint, uint[]> usages;
            uint[] handles;
            if (m_Board.AcpiUsages.TryGetValue(kind, out usages) && usages.TryGetValue(usageId, out handles))
            {
                return (uint[])handles.Clone();
            }
            return new uint[0];
        }

        private double Value(uint device)
        {
            double value;
            if (!m_Board.AcpiValues.TryGetValue(device, out value))
            {
                throw new ArgumentException(string.Format("No ACPI thermal device has the handle 0x{0:X}", device));
            }
            return value;
        }
    }

    /// <summary>
    /// The BIOS settings store: the entry each setting booted with, and the entry asked for the
    /// next boot.
    /// </summary>
    public class BiosSettingControlClass
    {
        private readonly BoardData m_Board = BoardData.Current;

        public void ReadSettingActiveAtBoot(byte settingId, ref ushort value)
        {
            lock (m_Board.Lock)
            {
                if (!m_Board.BiosAtBoot.TryGetValue(settingId, out value))
                {
                    throw new ArgumentException("The BIOS has no setting " + settingId);
                }
            }
        }

        public void WriteSettingForNextBoot(byte settingId, ushort value)
        {
            lock (m_Board.Lock)
            {
                if (!m_Board.BiosAtBoot.ContainsKey(settingId))
                {
                    throw new ArgumentException("The BIOS has no setting " + settingId);
                }
                m_Board.BiosNextBoot[settingId] = value;
                File.WriteAllLines(m_Board.NextBootFile, m_Board.BiosNextBoot.Select(e => e.Key + " " + e.Value));
            }
        }

        public void ReadSettingForNextBoot(byte settingId, ref ushort value)
        {
            lock (m_Board.Lock)
            {
                if (!m_Board.BiosNextBoot.TryGetValue(settingId, out value))
                {
                    ReadSettingActiveAtBoot(settingId, ref value);
                }
            }
        }
    }
}
