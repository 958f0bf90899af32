// STAND-IN: not the board's driver. This is the simulated board behind the stand-in driver
// libraries BiosAccessLib, SmbusAccessLib and ChipsetAccessLib. It loads one board from
// board.xml (beside this assembly, or the file named by the AppDomain data "Board.DataFile")
// and keeps its state for the life of the process: a write changes what later reads return.
// The BIOS entries asked for the next boot are kept in <data file>.nextboot, as the BIOS keeps
// them over a restart: each later process that loads the board boots with them (delete the file
// to boot as the data file says).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Board
{
    /// <summary>
    /// Builds the board once, on the first read of Current under a static lock, by indexing
    /// board.xml's elements into per-kind dictionaries keyed by an id attribute cast to a byte,
    /// where a later element with the same key replaces an earlier one; a missing numeric attribute
    /// reads as 0, or as NaN through D, and each line of the nextboot file sets both the at-boot
    /// and the next-boot entry of one setting.
    /// </summary>
    internal sealed class BoardData
    {
        private static BoardData s_Board;
        private static readonly object s_Lock = new object();

        internal readonly object Lock = new object();
        internal readonly Dictionary<uint, uint[]> CpuId = new Dictionary<uint, uint[]>();
        internal readonly Dictionary<uint, ulong> Msr = new Dictionary<uint, ulong>();
        internal readonly Dictionary<byte, byte[]> Smbus = new Dictionary<byte, byte[]>();
        internal readonly Dictionary<uint, uint> IoPorts = new Dictionary<uint, uint>();
        internal readonly Dictionary<byte, XElement> Clocks = new Dictionary<byte, XElement>();
        internal readonly Dictionary<byte, XElement> BiosSettings = new Dictionary<byte, XElement>();
        internal readonly Dictionary<byte, XElement> SmbusVoltages = new Dictionary<byte, XElement>();
        internal readonly Dictionary<byte, XElement> GpioVoltages = new Dictionary<byte, XElement>();
        internal readonly Dictionary<byte, XElement> Heceta = new Dictionary<byte, XElement>();
        internal readonly Dictionary<byte, XElement> Qst = new Dictionary<byte, XElement>();
        internal readonly Dictionary<string, Dictionary<uint, uint[]>> AcpiUsages = new Dictionary<string, Dictionary<uint, uint[]>>();
        internal readonly Dictionary<uint, double> AcpiValues = new Dictionary<uint, double>();
        internal readonly Dictionary<byte, ushort> BiosAtBoot = new Dictionary<byte, ushort>();
        internal readonly Dictionary<byte, ushort> BiosNextBoot = new Dictionary<byte, ushort>();
        internal XElement Watchdog;
        internal XElement CpuMonitor;
        internal string NextBootFile;

        internal static BoardData Current
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Board == null)
                    {
                        string path = AppDomain.CurrentDomain.GetData("Board.DataFile") as string;
                        if (path == null)
                        {
                            path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(BoardData).Assembly.CodeBase).LocalPath), "board.xml");
                        }
                        s_Board = new BoardData(XDocument.Load(path).Root);
                        s_Board.NextBootFile = path + ".nextboot";
                        if (File.Exists(s_Board.NextBootFile))
                        {
                            foreach (uint[] entry in File.ReadAllLines(s_Board.NextBootFile).Select(Numbers))
                            {
                                s_Board.BiosAtBoot[(byte)entry[0]] = s_Board.BiosNextBoot[(byte)entry[0]] = (ushort)entry[1];
                            }
                        }
                    }
                    return s_Board;
                }
            }
        }

        private BoardData(XElement root)
        {
            foreach (XElement e in root.Elements("cpuid"))
            {
                CpuId[U(e, "leaf")] = new uint[] { U(e, "eax"), U(e, "ebx"), U(e, "ecx"), U(e, "edx") };
            }
            foreach (XElement e in root.Elements("msr"))
            {
                Msr[U(e, "code")] = ulong.Parse(Hex(e.Attribute("value").Value), NumberStyles.HexNumber);
            }
            foreach (XElement e in root.Elements("smbus"))
            {
                byte[] regs = new byte[256];
                foreach (XElement r in e.Elements("reg"))
                {
                    byte[] run = HexBytes(r.Attribute("values").Value);
                    Array.Copy(run, 0, regs, (int)U(r, "at"), run.Length);
                }
                Smbus[(byte)U(e, "address")] = regs;
            }
            foreach (XElement e in root.Elements("io"))
            {
                IoPorts[U(e, "port")] = U(e, "value");
            }
            Index(root, "clock", "type", Clocks);
            Index(root, "bios", "id", BiosSettings);
            Index(root, "smbusVoltage", "type", SmbusVoltages);
            Index(root, "gpioVoltage", "type", GpioVoltages);
            Index(root, "heceta", "index", Heceta);
            Index(root, "qst", "index", Qst);
            foreach (XElement e in BiosSettings.Values)
            {
                BiosAtBoot[(byte)U(e, "id")] = (ushort)U(e, "atBoot");
            }
            foreach (XElement e in root.Elements("acpi"))
            {
                string kind = e.Attribute("kind").Value;
                if (!AcpiUsages.ContainsKey(kind))
                {
                    AcpiUsages[kind] = new Dictionary<uint, uint[]>();
                }
                AcpiUsages[kind][U(e, "usage")] = e.Elements("device").Select(d => U(d, "handle")).ToArray();
                foreach (XElement d in e.Elements("device"))
                {
                    AcpiValues[U(d, "handle")] = D(d, "value");
                }
            }
            Watchdog = root.Element("watchdog");
            CpuMonitor = root.Element("cpuMonitor");
        }

        private static void Index(XElement root, string name, string key, Dictionary<byte, XElement> into)
        {
            foreach (XElement e in root.Elements(name))
            {
                into[(byte)U(e, key)] = e;
            }
        }

        /// <summary>
        /// Reads one register of the device at an SMBus address; an address nothing answers at
        /// fails as the bus does.
        /// </summary>
        internal byte[] SmbusDevice(byte address)
        {
            byte[] regs;
            if (!Smbus.TryGetValue(address, out regs))
            {
                throw new InvalidOperationException(string.Format("No SMBus device answers at address 0x{0:X2}", address));
            }
            return regs;
        }

        #region Attribute parsing
        private static string Hex(string s)
        {
            s = s.Trim();
            return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? s.Substring(2) : s;
        }

        internal static uint U(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            if (a == null)
            {
                return 0;
            }
            string s = a.Value.Trim();
            return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.Parse(Hex(s), NumberStyles.HexNumber)
                : uint.Parse(s, CultureInfo.InvariantCulture);
        }

        internal static double D(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? double.NaN : double.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static bool B(XElement e, string name)
        {
            return U(e, name) != 0;
        }

        /// <summary>A register run: space-separated two-digit hex bytes.</summary>
        internal static byte[] HexBytes(string s)
        {
            return s.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => byte.Parse(t, NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>Space-separated numbers, hex with 0x or decimal.</summary>
        internal static uint[] Numbers(string s)
        {
            if (s == null)
            {
                return new uint[0];
            }
            return s.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    ? uint.Parse(t.Substring(2), NumberStyles.HexNumber)
                    : uint.Parse(t, CultureInfo.InvariantCulture))
                .ToArray();
        }

        internal static byte[] Bytes(XElement e, string name)
        {
            XAttribute a = e == null ? null : e.Attribute(name);
            return Numbers(a == null ? null : a.Value).Select(v => (byte)v).ToArray();
        }

        #endregion
    }
}
