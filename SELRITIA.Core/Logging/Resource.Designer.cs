namespace Intel.SELRITIA.Logging
{
    /// <summary>
    /// Strongly typed access to the logging file names in Resource.resx.
    /// </summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Intel.SELRITIA.Logging.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string FeatureUseLogFileName
        {
            get { return ResourceManager.GetString("FeatureUseLogFileName"); }
        }

        internal static string PreAutoTuneStoreFileName
        {
            get { return ResourceManager.GetString("PreAutoTuneStoreFileName"); }
        }
    }
}
