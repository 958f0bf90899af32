namespace Intel.PerfTune.VirtualDevices.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of the virtual devices, from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Intel.PerfTune.VirtualDevices.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string UnhandledException
        {
            get { return ResourceManager.GetString("UnhandledException", Culture); }
        }
    }
}
