using System;
using Intel.GenericParameters.ReadOnly;

namespace Intel.PerfTune.DeviceData
{
    /// <summary> 
    /// target specific implementation of voltage for serverVoltages
    /// 
    /// NOTE: This list is shared with file ..\ServerUtilities\ProgramSettingsValues.cs
    /// keep them in synch
    /// </summary>
    public enum VoltageImplementationType : byte
    {
        /// <summary> dummy value... not for use</summary>
        CPU,

        /// <summary> 
        /// Memory Controller Hub, AKA Northbridge.
        /// http://bit.ly/18t3mtm
        /// </summary>
        MCH,

        /// <summary> 
        /// Front Side Bus voltage, connecting CPU and Northbridge (MCH)
        /// http://bit.ly/18TJ19W&gt;
        /// </summary>
        FSB,

        /// <summary> I/O Controller Hub, also called Southbridge</summary>
        ICH,

        /// <summary> 
        /// DRAM (Dual In Line Memory Module) voltage generated on board by chipset controller
        /// http://bit.ly/18TJ7WS
        /// </summary>
        MEMORY,

        /// <summary> I/O Hub</summary>
        IOH,

        /// <summary> QuickPath Interface (Index 1) </summary>
        QPI,

        /// <summary> Cache of memory controller (Index 1) </summary>
        UNCORE,

        /// <summary> Offset added to CPU reference voltage</summary>
        CPU_VOLTAGE_OFFSET,

        /// <summary> Platform Controller Hub</summary>
        PCH,

        // the firmware's names for the regulators above
        VoltageImplementationType_VCC = CPU,
        VoltageImplementationType_VCCDDR = MEMORY,
        VoltageImplementationType_VCCQPI = QPI,
        VoltageImplementationType_VCCSA = UNCORE,

        // regulators of later boards
        VoltageImplementationType_VCCP = 10,
        VoltageImplementationType_CStateVoltageNoPmbus,
        VoltageImplementationType_CStateVoltagePmbus,
        VoltageImplementationType_CStateVoltagePllPmbus,
        VoltageImplementationType_VccCstatePllNoPmBus


    }

}
