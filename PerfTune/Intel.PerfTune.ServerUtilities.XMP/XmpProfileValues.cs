namespace Intel.PerfTune.ServerUtilities.XMP
{
    using System;

    /// <summary>
    /// One XMP setting of a profile: the value the DIMM's profile gives, and the value the
    /// platform applies. Either may be null.
    /// </summary>
    [Serializable]
    public class XmpProfileValues
    {
        public Utilities.ValueTypePair Profile;

        public Utilities.ValueTypePair Platform;
    }
}
