/*
 * Names the settings of one XMP profile, numbered 0 to 26 in declaration order, and gives each a
 * fixed XML name. IXmpProfile.ProfileSettings uses these names as dictionary keys. Inserting or
 * reordering members changes their numbers, for example tCK = 9, but leaves the XML names alone.
 */
using System;
using System.Xml.Serialization;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    /// <summary>
    /// Enum indexes into the profile array to find the corresponding setting
    /// </summary>
    public enum XmpProfileSettings : byte
    {
        [XmlEnum("RecommendedChannelConfig")]
        RecommendedChannelConfig = 0,
        [XmlEnum("ProfileRevision")]
        ProfileRevision,
        [XmlEnum("MemoryVoltage")]
        MemoryVoltage,
        [XmlEnum("MemoryFrequency")]
        MemoryFrequency,
        [XmlEnum("MemoryMultiplier")]
        MemoryMultiplier,
        [XmlEnum("CPC")]
        CPC,
        /// <summary>
        /// This member and the next two are serialized under short names such as RTWCmdOpt, so
        /// renaming the C# members leaves stored XML readable.
        /// </summary>
        [XmlEnum("RTWCmdOpt")]
        ReadToWriteCmdOptimizations,
        [XmlEnum("WTRCmdOpt")]
        WriteToReadCmdOptimizations,
        [XmlEnum("BTBCmdOpt")]
        BackToBackCmdOptimizations,
        [XmlEnum("tCK")]
        tCK,
        [XmlEnum("tCKmin")]
        tCKmin,
        [XmlEnum("tAA")]
        tAA, 
        [XmlEnum("tCL")]
        tCL,
        [XmlEnum("tCWL")]
        tCWL, 
        [XmlEnum("tRP")]
        tRP,
        [XmlEnum("tRCD")]
        tRCD, 
        [XmlEnum("tWR")]
        tWR, 
        [XmlEnum("tWRmin")]
        tWRmin, 
        [XmlEnum("tRASmin")]
        tRASmin,
        [XmlEnum("tRC")]
        tRC, 
        [XmlEnum("tREFI")]
        tREFI, 
        [XmlEnum("tRFC")]
        tRFC, 
        [XmlEnum("tRTP")]
        tRTP, 
        [XmlEnum("tRRD")]
        tRRD, 
        [XmlEnum("tFAW")]
        tFAW, 
        [XmlEnum("tWTR")]
        tWTR,
        [XmlEnum("MemoryControllerVoltage")]
        MemoryControllerVoltage,
    }
}
