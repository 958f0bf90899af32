/*
 * Bit flags stored in a ushort, each member one distinct bit, so several results combine with
 * bitwise OR and are tested with masks.
 */
using System;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    [Flags]
    public enum XmpStatus : ushort
    {
        /// <summary>
        /// Zero has no bits, so HasFlag(XmpNone) is true for every value; compare equality instead.
        /// </summary>
        XmpNone                    = 0,
        XmpMemoryFound             = 1 << 0,
        NonDDR3MemoryFound         = 1 << 1,
        NonXmpEnabledMemoryFound   = 1 << 2,
        NonMatchingProfilesFound   = 1 << 3,
        UnsupportedProfilesFound   = 1 << 4,
        Profile1                   = 1 << 5,
        Profile2                   = 1 << 6,
        XmpInitializationFailure   = 1 << 7,
    }
}
