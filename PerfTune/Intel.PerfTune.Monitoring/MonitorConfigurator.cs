/*
 * Turns a monitor's entry in the metadata into a new MonitorData. The entry is found by the text
 * of its ID, and its category path and optional metadata element fill the descriptor.
 */
using System.Linq;
using System.Xml.Linq;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

namespace Intel.PerfTune.Monitoring
{
    /// <summary>
    /// Builds monitor descriptors from the monitorConfiguration section of the metadata.
    /// </summary>
    public class MonitorConfigurator : IMonitorConfigurator
    {
        public MonitorData GetMonitorData(MonitorID id)
        {
            IMetadataManager metadataManager = IoC.Resolve<IMetadataManager>();
            XNamespace ns = metadataManager.DefaultNamespace;
            // Each monitorConfiguration section needs a monitorList child, and each monitor needs
            // an id attribute, which is compared with id.ToString(). The first match wins.
            XElement monitor = (from section in metadataManager.GetMetadataSection(ns + "monitorConfiguration")
                                from m in section.Element(ns + "monitorList").Elements(ns + "monitor")
                                where m.Attribute("id").Value == id.ToString()
                                select m).FirstOrDefault();
            if (monitor == null)
                return null;

            MonitorData data = new MonitorData();
            data.ID = id;
            data.Category = metadataManager.GetMetadataCategory(monitor.Attribute("categoryPath").Value);
            // A missing metadata element passes null, which gives an empty dictionary.
            data.Metadata = metadataManager.ReadXmlMetadata(monitor.Element(ns + "metadata"));
            return data;
        }
    }
}
