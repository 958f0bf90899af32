/*
 * Loads one metadata XML document and answers lookups on it. The constructor loads the document
 * first and then builds the string table, since that step already calls DefaultNamespace and
 * GetMetadataSection. Every later lookup builds element names from the root's namespace and reads
 * the same loaded document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Metadata
{
    /// <summary>
    /// Serves the metadata XML shipped beside the PerfTune assembly (or another file of that form).
    /// </summary>
    public class MetadataManager : IMetadataManager
    {
        /// <summary>
        /// File name of the shipped metadata, looked up beside this assembly.
        /// </summary>
        public const string DefaultFileName = "PerfTuneMetadata.xml";

        private readonly XDocument m_Document;
        private readonly Dictionary<string, string> m_Strings;

        /// <summary>
        /// Turns the assembly's CodeBase URI into a local directory and loads DefaultFileName from
        /// there.
        /// </summary>
        public MetadataManager()
            : this(Path.Combine(Path.GetDirectoryName(new Uri(typeof(MetadataManager).Assembly.CodeBase).LocalPath), DefaultFileName))
        {
        }

        public MetadataManager(string path)
        {
            m_Document = XDocument.Load(path);
            XNamespace ns = DefaultNamespace;
            // Gathers the string elements of every strings section, keyed by their key attribute.
            // A repeated key makes ToDictionary throw, so keys must be unique across sections.
            m_Strings = (from s in GetMetadataSection(ns + "strings")
                         from e in s.Elements(ns + "string")
                         select e).ToDictionary(e => e.Attribute("key").Value, e => e.Value);
        }

        public XNamespace DefaultNamespace
        {
            get { return m_Document.Root.Name.Namespace; }
        }

        public IEnumerable<XElement> GetMetadataSection(XName name)
        {
            return m_Document.Root.Elements(name);
        }

        public MetadataCategory GetMetadataCategory(string path)
        {
            XNamespace ns = DefaultNamespace;
            // Takes the first category whose path attribute matches. The cast gives null for a
            // missing attribute, so such elements never match a non-null path.
            XElement cat = (from s in GetMetadataSection(ns + "categories")
                            from c in s.Elements(ns + "category")
                            where (string)c.Attribute("path") == path
                            select c).FirstOrDefault();
            // A path that is not listed, or is listed without an order, still yields a category,
            // just with no order set.
            MetadataCategory category = new MetadataCategory(path);
            if (cat != null && cat.Attribute("order") != null)
            {
                // Invariant parsing turns "12" into 12. A negative or non-numeric order throws.
                category.Order = UInt64.Parse(cat.Attribute("order").Value, CultureInfo.InvariantCulture);
            }
            return category;
        }

        public IDictionary<string, string> ReadXmlMetadata(XElement element)
        {
            var metadata = new Dictionary<string, string>();
            if (element != null)
            {
                foreach (XElement item in element.Elements())
                {
                    // When a child name repeats, the last value wins.
                    metadata[item.Name.LocalName] = item.Value;
                }
            }
            return metadata;
        }

        public string L10nLookup(string key)
        {
            string value;
            return m_Strings.TryGetValue(key, out value) ? value : key;
        }
    }
}
