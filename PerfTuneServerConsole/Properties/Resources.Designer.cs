namespace Intel.PerfTune.ServerConsole.Properties
{
    /// <summary>
    /// Strongly typed access to the console's strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Intel.PerfTune.ServerConsole.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string FAIL_RegistryWrite
        {
            get { return ResourceManager.GetString("FAIL_RegistryWrite"); }
        }

        internal static string FAIL_LoadAssemblyType
        {
            get { return ResourceManager.GetString("FAIL_LoadAssemblyType"); }
        }

        internal static string FAIL_UnexpectedErrorStarting
        {
            get { return ResourceManager.GetString("FAIL_UnexpectedErrorStarting"); }
        }

        internal static string FAIL_UnexpectedErrorStopping
        {
            get { return ResourceManager.GetString("FAIL_UnexpectedErrorStopping"); }
        }
    }
}
