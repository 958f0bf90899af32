/*
 * Declares the reader that returns the XMP profiles of one memory module over SMBus, keyed by
 * profile selection.
 */
using SmbusAccessLib;
using System.Collections.Generic;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    internal interface IXmpHandle
    {
        Dictionary<XmpSelection, IXmpProfile> ReadXmpProfiles(
            SmbusControlClass smb, 
            byte revision, 
            byte memoryStick);
    }
}
