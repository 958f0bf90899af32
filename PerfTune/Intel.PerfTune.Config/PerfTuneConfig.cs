using System.IO;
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
            XElement root = XDocument.Load(configPath).Root;
            XElement manualTune = root.Element("ManualTune");
            ManualTune = (manualTune == null) ? new ManualTuneConfig(false) : new ManualTuneConfig(manualTune);
            XElement profileStore = root.Element("ProfileStore");
            if (profileStore != null)
            {
                ProfileStorePath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(configPath)), (string)profileStore.Attribute("path"));
            }
        }

        /// <summary>
        /// The folder of the profile store (one Profile{ID}.xml per profile): the ProfileStore
        /// element's path, relative to this file's folder; null when the file names none.
        /// </summary>
        public string ProfileStorePath { get; private set; }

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
