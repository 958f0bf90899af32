/*
 * Init rebuilds Status and Profiles from scratch on each call, so callers should run it before
 * reading either property. It probes each SPD address in turn and ORs one flag per finding into
 * the status. The profiles of every later XMP DIMM are compared with the first DIMM's profiles
 * only to flag a mismatch. After the scan, the first DIMM's profiles are filtered by the
 * unsupported-profile setting. Any exception outside the per-slot presence read stops the scan and
 * adds the initialization-failure flag.
 */
namespace Intel.PerfTune.ServerUtilities.XMP
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using SmbusAccessLib;

    /// <summary>
    /// Finds the DIMMs on the SMBus (SPD at 50h to 57h), checks that they are DDR3 with an XMP 1.x
    /// header, and reads their XMP profiles. The profiles offered are those of the first XMP
    /// DIMM; the status says what was found on all of them.
    /// </summary>
    public class XmpSupport : IXmpSupport
    {
        /// <summary>
        /// The range 0x50 to 0x57 covers eight slots, and the byte loop counter ends safely because
        /// 0x57 is far below 255.
        /// </summary>
        private const byte FirstSpdAddress = 0x50;
        private const byte LastSpdAddress = 0x57;
        private const byte SpdDramType = 0x02;
        private const byte DramTypeDdr3 = 0x0B;
        private const byte SpdXmpIdLow = 0xB0;
        private const byte SpdXmpIdHigh = 0xB1;
        private const byte SpdXmpRevision = 0xB3;
        private const byte XmpIdLow = 0x0C;
        private const byte XmpIdHigh = 0x4A;

        private XmpStatus m_Status = XmpStatus.XmpNone;
        private readonly Dictionary<XmpSelection, IXmpProfile> m_Profiles = new Dictionary<XmpSelection, IXmpProfile>();

        public XmpSupport(bool allowUnsupportedProfiles)
        {
            AllowUnsupportedProfiles = allowUnsupportedProfiles;
        }

        public void Init()
        {
            // Clearing both fields keeps flags and profiles from an earlier Init from surviving
            // into this one.
            m_Status = XmpStatus.XmpNone;
            m_Profiles.Clear();
            try
            {
                SmbusControlClass smb = new SmbusControlClass();
                Dictionary<XmpSelection, IXmpProfile> first = null;
                for (byte spd = FirstSpdAddress; spd <= LastSpdAddress; spd++)
                {
                    byte dramType;
                    // Only this first read treats a failure as an empty slot. A failure in the
                    // later reads jumps to the outer catch and ends the whole scan.
                    try
                    {
                        smb.ByteRead(spd, SpdDramType, out dramType);
                    }
                    catch (Exception)
                    {
                        continue;   // no DIMM in this slot
                    }
                    if (dramType != DramTypeDdr3)
                    {
                        m_Status |= XmpStatus.NonDDR3MemoryFound;
                        continue;
                    }
                    byte idLow, idHigh, revision;
                    smb.ByteRead(spd, SpdXmpIdLow, out idLow);
                    smb.ByteRead(spd, SpdXmpIdHigh, out idHigh);
                    smb.ByteRead(spd, SpdXmpRevision, out revision);
                    // The high nibble of the revision byte is the major version. For example, 0x12
                    // gives 1 and is accepted, while 0x20 gives 2 and is rejected.
                    if (idLow != XmpIdLow || idHigh != XmpIdHigh || (revision >> 4) != 1)
                    {
                        m_Status |= XmpStatus.NonXmpEnabledMemoryFound;
                        continue;
                    }
                    m_Status |= XmpStatus.XmpMemoryFound;
                    Dictionary<XmpSelection, IXmpProfile> profiles = new XmpHandle1x().ReadXmpProfiles(smb, revision, spd);
                    // A mismatch only sets a flag, and the first DIMM's profiles stay the ones
                    // offered.
                    if (first == null)
                    {
                        first = profiles;
                    }
                    else if (!_SameProfiles(first, profiles))
                    {
                        m_Status |= XmpStatus.NonMatchingProfilesFound;
                    }
                }
                if (first != null)
                {
                    foreach (KeyValuePair<XmpSelection, IXmpProfile> profile in first)
                    {
                        // A null profile is skipped without setting any flag.
                        if (profile.Value == null)
                        {
                            continue;
                        }
                        // The unsupported flag is set even when such profiles are allowed and
                        // kept.
                        if (profile.Value.IsUnsupportedProfile)
                        {
                            m_Status |= XmpStatus.UnsupportedProfilesFound;
                            if (!AllowUnsupportedProfiles)
                            {
                                continue;
                            }
                        }
                        // Any key other than Profile1 is reported as Profile2.
                        m_Status |= (profile.Key == XmpSelection.Profile1) ? XmpStatus.Profile1 : XmpStatus.Profile2;
                        m_Profiles[profile.Key] = profile.Value;
                    }
                }
            }
            catch (Exception e)
            {
                // Profiles already copied into m_Profiles before the exception stay there.
                m_Status |= XmpStatus.XmpInitializationFailure;
                Intel.Utilities.ExceptionHandling.Log(EventLogEntryType.Warning, "Unable to read the XMP profiles of the memory", e);
            }
        }

        /// <summary>
        /// Only the keys of a are checked. If b lacks one of them, the b[...] lookup throws, and
        /// that exception reaches Init's outer catch. Two nulls count as equal, and non-null
        /// profiles are compared with Equals.
        /// </summary>
        private static bool _SameProfiles(Dictionary<XmpSelection, IXmpProfile> a, Dictionary<XmpSelection, IXmpProfile> b)
        {
            foreach (KeyValuePair<XmpSelection, IXmpProfile> profile in a)
            {
                IXmpProfile other = b[profile.Key];
                if ((profile.Value == null) != (other == null) || (profile.Value != null && !profile.Value.Equals(other)))
                {
                    return false;
                }
            }
            return true;
        }

        public XmpStatus Status
        {
            get { return m_Status; }
        }

        /// <summary>
        /// The property returns the live dictionary, which the next Init clears and refills.
        /// </summary>
        public IDictionary<XmpSelection, IXmpProfile> Profiles
        {
            get { return m_Profiles; }
        }

        public bool AllowUnsupportedProfiles { get; private set; }
    }
}
