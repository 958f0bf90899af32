using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    /// <summary>
    /// Implementers must support both cloning and value equality, because profiles are compared and
    /// copied as objects rather than by reference.
    /// </summary>
    public interface IXmpProfile : ICloneable, IEquatable<IXmpProfile>
    {
        /// <summary>
        /// Collection of all software manageable profile settings, dictionary.  
        /// Key is the profile setting name.  Value is an XmpProfileValues object, containing
        /// the associated read-only value as well as any software limits.
        /// </summary>
        IDictionary<XmpProfileSettings,XmpProfileValues> ProfileSettings { get; }

        /// <summary>
        /// Indicates that this profile was an unsupported profile.  Can not be set to TRUE
        /// if supported CL is not XMP_UNSUPPORTED_CAS.
        /// </summary>
        bool IsUnsupportedProfile { get; set; }
    }
}
