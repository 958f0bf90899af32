/*
 * Selects an XMP profile, with 0 meaning none and 1 or 2 naming a profile, written by XmlEnum
 * name.
 */
using System.Xml.Serialization;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    public enum XmpSelection : uint
    {
        [XmlEnum("ProfileNone")]
        ProfileNone = 0u,
        [XmlEnum("Profile1")]
        Profile1 = 1u,
        [XmlEnum("Profile2")]
        Profile2 = 2u
    }
}
