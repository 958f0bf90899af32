namespace Intel.PerfTune.ServerUtilities.Properties {
    
    
    /// <summary>
    ///   The ItemId labels and component names that ItemIdUtil formats (Resources.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Intel.PerfTune.ServerUtilities.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Component_AUX {
            get {
                return ResourceManager.GetString("Component_AUX", resourceCulture);
            }
        }
        
        internal static string Component_BATTERY {
            get {
                return ResourceManager.GetString("Component_BATTERY", resourceCulture);
            }
        }
        
        internal static string Component_CHASSIS_COOLING {
            get {
                return ResourceManager.GetString("Component_CHASSIS_COOLING", resourceCulture);
            }
        }
        
        internal static string Component_CHASSIS_INLET {
            get {
                return ResourceManager.GetString("Component_CHASSIS_INLET", resourceCulture);
            }
        }
        
        internal static string Component_CHASSIS_OUTLET {
            get {
                return ResourceManager.GetString("Component_CHASSIS_OUTLET", resourceCulture);
            }
        }
        
        internal static string Component_CPU {
            get {
                return ResourceManager.GetString("Component_CPU", resourceCulture);
            }
        }
        
        internal static string Component_CPU_AND_SYSTEM {
            get {
                return ResourceManager.GetString("Component_CPU_AND_SYSTEM", resourceCulture);
            }
        }
        
        internal static string Component_CPU_CORE {
            get {
                return ResourceManager.GetString("Component_CPU_CORE", resourceCulture);
            }
        }
        
        internal static string Component_CPU_CORE2 {
            get {
                return ResourceManager.GetString("Component_CPU_CORE2", resourceCulture);
            }
        }
        
        internal static string Component_CPU_CORE3 {
            get {
                return ResourceManager.GetString("Component_CPU_CORE3", resourceCulture);
            }
        }
        
        internal static string Component_CPU_CORE4 {
            get {
                return ResourceManager.GetString("Component_CPU_CORE4", resourceCulture);
            }
        }
        
        internal static string Component_CPU_DIE {
            get {
                return ResourceManager.GetString("Component_CPU_DIE", resourceCulture);
            }
        }
        
        internal static string Component_CPU_INLET {
            get {
                return ResourceManager.GetString("Component_CPU_INLET", resourceCulture);
            }
        }
        
        internal static string Component_FSB {
            get {
                return ResourceManager.GetString("Component_FSB", resourceCulture);
            }
        }
        
        internal static string Component_GPU {
            get {
                return ResourceManager.GetString("Component_GPU", resourceCulture);
            }
        }
        
        internal static string Component_HDD {
            get {
                return ResourceManager.GetString("Component_HDD", resourceCulture);
            }
        }
        
        internal static string Component_ICH {
            get {
                return ResourceManager.GetString("Component_ICH", resourceCulture);
            }
        }
        
        internal static string Component_IOH {
            get {
                return ResourceManager.GetString("Component_IOH", resourceCulture);
            }
        }
        
        internal static string Component_MCH {
            get {
                return ResourceManager.GetString("Component_MCH", resourceCulture);
            }
        }
        
        internal static string Component_MEM {
            get {
                return ResourceManager.GetString("Component_MEM", resourceCulture);
            }
        }
        
        internal static string Component_MEM2 {
            get {
                return ResourceManager.GetString("Component_MEM2", resourceCulture);
            }
        }
        
        internal static string Component_MEM3 {
            get {
                return ResourceManager.GetString("Component_MEM3", resourceCulture);
            }
        }
        
        internal static string Component_MEM4 {
            get {
                return ResourceManager.GetString("Component_MEM4", resourceCulture);
            }
        }
        
        internal static string Component_MEM5 {
            get {
                return ResourceManager.GetString("Component_MEM5", resourceCulture);
            }
        }
        
        internal static string Component_MEM6 {
            get {
                return ResourceManager.GetString("Component_MEM6", resourceCulture);
            }
        }
        
        internal static string Component_MEM7 {
            get {
                return ResourceManager.GetString("Component_MEM7", resourceCulture);
            }
        }
        
        internal static string Component_MEM8 {
            get {
                return ResourceManager.GetString("Component_MEM8", resourceCulture);
            }
        }
        
        internal static string Component_MOBO_AMBIENT {
            get {
                return ResourceManager.GetString("Component_MOBO_AMBIENT", resourceCulture);
            }
        }
        
        internal static string Component_NEG_12_VOLT {
            get {
                return ResourceManager.GetString("Component_NEG_12_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_NEG_5_VOLT {
            get {
                return ResourceManager.GetString("Component_NEG_5_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_OPTICAL_DISKDRIVE {
            get {
                return ResourceManager.GetString("Component_OPTICAL_DISKDRIVE", resourceCulture);
            }
        }
        
        internal static string Component_PCH {
            get {
                return ResourceManager.GetString("Component_PCH", resourceCulture);
            }
        }
        
        internal static string Component_PCMCIA {
            get {
                return ResourceManager.GetString("Component_PCMCIA", resourceCulture);
            }
        }
        
        internal static string Component_POS_12_VOLT {
            get {
                return ResourceManager.GetString("Component_POS_12_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_POS_1_5_VOLT {
            get {
                return ResourceManager.GetString("Component_POS_1_5_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_POS_2_5_VOLT {
            get {
                return ResourceManager.GetString("Component_POS_2_5_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_POS_3_3_VOLT {
            get {
                return ResourceManager.GetString("Component_POS_3_3_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_POS_5_VOLT {
            get {
                return ResourceManager.GetString("Component_POS_5_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_POS_5_VOLT_BACKUP {
            get {
                return ResourceManager.GetString("Component_POS_5_VOLT_BACKUP", resourceCulture);
            }
        }
        
        internal static string Component_PROC_xx {
            get {
                return ResourceManager.GetString("Component_PROC_xx", resourceCulture);
            }
        }
        
        internal static string Component_PSU {
            get {
                return ResourceManager.GetString("Component_PSU", resourceCulture);
            }
        }
        
        internal static string Component_PSU_INLET {
            get {
                return ResourceManager.GetString("Component_PSU_INLET", resourceCulture);
            }
        }
        
        internal static string Component_PSU_INPUT {
            get {
                return ResourceManager.GetString("Component_PSU_INPUT", resourceCulture);
            }
        }
        
        internal static string Component_PSU_OUTLET {
            get {
                return ResourceManager.GetString("Component_PSU_OUTLET", resourceCulture);
            }
        }
        
        internal static string Component_SKIN {
            get {
                return ResourceManager.GetString("Component_SKIN", resourceCulture);
            }
        }
        
        internal static string Component_SYS_AMBIENT {
            get {
                return ResourceManager.GetString("Component_SYS_AMBIENT", resourceCulture);
            }
        }
        
        internal static string Component_SYS_INLET {
            get {
                return ResourceManager.GetString("Component_SYS_INLET", resourceCulture);
            }
        }
        
        internal static string Component_SYS_OUTLET {
            get {
                return ResourceManager.GetString("Component_SYS_OUTLET", resourceCulture);
            }
        }
        
        internal static string Component_Standby3_3 {
            get {
                return ResourceManager.GetString("Component_Standby3_3", resourceCulture);
            }
        }
        
        internal static string Component_UNCORE_VOLT {
            get {
                return ResourceManager.GetString("Component_UNCORE_VOLT", resourceCulture);
            }
        }
        
        internal static string Component_UNKNOWN_OTHER {
            get {
                return ResourceManager.GetString("Component_UNKNOWN_OTHER", resourceCulture);
            }
        }
        
        internal static string Component_VR {
            get {
                return ResourceManager.GetString("Component_VR", resourceCulture);
            }
        }
        
        internal static string ItemId_CPU_SPEED_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_CPU_SPEED_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_EIST_ENABLE {
            get {
                return ResourceManager.GetString("ItemId_EIST_ENABLE", resourceCulture);
            }
        }
        
        internal static string ItemId_FANCONTROLLER_xx_DC_MANUAL {
            get {
                return ResourceManager.GetString("ItemId_FANCONTROLLER_xx_DC_MANUAL", resourceCulture);
            }
        }
        
        internal static string ItemId_FANCONTROLLER_xx_DC_MAX {
            get {
                return ResourceManager.GetString("ItemId_FANCONTROLLER_xx_DC_MAX", resourceCulture);
            }
        }
        
        internal static string ItemId_FANCONTROLLER_xx_DC_MIN {
            get {
                return ResourceManager.GetString("ItemId_FANCONTROLLER_xx_DC_MIN", resourceCulture);
            }
        }
        
        internal static string ItemId_FANCONTROLLER_xx_OFFMODE {
            get {
                return ResourceManager.GetString("ItemId_FANCONTROLLER_xx_OFFMODE", resourceCulture);
            }
        }
        
        internal static string ItemId_HOST_CLOCK_FREQUENCY {
            get {
                return ResourceManager.GetString("ItemId_HOST_CLOCK_FREQUENCY", resourceCulture);
            }
        }
        
        internal static string ItemId_IOH_VOLTAGE {
            get {
                return ResourceManager.GetString("ItemId_IOH_VOLTAGE", resourceCulture);
            }
        }
        
        internal static string ItemId_MAX_NON_TURBO_CPU_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_MAX_NON_TURBO_CPU_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_MAX_TURBO_SPEED_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_MAX_TURBO_SPEED_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_MEMORY_FREQUENCY {
            get {
                return ResourceManager.GetString("ItemId_MEMORY_FREQUENCY", resourceCulture);
            }
        }
        
        internal static string ItemId_MEMORY_FREQUENCY_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_MEMORY_FREQUENCY_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_MEMORY_MULTIPLIER {
            get {
                return ResourceManager.GetString("ItemId_MEMORY_MULTIPLIER", resourceCulture);
            }
        }
        
        internal static string ItemId_MEM_COMMANDS_PER_CLOCK {
            get {
                return ResourceManager.GetString("ItemId_MEM_COMMANDS_PER_CLOCK", resourceCulture);
            }
        }
        
        internal static string ItemId_PCH_VOLTAGE {
            get {
                return ResourceManager.GetString("ItemId_PCH_VOLTAGE", resourceCulture);
            }
        }
        
        internal static string ItemId_PCIE_FREQUENCY {
            get {
                return ResourceManager.GetString("ItemId_PCIE_FREQUENCY", resourceCulture);
            }
        }
        
        internal static string ItemId_PCI_FREQUENCY {
            get {
                return ResourceManager.GetString("ItemId_PCI_FREQUENCY", resourceCulture);
            }
        }
        
        internal static string ItemId_PCI_FREQUENCY_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_PCI_FREQUENCY_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_PLL_SWITCH {
            get {
                return ResourceManager.GetString("ItemId_PLL_SWITCH", resourceCulture);
            }
        }
        
        internal static string ItemId_PROCESSOR_MULTIPLIER {
            get {
                return ResourceManager.GetString("ItemId_PROCESSOR_MULTIPLIER", resourceCulture);
            }
        }
        
        internal static string ItemId_QPI_FREQUENCY_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_QPI_FREQUENCY_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_QPI_MULTIPLIER {
            get {
                return ResourceManager.GetString("ItemId_QPI_MULTIPLIER", resourceCulture);
            }
        }
        
        internal static string ItemId_QPI_VOLTAGE {
            get {
                return ResourceManager.GetString("ItemId_QPI_VOLTAGE", resourceCulture);
            }
        }
        
        internal static string ItemId_REFERENCE_FREQUENCY {
            get {
                return ResourceManager.GetString("ItemId_REFERENCE_FREQUENCY", resourceCulture);
            }
        }
        
        internal static string ItemId_STATIC_TRD {
            get {
                return ResourceManager.GetString("ItemId_STATIC_TRD", resourceCulture);
            }
        }
        
        internal static string ItemId_SYSTEM_BUS_SPEED_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_SYSTEM_BUS_SPEED_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_TCL {
            get {
                return ResourceManager.GetString("ItemId_TCL", resourceCulture);
            }
        }
        
        internal static string ItemId_TEMP_xx_ALLON {
            get {
                return ResourceManager.GetString("ItemId_TEMP_xx_ALLON", resourceCulture);
            }
        }
        
        internal static string ItemId_TEMP_xx_HCTA_MIN {
            get {
                return ResourceManager.GetString("ItemId_TEMP_xx_HCTA_MIN", resourceCulture);
            }
        }
        
        internal static string ItemId_TEMP_xx_HCTA_RANGE {
            get {
                return ResourceManager.GetString("ItemId_TEMP_xx_HCTA_RANGE", resourceCulture);
            }
        }
        
        internal static string ItemId_TFAW {
            get {
                return ResourceManager.GetString("ItemId_TFAW", resourceCulture);
            }
        }
        
        internal static string ItemId_THERMAL_MODE {
            get {
                return ResourceManager.GetString("ItemId_THERMAL_MODE", resourceCulture);
            }
        }
        
        internal static string ItemId_TRAS {
            get {
                return ResourceManager.GetString("ItemId_TRAS", resourceCulture);
            }
        }
        
        internal static string ItemId_TRC {
            get {
                return ResourceManager.GetString("ItemId_TRC", resourceCulture);
            }
        }
        
        internal static string ItemId_TRCD {
            get {
                return ResourceManager.GetString("ItemId_TRCD", resourceCulture);
            }
        }
        
        internal static string ItemId_TRFC {
            get {
                return ResourceManager.GetString("ItemId_TRFC", resourceCulture);
            }
        }
        
        internal static string ItemId_TRP {
            get {
                return ResourceManager.GetString("ItemId_TRP", resourceCulture);
            }
        }
        
        internal static string ItemId_TRRD {
            get {
                return ResourceManager.GetString("ItemId_TRRD", resourceCulture);
            }
        }
        
        internal static string ItemId_TRTP {
            get {
                return ResourceManager.GetString("ItemId_TRTP", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_CURRENT_LIMITER {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_CURRENT_LIMITER", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_CURRENT_MAX {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_CURRENT_MAX", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_ENABLE {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_ENABLE", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_FIVE_CORE_MAX_RATIO {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_FIVE_CORE_MAX_RATIO", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_FOUR_CORE_MAX_RATIO {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_FOUR_CORE_MAX_RATIO", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_ONE_CORE_MAX_RATIO {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_ONE_CORE_MAX_RATIO", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_POWER_MAX {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_POWER_MAX", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_SIX_CORE_MAX_RATIO {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_SIX_CORE_MAX_RATIO", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_THREE_CORE_MAX_RATIO {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_THREE_CORE_MAX_RATIO", resourceCulture);
            }
        }
        
        internal static string ItemId_TURBO_MODE_TWO_CORE_MAX_RATIO {
            get {
                return ResourceManager.GetString("ItemId_TURBO_MODE_TWO_CORE_MAX_RATIO", resourceCulture);
            }
        }
        
        internal static string ItemId_TWR {
            get {
                return ResourceManager.GetString("ItemId_TWR", resourceCulture);
            }
        }
        
        internal static string ItemId_TWTR {
            get {
                return ResourceManager.GetString("ItemId_TWTR", resourceCulture);
            }
        }
        
        internal static string ItemId_UNCORE_MULTIPLIER {
            get {
                return ResourceManager.GetString("ItemId_UNCORE_MULTIPLIER", resourceCulture);
            }
        }
        
        internal static string ItemId_UNCORE_SPEED_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_UNCORE_SPEED_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_UNCORE_VOLTAGE {
            get {
                return ResourceManager.GetString("ItemId_UNCORE_VOLTAGE", resourceCulture);
            }
        }
        
        internal static string ItemId_xx_FAN_SPEED_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_xx_FAN_SPEED_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_xx_TEMPERATURE_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_xx_TEMPERATURE_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_xx_TURBO_MODE {
            get {
                return ResourceManager.GetString("ItemId_xx_TURBO_MODE", resourceCulture);
            }
        }
        
        internal static string ItemId_xx_VOLTAGE {
            get {
                return ResourceManager.GetString("ItemId_xx_VOLTAGE", resourceCulture);
            }
        }
        
        internal static string ItemId_xx_VOLTAGE_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_xx_VOLTAGE_MONITOR", resourceCulture);
            }
        }
        
        internal static string ItemId_xx_VOLT_RAIL_MONITOR {
            get {
                return ResourceManager.GetString("ItemId_xx_VOLT_RAIL_MONITOR", resourceCulture);
            }
        }
    }
}
