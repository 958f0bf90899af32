using System.Collections.Generic;
using Intel.PerfTune.ServerUtilities.XMP;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    /// <summary>
    /// Interface for access to the XMP module profiles
    /// </summary>
    public interface IXmpSupport 
    {
        /// <summary>
        /// Call once to populate the module available profiles and status
        /// </summary>
        void Init();

        /// <summary>
        /// XmpStatus: communicates the status of the XMP Profiles that are available
        /// </summary>
        XmpStatus Status { get; }

        /// <summary>
        /// Index by XmpSelection, up to 3 total entries
        /// </summary>
        IDictionary<XmpSelection, IXmpProfile> Profiles { get; }

        /// <summary>
        /// Configure the lib such that non-standard profiles will be returned, set once at init, for read-only.  
        /// When false, non-standard profiles are filtered and not included in Profiles collection, but do affect
        /// status.
        /// </summary>
        bool AllowUnsupportedProfiles { get; }
    }
}
