using System.Xml.Serialization;

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Meter Types being used in VoltageAndTemperatureMeterControl.
    /// </summary>
    public enum MeterTypes : byte
    {
        /// @Temp_UNKNOWN_OTHER
        Temp_UNKNOWN_OTHER = 0,

        /// @Temp_CPU_CORE
        Temp_CPU_CORE,
        
        /// @Temp_CPU_DIE
        Temp_CPU_DIE,
 
        /// @Temp_ICH
        Temp_ICH,

        /// @Temp_MCH
        Temp_MCH,
 
        /// @Temp_VR
        Temp_VR,

        /// @Temp_MEM
        Temp_MEM,

        /// @Temp_MOBO_AMBIENT
        Temp_MOBO_AMBIENT,
 
        /// @Temp_SYS_AMBIENT
        Temp_SYS_AMBIENT,
 
        /// @Temp_CPU_INLET
        Temp_CPU_INLET,
 
        /// @Temp_SYS_INLET
        Temp_SYS_INLET,
 
        /// @Temp_SYS_OUTLET
        Temp_SYS_OUTLET,
 
        /// @Temp_PSU
        Temp_PSU,
 
        /// @Temp_PSU_INLET
        Temp_PSU_INLET,
 
        /// @Temp_PSU_OUTLET
        Temp_PSU_OUTLET,
 
        /// @Temp_HARD_DRIVE
        Temp_HARD_DRIVE,

        /// @Temp_GPU
        Temp_GPU,

        /// @Reserved_Temp_QST_LAST
        Reserved_Temp_QST_LAST = Temp_GPU,
        /// <summary>
        /// The explicit values continue straight after Temp_GPU (16), so the temperature values
        /// here stay equal to TempUsagesSensors.
        /// </summary>
        Temp_SKIN = 0x11,
        Temp_OPTICAL_DISKDRIVE = 0x12,
        Temp_PCMCIA_SLOT = 0x13,
        Temp_PCH = 0x14,
        Temp_BATTERY = 0x15,
        Temp_CPU_CORE2 = 0x16,
        Temp_CPU_CORE3 = 0x17,
        Temp_CPU_CORE4 = 0x18,
        Temp_MEM2 = 0x19,
        Temp_MEM3 = 0x1A,
        Temp_MEM4 = 0x1B,
        Temp_MEM5 = 0x1C,
        Temp_MEM6 = 0x1D,
        Temp_MEM7 = 0x1E,
        Temp_MEM8 = 0x1F,
        Temp_SYS_AMBIENT2 = 0x20,
        Temp_SYS_AMBIENT3 = 0x21,
        Temp_SYS_AMBIENT4 = 0x22,
        /// <summary>
        /// Values 35..50 are left free so the temperature range can grow without shifting the fan
        /// values.
        /// </summary>
        Reserved_Temp_LAST = 50,

        // Fan Speed Usages
        /// @Fan_UNKNOWN_OTHER
        Fan_UNKNOWN_OTHER = Reserved_Temp_LAST+1,
        
        /// @Fan_CPU
        Fan_CPU,
        
        /// @Fan_CPU_SYS
        Fan_CPU_SYS,
 
        /// @Fan_MCH
        Fan_MCH,
 
        /// @Fan_VR
        Fan_VR,
 
        /// @Fan_CHASSIS
        Fan_CHASSIS,
 
        /// @Fan_CHASSIS_INLET
        Fan_CHASSIS_INLET,
 
        /// @Fan_CHASSIS_OUTLET
        Fan_CHASSIS_OUTLET,
        
        /// @Fan_PSU
        Fan_PSU,
 
        /// @Fan_PSU_INLET
        Fan_PSU_INLET,
 
        /// @Fan_PSU_OUTLET
        Fan_PSU_OUTLET,
 
        /// @Fan_HARD_DRIVE
        Fan_HARD_DRIVE,
 
        /// @Fan_GPU
        Fan_GPU,

        /// @Fan_AUX
        Fan_AUX,
        
        /// @Reserved_Fan_QST_LAST
        Reserved_Fan_QST_LAST = Fan_AUX,
        
        /// @Reserved_Fan_LAST
        Reserved_Fan_LAST = 76,

        // Voltage specific usages
        /// @Voltage_UNKNOWN_OTHER
        Voltage_UNKNOWN_OTHER = Reserved_Fan_LAST+1,
        
        /// @Voltage_12
        Voltage_12,
        
        /// @Voltage_NEG_12
        Voltage_NEG_12,
 
        /// @Voltage_5
        Voltage_5,
 
        /// @Voltage_5_BACKUP
        Voltage_5_BACKUP,
 
        /// @Voltage_NEG_5
        Voltage_NEG_5,
 
        /// @Voltage_3P3
        Voltage_3P3,
        
        /// @Voltage_2P5
        Voltage_2P5,
 
        /// @Voltage_1P5
        Voltage_1P5,
 
        /// @Voltage_CPU1_VCCP
        Voltage_CPU1_VCCP,
 
        /// @Voltage_CPU2_VCCP
        Voltage_CPU2_VCCP,
 
        /// @Voltage_CPU3_VCCP
        Voltage_CPU3_VCCP,
 
        /// @Voltage_CPU4_VCCP
        Voltage_CPU4_VCCP,
 
        /// @Voltage_PSU_INPUT
        Voltage_PSU_INPUT,
 
        /// @Voltage_MCH_VCC
        Voltage_MCH_VCC,
 
        /// @Voltage_3P3_STANDBY
        Voltage_3P3_STANDBY,

        /// @Reserved_Voltage_QST_LAST
        Reserved_Voltage_QST_LAST = Voltage_3P3_STANDBY,

        // Voltage Meter specific Usages 
        /// @Voltage_UNCORE
        Voltage_UNCORE = Reserved_Voltage_QST_LAST + 6,
        
        /// @Voltage_MEMORY
        Voltage_MEMORY,
        
        /// @Voltage_IOH_VCC
        Voltage_IOH_VCC,
        
        /// @Voltage_PCH_VCC
        Voltage_PCH_VCC,
 
        /// @Reserved_Voltage_LAST
        Reserved_Voltage_LAST = Voltage_PCH_VCC+1,

        //
        // Temp for Thermal Key register when updating the fans
        //
        /// @Custom
        Custom = 103,
    }

    /// <summary>
    /// ThermalControlMode refers to the Thermal related parameters that are in the manual change parameters.
    /// </summary>
    public enum ThermalControlMode : byte
    {
        /// <summary>
        /// The XmlEnum names are what the serialized files store. Renaming the member is harmless,
        /// but changing the string breaks reading existing files.
        /// </summary>
        [XmlEnum("DutyCycle")]
        DutyCycle = 0,

        [XmlEnum("HecetaTemperature")]
        HecetaTemperature = 1,
    }


    /// <summary>
    /// Temperature sensor type constants.
    /// </summary>
    public enum TempUsagesSensors : byte
    {
        /// @Temp_UNKNOWN_OTHER
        Temp_UNKNOWN_OTHER = 0,

        /// @Temp_CPU_CORE
        Temp_CPU_CORE,
        
        /// @Temp_CPU_DIE
        Temp_CPU_DIE,
 
        /// @Temp_ICH
        Temp_ICH,

        /// @Temp_MCH
        Temp_MCH,
 
        /// @Temp_VR
        Temp_VR,

        /// @Temp_MEM
        Temp_MEM,

        /// @Temp_MOBO_AMBIENT
        Temp_MOBO_AMBIENT,
 
        /// @Temp_SYS_AMBIENT
        Temp_SYS_AMBIENT,
 
        /// @Temp_CPU_INLET
        Temp_CPU_INLET,
 
        /// @Temp_SYS_INLET
        Temp_SYS_INLET,
 
        /// @Temp_SYS_OUTLET
        Temp_SYS_OUTLET,
 
        /// @Temp_PSU
        Temp_PSU,
 
        /// @Temp_PSU_INLET
        Temp_PSU_INLET,
 
        /// @Temp_PSU_OUTLET
        Temp_PSU_OUTLET,
 
        /// @Temp_HARD_DRIVE
        Temp_HARD_DRIVE,

        /// @Temp_GPU
        Temp_GPU,

        /// @Reserved_Temp_QST_LAST
        Reserved_Temp_QST_LAST = Temp_GPU,
        /// <summary>
        /// These must stay numerically equal to the MeterTypes temperature members.
        /// </summary>
        Temp_SKIN = 0x11,
        Temp_OPTICAL_DISKDRIVE = 0x12,
        Temp_PCMCIA_SLOT = 0x13,
        Temp_PCH = 0x14,
        Temp_BATTERY = 0x15,
        Temp_CPU_CORE2 = 0x16,
        Temp_CPU_CORE3 = 0x17,
        Temp_CPU_CORE4 = 0x18,
        Temp_MEM2 = 0x19,
        Temp_MEM3 = 0x1A,
        Temp_MEM4 = 0x1B,
        Temp_MEM5 = 0x1C,
        Temp_MEM6 = 0x1D,
        Temp_MEM7 = 0x1E,
        Temp_MEM8 = 0x1F,
        Temp_SYS_AMBIENT2 = 0x20,
        Temp_SYS_AMBIENT3 = 0x21,
        Temp_SYS_AMBIENT4 = 0x22,

        /// @Reserved_Temp_LAST
        Reserved_Temp_LAST = 50,
    }



    /// <summary>
    /// Voltage sensor type constants.
    /// </summary>
    public enum VoltageUsages : byte
    {
        /// @Voltage_UNKNOWN_OTHER
        Voltage_UNKNOWN_OTHER = 0,
        
        /// @Voltage_12
        Voltage_12,
        
        /// @Voltage_NEG_12
        Voltage_NEG_12,
 
        /// @Voltage_5
        Voltage_5,
 
        /// @Voltage_5_BACKUP
        Voltage_5_BACKUP,
 
        /// @Voltage_NEG_5
        Voltage_NEG_5,
 
        /// @Voltage_3P3
        Voltage_3P3,
        
        /// @Voltage_2P5
        Voltage_2P5,
 
        /// @Voltage_1P5
        Voltage_1P5,
 
        /// @Voltage_CPU1_VCCP
        Voltage_CPU1_VCCP,
 
        /// @Voltage_CPU2_VCCP
        Voltage_CPU2_VCCP,
 
        /// @Voltage_CPU3_VCCP
        Voltage_CPU3_VCCP,
 
        /// @Voltage_CPU4_VCCP
        Voltage_CPU4_VCCP,
 
        /// @Voltage_PSU_INPUT
        Voltage_PSU_INPUT,
 
        /// @Voltage_MCH_VCC
        Voltage_MCH_VCC,
 
        /// @Voltage_3P3_STANDBY
        Voltage_3P3_STANDBY,

        /// @Reserved_Voltage_QST_LAST
        Reserved_Voltage_QST_LAST = Voltage_3P3_STANDBY,

        // Voltage Meter specific Usages 
        /// @Voltage_UNCORE
        Voltage_UNCORE = 21,
        
        /// @Voltage_MEMORY
        Voltage_MEMORY,
        
        /// @Voltage_IOH_VCC
        Voltage_IOH_VCC,
        
        /// @Voltage_PCH_VCC
        Voltage_PCH_VCC,
 
        /// @Reserved_Voltage_LAST
        Reserved_Voltage_LAST=25
    }
}
