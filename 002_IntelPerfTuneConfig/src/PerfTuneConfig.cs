using System.Xml.Linq;

namespace Intel.PerfTune.Config
{
    /// <summary>
    /// The server's configuration: the file the console's config= argument names
    /// (PerfTuneConfig.xml ships with the server). A section the file leaves out keeps its
    /// defaults.
    /// </summary>
    public class PerfTuneConfig
    {
        public PerfTuneConfig()
        {
            ManualTune = new ManualTuneConfig(false);
        }

        public PerfTuneConfig(string configPath)
        {
            ConfigPath = configPath;
            XElement manualTune = XDocument.Load(configPath).Root.Element("ManualTune");
            ManualTune = (manualTune == null) ? new ManualTuneConfig(false) : new ManualTuneConfig(manualTune);
        }

        /// <summary>
        /// The file this configuration was read from; null for the defaults.
        /// </summary>
        public string ConfigPath { get; private set; }

        /// <summary>
        /// Limits and defaults for the manual tuning of fans, temperatures and voltages.
        /// </summary>
        public ManualTuneConfig ManualTune { get; private set; }
    }
}
