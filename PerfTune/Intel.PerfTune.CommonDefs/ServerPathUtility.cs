using System.IO;

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// @ServerPathUtility: Path Utility object
    /// </summary>
    public static class ServerPathUtility
    {
        /// <summary>
        /// This is a bare file name with no directory, so callers must combine it with a base path.
        /// </summary>
        public const string LastKnownGoodSettingsFileName = "LastKnownGoodSettings.xml";
    }
}
