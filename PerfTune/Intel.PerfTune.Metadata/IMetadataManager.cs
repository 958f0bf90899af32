using System.Collections.Generic;
using System.Xml.Linq;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Metadata
{
    /// <summary>
    /// Gives the server parts the sections, categories and strings of the shipped metadata.
    /// </summary>
    public interface IMetadataManager
    {
        /// <summary>
        /// Namespace of every element in the metadata document.
        /// </summary>
        XNamespace DefaultNamespace { get; }

        /// <summary>
        /// The top-level sections of the given name; empty when there is none.
        /// </summary>
        IEnumerable<XElement> GetMetadataSection(XName name);

        /// <summary>
        /// The category of the given path, with its order when the metadata lists it.
        /// </summary>
        MetadataCategory GetMetadataCategory(string path);

        /// <summary>
        /// The child elements of a metadata element as name/value pairs; empty for a null element.
        /// </summary>
        IDictionary<string, string> ReadXmlMetadata(XElement element);

        /// <summary>
        /// The display string for a key; the key itself when none is listed.
        /// </summary>
        string L10nLookup(string key);
    }
}
