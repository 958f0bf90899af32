/*
 * Lists the clock adjustments for a command optimization value that fits in four bits. Default is
 * 0, ClkPullIn1..7 are 1..7, Reserved is 8 and ClkPushOut1..7 are 9..15, so ClkPushOut3 is 11.
 */
using System.Xml.Serialization;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    public enum XmpReadWriteOptimizations : byte
    {
        [XmlEnum("Default")]
        Default = 0,
        [XmlEnum("ClkPullIn1")]
        ClkPullIn1,
        [XmlEnum("ClkPullIn2")]
        ClkPullIn2,
        [XmlEnum("ClkPullIn3")]
        ClkPullIn3,
        [XmlEnum("ClkPullIn4")]
        ClkPullIn4,
        [XmlEnum("ClkPullIn5")]
        ClkPullIn5,
        [XmlEnum("ClkPullIn6")]
        ClkPullIn6,
        [XmlEnum("ClkPullIn7")]
        ClkPullIn7,
        /// <summary>
        /// Reserved holds 8 between the two runs, which keeps ClkPushOut n at n + 8.
        /// </summary>
        [XmlEnum("Reserved")]
        Reserved,
        [XmlEnum("ClkPushOut1")]
        ClkPushOut1,
        [XmlEnum("ClkPushOut2")]
        ClkPushOut2,
        [XmlEnum("ClkPushOut3")]
        ClkPushOut3,
        [XmlEnum("ClkPushOut4")]
        ClkPushOut4,
        [XmlEnum("ClkPushOut5")]
        ClkPushOut5,
        [XmlEnum("ClkPushOut6")]
        ClkPushOut6,
        [XmlEnum("ClkPushOut7")]
        ClkPushOut7
    }
}
