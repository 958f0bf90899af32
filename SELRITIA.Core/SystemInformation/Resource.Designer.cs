namespace Intel.SELRITIA.SystemInformation
{
    /// <summary>
    /// Strongly typed access to the strings in Resource.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("Intel.SELRITIA.SystemInformation.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string DefaultErrorValue
        {
            get { return ResourceManager.GetString("DefaultErrorValue"); }
        }
    }
}
