using System;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// Base of the ACPI thermal reads: one device handle from the ACPI thermal device tables.
    /// </summary>
    public abstract class AcpiReadCommandMessage : BaseHardwareCommandMessage
    {
        protected UInt32 m_Device;
        protected BiosAccessLib.ACPIThermalDevice m_Acpi;

        protected AcpiReadCommandMessage(UInt32 device, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(cmdResponse, exceptionContext)
        {
            m_Device = device;
        }

        internal override void Bind(HardwareCommandProcessor processor)
        {
            m_Acpi = processor.Acpi;
            m_DeviceReady = m_Acpi != null;
        }
    }

    /// <summary>Reads an ACPI fan's speed; answers a boxed UInt32 (rpm).</summary>
    public class AcpiFanspeedReadCommandMessage : AcpiReadCommandMessage
    {
        public AcpiFanspeedReadCommandMessage(UInt32 device, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(device, cmdResponse, exceptionContext)
        {
        }

        protected override object _Execute()
        {
            UInt32 rpm;
            m_Acpi.ReadFanSpeed(m_Device, out rpm);
            return rpm;
        }
    }

    /// <summary>Reads an ACPI temperature sensor; answers a boxed float (degrees C).</summary>
    public class AcpiTemperatureReadCommandMessage : AcpiReadCommandMessage
    {
        public AcpiTemperatureReadCommandMessage(UInt32 device, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(device, cmdResponse, exceptionContext)
        {
        }

        protected override object _Execute()
        {
            float temperature;
            m_Acpi.ReadTemperature(m_Device, out temperature);
            return temperature;
        }
    }

    /// <summary>Reads an ACPI voltage sensor; answers a boxed float (volts).</summary>
    public class AcpiVoltageReadCommandMessage : AcpiReadCommandMessage
    {
        public AcpiVoltageReadCommandMessage(UInt32 device, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(device, cmdResponse, exceptionContext)
        {
        }

        protected override object _Execute()
        {
            float voltage;
            m_Acpi.ReadVoltage(m_Device, out voltage);
            return voltage;
        }
    }
}
