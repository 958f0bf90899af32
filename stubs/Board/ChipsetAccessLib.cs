// STAND-IN for the driver library ChipsetAccessLib (CPUID and model-specific registers, the CPU
// performance monitor, the chipset watchdog timer and IO ports; a COM interop library on Windows).
// It serves the simulated board of BoardData.cs. MSRs are addressed by MsrAddressCodeEnum code,
// as the real driver's callers address them.
using System;
using System.Diagnostics;
using Board;

namespace ChipsetAccessLib
{
    public interface MsrControl
    {
        void ReadCpuInfo(uint leaf, out Array registers);
        void MsrRead(uint code, out ulong value);
        void MsrReadModifyWrite(uint code, ulong andMask, ulong orMask);
    }

    public class MsrControlClass : MsrControl
    {
        private readonly BoardData m_Board = BoardData.Current;

        /// <summary>EAX, EBX, ECX, EDX of a CPUID leaf; a leaf the processor lacks reads as zeros.</summary>
        public void ReadCpuInfo(uint leaf, out Array registers)
        {
            uint[] regs;
            registers = m_Board.CpuId.TryGetValue(leaf, out regs) ? (uint[])regs.Clone() : new uint[4];
        }

        public void MsrRead(uint code, out ulong value)
        {
            lock (m_Board.Lock)
            {
                if (!m_Board.Msr.TryGetValue(code, out value))
                {
                    throw new InvalidOperationException(string.Format("MSR code 0x{0:X} is not implemented by this processor", code));
                }
            }
        }

        /// <summary>
        /// Replaces the bits set in andMask with those of orMask; the other bits stay.
        /// </summary>
        public void MsrReadModifyWrite(uint code, ulong andMask, ulong orMask)
        {
            lock (m_Board.Lock)
            {
                ulong value;
                MsrRead(code, out value);
                m_Board.Msr[code] = (value & ~andMask) | (orMask & andMask);
            }
        }
    }

    public enum CpuMonEnum
    {
        MONITOR_ALL
    }

    public interface CpuPerfMonitor
    {
        uint ActiveCoreCount { get; }
        UInt64 TurboBoostFrequency { get; }
        Single ThrottlePercent { get; }
        void StartMonitor(CpuMonEnum what);
        void StopMonitor();
    }

    /// <summary>
    /// The CPU performance monitor: while started it reports the board's load figures; stopped, it
    /// reports nothing (zeros).
    /// </summary>
    public class CpuPerfMonitorClass : CpuPerfMonitor
    {
        private readonly BoardData m_Board = BoardData.Current;
        private bool m_Running;

        public uint ActiveCoreCount { get { return m_Running ? BoardData.U(m_Board.CpuMonitor, "activeCores") : 0; } }
        public UInt64 TurboBoostFrequency { get { return m_Running ? BoardData.U(m_Board.CpuMonitor, "turboFrequency") : 0; } }
        public Single ThrottlePercent { get { return m_Running ? (float)BoardData.D(m_Board.CpuMonitor, "throttle") : 0; } }

        public void StartMonitor(CpuMonEnum what)
        {
            m_Running = true;
        }

        public void StopMonitor()
        {
            m_Running = false;
        }
    }

    public interface IChipsetWDTControl
    {
        void WdtIsPresent(out int present);
        void WdtTimeoutOccurred(out int occurred, int clear);
        void WdtGetTimeOutCapabilities(out uint min, out uint max, out uint resolution);
        void WdtGetBiosToOsSupport(out int supported);
        void WdtIsRunning(out int running, out uint currentTimeout, out uint remaining);
        void ClaimWdtControl();
        void WdtStart(uint timeoutMs, int flags);
        void WdtPing();
        void WdtStop();
        void RequestBiosToOsWdt(uint seconds);
    }

    /// <summary>
    /// The chipset watchdog timer: started with a timeout, counted down from the last ping, stopped
    /// on request. The timer is the board's, shared by every control object. Left unpinged past its
    /// timeout it expires: it stops and the board records the timeout, as the real one does across
    /// the reset it causes.
    /// </summary>
    public class ChipsetWDTControlClass : IChipsetWDTControl
    {
        private static readonly Stopwatch s_SinceLastPing = new Stopwatch();
        private static uint s_Timeout;
        private static bool s_Running;
        private static bool s_Claimed;
        private static uint s_BootSeconds;
        private readonly BoardData m_Board = BoardData.Current;

        public void WdtIsPresent(out int present)
        {
            present = m_Board.Watchdog == null ? 0 : (int)BoardData.U(m_Board.Watchdog, "present");
        }

        public void WdtTimeoutOccurred(out int occurred, int clear)
        {
            lock (m_Board.Lock)
            {
                Expire();
                occurred = (int)BoardData.U(m_Board.Watchdog, "timeoutOccurred");
                if (clear != 0)
                {
                    m_Board.Watchdog.SetAttributeValue("timeoutOccurred", 0);
                }
            }
        }

        public void WdtGetTimeOutCapabilities(out uint min, out uint max, out uint resolution)
        {
            min = BoardData.U(m_Board.Watchdog, "min");
            max = BoardData.U(m_Board.Watchdog, "max");
            resolution = BoardData.U(m_Board.Watchdog, "resolution");
        }

        public void WdtGetBiosToOsSupport(out int supported)
        {
            supported = (int)BoardData.U(m_Board.Watchdog, "biosToOs");
        }

        public void WdtIsRunning(out int running, out uint currentTimeout, out uint remaining)
        {
            lock (m_Board.Lock)
            {
                Expire();
                running = s_Running ? 1 : 0;
                currentTimeout = s_Timeout;
                long left = s_Timeout - s_SinceLastPing.ElapsedMilliseconds;
                remaining = s_Running && left > 0 ? (uint)left : 0;
            }
        }

        public void ClaimWdtControl()
        {
            s_Claimed = true;
        }

        public void WdtStart(uint timeoutMs, int flags)
        {
            uint min, max, resolution;
            WdtGetTimeOutCapabilities(out min, out max, out resolution);
            if (timeoutMs < min || timeoutMs > max)
            {
                throw new ArgumentOutOfRangeException("timeoutMs", timeoutMs, "Outside the watchdog's capabilities");
            }
            lock (m_Board.Lock)
            {
                s_Timeout = timeoutMs;
                s_Running = true;
                s_SinceLastPing.Restart();
            }
        }

        public void WdtPing()
        {
            lock (m_Board.Lock)
            {
                Expire();
                if (!s_Running)
                {
                    throw new InvalidOperationException("The watchdog timer is not running");
                }
                s_SinceLastPing.Restart();
            }
        }

        public void WdtStop()
        {
            lock (m_Board.Lock)
            {
                s_Running = false;
                s_SinceLastPing.Reset();
            }
        }

        public void RequestBiosToOsWdt(uint seconds)
        {
            s_BootSeconds = seconds;
        }

        /// <summary>Caller holds the board's lock.</summary>
        private void Expire()
        {
            if (s_Running && s_SinceLastPing.ElapsedMilliseconds > s_Timeout)
            {
                s_Running = false;
                s_SinceLastPing.Reset();
                m_Board.Watchdog.SetAttributeValue("timeoutOccurred", 1);
            }
        }
    }

    /// <summary>
    /// IO ports, including index/data port pairs (a write of the index to the index port selects
    /// the register behind the data port). A read-modify-write replaces the bits set in andMask
    /// with those of orMask.
    /// </summary>
    public class IoControlClass
    {
        private readonly BoardData m_Board = BoardData.Current;

        public void PortIndexIoRead(uint indexPort, uint indexValue, uint dataPort, uint widthBytes, out uint value)
        {
            lock (m_Board.Lock)
            {
                m_Board.IoPorts[indexPort] = indexValue;
                PortIoRead(Indexed(dataPort, indexValue), widthBytes, out value);
            }
        }

        public void PortIndexIoReadModifyWrite(uint indexPort, uint indexValue, uint dataPort, uint andMask, uint orMask, uint widthBytes)
        {
            lock (m_Board.Lock)
            {
                m_Board.IoPorts[indexPort] = indexValue;
                PortIoReadModifyWrite(Indexed(dataPort, indexValue), andMask, orMask, widthBytes);
            }
        }

        public void PortIoRead(uint port, uint widthBytes, out uint value)
        {
            lock (m_Board.Lock)
            {
                m_Board.IoPorts.TryGetValue(port, out value);
                value &= Mask(widthBytes);
            }
        }

        public void PortIoReadModifyWrite(uint port, uint andMask, uint orMask, uint widthBytes)
        {
            lock (m_Board.Lock)
            {
                uint value;
                m_Board.IoPorts.TryGetValue(port, out value);
                uint mask = Mask(widthBytes);
                m_Board.IoPorts[port] = (value & ~(andMask & mask)) | (orMask & andMask & mask);
            }
        }

        private static uint Indexed(uint dataPort, uint indexValue)
        {
            return (indexValue << 16) | (dataPort & 0xFFFF);
        }

        private static uint Mask(uint widthBytes)
        {
            return widthBytes >= 4 ? 0xFFFFFFFF : (1u << (int)(widthBytes * 8)) - 1;
        }
    }
}
