/*
 * Exposes the Error string from the preferences resources through a ResourceManager that is
 * created on first use.
 */
namespace Intel.SELRITIA.Preferences
{
    /// <summary>
    /// Strongly typed access to the strings in PreferenceResources.resx.
    /// </summary>
    public class PreferenceResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // Looks up resources under this base name in this class's assembly; GetString
                    // returns null for a name it cannot find.
                    resourceMan = new global::System.Resources.ResourceManager("Intel.SELRITIA.Preferences.PreferenceResources", typeof(PreferenceResources).Assembly);
                }
                return resourceMan;
            }
        }

        public static string Error
        {
            get { return ResourceManager.GetString("Error"); }
        }
    }
}
