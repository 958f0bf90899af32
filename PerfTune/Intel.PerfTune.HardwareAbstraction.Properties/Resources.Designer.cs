namespace Intel.PerfTune.HardwareAbstraction.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to the hardware layer's strings (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new ResourceManager("Intel.PerfTune.HardwareAbstraction.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_ResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string WARN_ThermalZoneRminNmin { get { return ResourceManager.GetString("WARN_ThermalZoneRminNmin", Culture); } }
        internal static string WARN_ThermalZoneNminNmax { get { return ResourceManager.GetString("WARN_ThermalZoneNminNmax", Culture); } }
        internal static string WARN_ThermalZoneNmaxHwt { get { return ResourceManager.GetString("WARN_ThermalZoneNmaxHwt", Culture); } }
        internal static string WARN_ThermalZoneHwtRmax { get { return ResourceManager.GetString("WARN_ThermalZoneHwtRmax", Culture); } }
    }
}
