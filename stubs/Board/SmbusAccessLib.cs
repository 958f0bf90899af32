// STAND-IN for the driver library SmbusAccessLib (SMBus access; a COM interop library on
// Windows). It reads and writes the register files of the simulated board's SMBus devices
// (BoardData.cs): the Heceta fan/thermal chip, the clock generator, the voltage regulator and the
// DIMM's SPD.
using Board;

namespace SmbusAccessLib
{
    public class SmbusControlClass
    {
        private readonly BoardData m_Board = BoardData.Current;

        public void ByteRead(byte address, byte register, out byte value)
        {
            lock (m_Board.Lock)
            {
                value = m_Board.SmbusDevice(address)[register];
            }
        }

        /// <summary>Reads two registers, the low byte first.</summary>
        public void WordRead(byte address, byte register, out ushort value)
        {
            lock (m_Board.Lock)
            {
                byte[] regs = m_Board.SmbusDevice(address);
                value = (ushort)(regs[register] | (regs[(byte)(register + 1)] << 8));
            }
        }

        /// <summary>
        /// Replaces the bits set in andMask with those of orMask; the other bits stay.
        /// </summary>
        public void ByteReadModifyWrite(byte address, byte register, byte andMask, byte orMask)
        {
            lock (m_Board.Lock)
            {
                byte[] regs = m_Board.SmbusDevice(address);
                regs[register] = (byte)((regs[register] & ~andMask) | (orMask & andMask));
            }
        }
    }
}
