/*
 * Builds hardware command messages for a setting held in an IO port register, reached either
 * directly or through an index/data port pair. One of the Load...IoData methods must be called
 * first to record the access kind and the ports. The read and apply builders then go through
 * _CheckAccess, which throws while m_DeviceReady is false. Apply emits one read-modify-write for
 * each register entry of the chosen setting, and GetValueFromData maps a register read back to the
 * first setting whose entries all match. The register width used in every message comes from the
 * size of TReg.
 */
namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;
    using Intel.Utilities;

    /// <summary>
    /// A setting selected by GPIO bits behind an IO port (or an index/data port pair): each value
    /// has the register bits (TReg wide) that select it. Memory-mapped registers are not reachable
    /// through the IO driver.
    /// </summary>
    public class IoItemData<TReg, T> : GenericSettingItemData<IoSettingsInitData<TReg>, T>, IIoItemData
        where TReg : struct, IComparable
        where T : struct, IComparable
    {
        private enum IoAccess { None, LegacyPort, LegacyPortIndex, MemoryMapped }

        /// <summary>
        /// Stays None until a Load method runs; read and apply use the plain-port message only for
        /// LegacyPort and the index/data message for every other value.
        /// </summary>
        private IoAccess m_Access = IoAccess.None;
        private uint m_Port;
        /// <summary>
        /// Used only by the index/data messages; the single-port loader leaves it unchanged.
        /// </summary>
        private uint m_IndexPort;

        public IoItemData(ItemId idOfItem, bool valueWritable, bool rebootRequired, SettingModes mode)
            : base(idOfItem, valueWritable, rebootRequired, mode)
        {
        }

        #region IIoItemData
        public void LoadLegacyPortIndexIoData(uint dataPort, uint indexPort)
        {
            m_Access = IoAccess.LegacyPortIndex;
            m_Port = dataPort;
            m_IndexPort = indexPort;
            m_DeviceReady = true;
        }

        public void LoadLegacyPortIoData(uint dataPort)
        {
            m_Access = IoAccess.LegacyPort;
            m_Port = dataPort;
            m_DeviceReady = true;
        }

        /// <summary>
        /// Records the access kind and stores the base address in m_Port but, unlike the two port
        /// loaders, does not set m_DeviceReady.
        /// </summary>
        public void LoadMemoryMappedIoData(uint baseAddress)
        {
            m_Access = IoAccess.MemoryMapped;
            m_Port = baseAddress;
        }
        #endregion

        private uint _Width
        {
            // Register width in bytes from the unmanaged size of TReg, e.g. byte gives 1, ushort
            // 2, uint 4.
            get { return (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(TReg)); }
        }

        private void _CheckAccess()
        {
            if (!m_DeviceReady)
            {
                throw new DeviceNotPresentException("No IO port access for " + IdOfItem + " (" + m_Access + ")");
            }
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // IO items need no initialization step, so the list is empty.
            return new List<IHardwareCommandMessage>();
        }

        /// <summary>
        /// The port's register, or the register behind the index/data pair at the index the
        /// settings use.
        /// </summary>
        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            _CheckAccess();
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            if (m_Access == IoAccess.LegacyPort)
            {
                msgEntries.Add(new PortIoReadCommandMessage(m_Port, _Width, hwResponse, exceptionContext));
            }
            else
            {
                // Any access other than LegacyPort takes this branch, and the index written to the
                // index port is _IndexValue.
                msgEntries.Add(new PortIndexIoReadCommandMessage(m_Port, m_IndexPort, _IndexValue, _Width, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            _CheckAccess();
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            // One message for each entry of the applied setting, in entry order; each clears the
            // and-mask bits and sets the or-mask bits at the same port and width.
            foreach (IoDataEntry<TReg> entry in GetInstance(appliedSetting).GenericSettingHardwareData.hwValueEntries)
            {
                // Convert.ToUInt32 throws OverflowException for a negative mask, so TReg masks
                // must lie in 0..uint.MaxValue.
                uint andMask = Convert.ToUInt32(entry.andMask);
                uint orMask = Convert.ToUInt32(entry.orMask);
                if (m_Access == IoAccess.LegacyPort)
                {
                    msgEntries.Add(new PortIoReadModifyWriteCommandMessage(m_Port, andMask, orMask, _Width, hwResponse, exceptionContext));
                }
                else
                {
                    msgEntries.Add(new PortIndexIoReadModifyWriteCommandMessage(m_Port, m_IndexPort, _IndexValue, andMask, orMask, _Width, hwResponse, exceptionContext));
                }
            }
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // Every call throws, so callers must not request a commit for an IO item.
            throw new Exception("IO Devices do not support Commit messages");
        }

        private uint _IndexValue
        {
            // Location of the first register entry across all settings in load order, or 0 when
            // there are none; this one index serves reads and writes for every setting.
            get { return m_Settings.SelectMany(s => s.GenericSettingHardwareData.hwValueEntries).Select(e => e.location).FirstOrDefault(); }
        }

        /// <summary>
        /// The value whose register bits all match the register read.
        /// </summary>
        public override T GetValueFromData(object hardwareData)
        {
            // Only the first value read is used, converted to TReg so the entries can test their
            // masks against it.
            TReg read = (TReg)TypeHelperFunctions.ConvertNumericIComparable(typeof(TReg), (IComparable)_ReadValues(hardwareData)[0]);
            foreach (GenericSetting<IoSettingsInitData<TReg>, T> setting in m_Settings)
            {
                // The first match in load order wins; a setting with no entries matches any read
                // because All is true on an empty list.
                if (setting.GenericSettingHardwareData.hwValueEntries.All(e => e.CheckMatch(read)))
                {
                    return setting.Value;
                }
            }
            throw new Exception("Data does not match any items in the IO device settings table.");
        }

        public override object Clone()
        {
            IoItemData<TReg, T> clone = new IoItemData<TReg, T>(IdOfItem, IsValueWritable, IsRebootRequired, Mode);
            clone.m_Access = m_Access;
            clone.m_Port = m_Port;
            clone.m_IndexPort = m_IndexPort;
            clone.m_DeviceReady = m_DeviceReady;
            // The clone gets a new list filled from this one in the same order, so adding settings
            // to either list does not change the other.
            clone.m_Settings.AddRange(m_Settings);
            return clone;
        }
    }
}
