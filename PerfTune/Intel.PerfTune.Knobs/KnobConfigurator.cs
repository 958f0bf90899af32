/*
 * Loads knob configurations from the metadata manager's knobConfiguration section into a
 * dictionary keyed by knob ID, then serves lookups from it. Init resolves the metadata manager,
 * builds a configuration for each knob element under knobList and stores it.
 * CreateKnobConfiguration relies on the metadata manager that Init sets, and GetConfiguration
 * throws until Init has run.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Metadata;
using Intel.Utilities;

namespace Intel.PerfTune.Knobs {
    /// <summary>
    /// Configures the knobs of a knob-set
    /// </summary>
    public class KnobConfigurator : IKnobConfigurator {

        /// <summary>
        /// Makes repeat Init calls do nothing, so knobs are not added a second time and the
        /// dictionary does not throw on keys it already holds.
        /// </summary>
        bool initialized = false;
        IMetadataManager metadataManager;

        Dictionary<KnobID, KnobConfiguration> m_configs = new Dictionary<KnobID, KnobConfiguration>();

        [InjectionMethod]
        public void Init() {
            if (!initialized) {
                metadataManager = IoC.Resolve<IMetadataManager>();
                XNamespace ns = metadataManager.DefaultNamespace;
                // If the section is missing, the dictionary stays empty but the configurator is
                // still marked initialized; more than one section makes SingleOrDefault throw.
                XElement el = metadataManager.GetMetadataSection(ns + "knobConfiguration").SingleOrDefault();
                if (el != null) {
                    KnobConfiguration cfg;

                    foreach (XElement knob in el.Element(ns + "knobList").Elements(ns + "knob")) {
                        cfg = CreateKnobConfiguration(knob);
                        // Two knob elements with the same id make Add throw.
                        m_configs.Add(cfg.ID, cfg);
                    }
                }
                initialized = true;
            }
        }

        private KnobConfiguration CreateKnobConfiguration(XElement knob) {
            KnobConfiguration cfg = new KnobConfiguration();
            // The id and categoryPath attributes are required, since reading Value on a missing
            // attribute throws; monitorId is optional.
            cfg.ID = new KnobID(knob.Attribute("id").Value);
            if (knob.Attribute("monitorId") != null) cfg.Monitor = new MonitorID(knob.Attribute("monitorId").Value);
            cfg.Category = metadataManager.GetMetadataCategory(knob.Attribute("categoryPath").Value);
            XNamespace ns = metadataManager.DefaultNamespace;
            var props = knob.Element(ns + "properties");
            if (props != null) {
                foreach (XElement prop in props.Elements(ns + "item")) {
                    cfg.Properties.Add(prop.Attribute("name").Value, prop.Value);
                }
            }
            cfg.Metadata = metadataManager.ReadXmlMetadata(knob.Element(ns + "metadata"));

            return cfg;
        }

        public KnobConfiguration GetConfiguration(KnobID id) {
            if (!initialized) {
                throw new InvalidOperationException("KnobConfigurator is not initialized");
            }
            KnobConfiguration cfg;
            if (m_configs.TryGetValue(id, out cfg)) return cfg;
            // An unknown ID is logged and thrown rather than returned as null.
            string msg = Instrumentation.LogTools.Format("No knob configuration for KnobID({0})", id.ToString());
            Instrumentation.Core.Logger.TraceError(msg);
            throw new NotSupportedException(msg);
        }
    }
}
