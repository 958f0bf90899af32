namespace Intel.PerfTune.ServerUtilities.XMP
{
    #region Using References
    using System;
    using System.Collections.Generic;
    #endregion
    /// <summary>
    /// Settings are stored per XmpProfileSettings key, and each key holds an optional profile value
    /// and an optional platform value. Equality compares these entries only. The scalar members set
    /// by Clone (CAS support, timebase, revision, unsupported flag) take no part in it.
    /// </summary>
    [Serializable]
    internal class XmpProfile : IXmpProfile, ICloneable, IEquatable<IXmpProfile>
    {
        #region Methods
        #region Public
        /// <summary>
        /// Internal dictionary of XmpProfileValues types.  Keyed on XmpProfileSettings enum type.
        /// </summary>
        private Dictionary<XmpProfileSettings, XmpProfileValues> m_settings = new Dictionary<XmpProfileSettings, XmpProfileValues>();

        /// <summary>
        /// True if the profile is unsupported, false otherwise
        /// </summary>
        private bool m_unsupported = false;

        /// <summary>
        /// Version of the raw XMP revision data
        /// </summary>
        private byte m_rawRevision;

        /// <summary>
        /// XMP Medium Time Base Dividend
        /// </summary>
        private byte m_pTBDividend;

        /// <summary>
        /// XMP Medium Timebase Divisor
        /// </summary>
        private byte m_pTBDivisor;

        /// <summary>
        /// The CAS latency supported by this profile
        /// </summary>
        private XmpCasSupported m_supporteCAS;

        /// <summary>
        /// Determines if the internal collection contains the supplied XmpProfileSettings value
        /// </summary>
        /// <param name="setting">XmpProfileSettings value</param>
        /// <returns>True if the selected item type exists, false otherwise</returns>
        public bool ContainsProfileValue(XmpProfileSettings setting)
        {
            bool valueExists = false;

            if (m_settings.ContainsKey(setting))
            {
                valueExists = true;
            }

            return valueExists;
        }

        /// <summary>
        /// Gets a profile value from the internal collection.
        /// Be sure that the profile exists by calling the ContainsProfileValue() method before
        /// calling this
        /// </summary>
        /// <typeparam name="T">XmpProfileSetting value type, generic</typeparam>
        /// <param name="setting">XmpProfileSettings value</param>
        /// <returns>The profile value</returns>
        public T GetProfileValue<T>(XmpProfileSettings setting) where T : IComparable
        {
            XmpProfileValues values;
            // The fallback is a boxed int 0. When the setting is missing, or has no profile value,
            // the cast below only succeeds if T is int; any other T throws InvalidCastException.
            // That is why callers must check ContainsProfileValue first.
            IComparable toReturn = 0;

            // Sanity check
            if (m_settings.TryGetValue(setting, out values) && values.Profile != null)
            {
                toReturn = values.Profile.Value;
            }

            // This is an unboxing cast, so T must match the stored value's runtime type exactly. A
            // value stored as a byte cannot be read back as an int.
            return (T)toReturn;
        }

        /// <summary>
        /// Sets a value in the internal collection
        /// </summary>
        /// <typeparam name="T">XmpProfileSettings value type, generic</typeparam>
        /// <param name="setting">XmpProfileSettings value to set in the collection</param>
        /// <param name="value">Value to set for the item type</param>
        public void SetPlatformValue<T>(XmpProfileSettings setting, T value) where T : IComparable
        {
            // The entry for a setting is shared between the platform and profile setters. Each
            // setter fills only its own half and leaves the other half as it found it.
            XmpProfileValues values = null;

            if (m_settings.TryGetValue(setting, out values))
            {
                if (values.Platform == null)
                {
                    // The pair is created lazily because an entry made by SetProfileValue starts
                    // with no platform value.
                    values.Platform = new Utilities.ValueTypePair();
                }

                // The declared generic type is recorded, not value.GetType(). Storing a setting
                // with a different T later replaces the type along with the value.
                values.Platform.Type = typeof(T);
                values.Platform.Value = value;

                // Update dictionary
                m_settings[setting] = values;
            }
            else
            {
                // Create new
                values = new XmpProfileValues();
                // An entry created here has a platform value but no profile value. GetProfileValue
                // returns its int 0 fallback for such a setting.
                values.Platform = new Utilities.ValueTypePair();
                values.Platform.Type = typeof(T);
                values.Platform.Value = value;
                m_settings.Add(setting, values);
            }
        }

        /// <summary>
        /// Sets a value in the internal collection
        /// </summary>
        /// <typeparam name="T">XmpProfileSettings value type, generic</typeparam>
        /// <param name="setting">XmpProfileSettings value to set in the collection</param>
        /// <param name="value">Value to set for the item type</param>
        public void SetProfileValue<T>(XmpProfileSettings setting, T value) where T : IComparable
        {
            // This mirrors SetPlatformValue for the profile half of the entry.
            XmpProfileValues values = null;

            if (m_settings.TryGetValue(setting, out values))
            {
                if (values.Profile == null)
                {
                    values.Profile = new Utilities.ValueTypePair();
                }

                values.Profile.Type = typeof(T);
                values.Profile.Value = value;

                // Update dictionary
                m_settings[setting] = values;
            }
            else
            {
                // Create new
                values = new XmpProfileValues();
                // Platform is null for a new entry until SetPlatformValue fills it.
                // CompareXmpProileValues treats a null platform on both sides as equal.
                values.Platform = null;
                values.Profile = new Utilities.ValueTypePair();
                values.Profile.Type = typeof(T);
                values.Profile.Value = value;
                m_settings.Add(setting, values);
            }
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Returns a copy of the current object
        /// </summary>
        /// <returns>A copy of the current object</returns>
        /// <remarks>
        /// Performs a shallow copy of the current object
        /// </remarks>
        public object Clone()
        {
            // The dictionary is new, but its XmpProfileValues entries are the same instances.
            // Changing a pair through one profile shows up in the clone.
            XmpProfile x = new XmpProfile();

            // Copy members
            x.SupportedCL = this.SupportedCL;
            x.MediumTimebaseDividend = this.MediumTimebaseDividend;
            x.MediumTimebaseDivisor = this.MediumTimebaseDivisor;
            x.RawRevision = this.RawRevision;
            x.IsUnsupportedProfile = this.IsUnsupportedProfile;

            // Copy the dictionary contents
            foreach (KeyValuePair<XmpProfileSettings, XmpProfileValues> kvp in m_settings)
            {
                // Add cannot hit a duplicate here, because the keys come from another dictionary
                // and the target starts empty.
                x.m_settings.Add(kvp.Key, kvp.Value);
            }

            return x;
        }

        /// <summary>
        /// Returns a hash code for the current values of this object.
        /// </summary>
        /// <returns>Default hash code</returns>
        public override int GetHashCode()
        {
            // This is reference identity and is not aligned with the value-based IEquatable.Equals
            // below. Two equal profiles can hash differently.
            return base.GetHashCode();
        }

        /// <summary>
        /// Helper used to compare two XmpProfileValues structures
        /// </summary>
        /// <param name="v1">XmpProfileValues structure 1</param>
        /// <param name="v2">XmpProfileValues structure 2</param>
        /// <returns>True if the two types are identical, false otherwise</returns>
        private bool CompareXmpProileValues(XmpProfileValues v1, XmpProfileValues v2)
        {
            // Platform may be absent on either side. A missing platform counts as equal only when
            // both sides lack one.
            bool identical = true;

            // Check nulls first
            if ((v1.Platform == null) != (v2.Platform == null))
            {
                identical = false;
                return identical;
            }

            // If either is non-null, compare
            if (v1.Platform != null && v2.Platform != null)
            {
                if (!((IEquatable<Utilities.IValueTypePair>)v1.Platform).Equals(v2.Platform))
                {
                    identical = false;
                    return identical;
                }
            }

            // Profile may be absent too. A missing profile counts as equal only when both sides
            // lack one.
            if ((v1.Profile == null) != (v2.Profile == null))
            {
                identical = false;
                return identical;
            }

            if (v1.Profile != null && !((IEquatable<Utilities.IValueTypePair>)v1.Profile).Equals(v2.Profile))
            {
                identical = false;
                return identical;
            }

            return identical;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        bool IEquatable<IXmpProfile>.Equals(IXmpProfile obj)
        {
            // Equality is decided by settings content only. Revision, timebase, CAS support and
            // the unsupported flag are ignored.
            bool objectsAreEqual = true;

            // Sanity check
            if (obj != null && obj is XmpProfile)
            {
                // First quick compare the ProfileSettings dictionary counts
                IDictionary<XmpProfileSettings, XmpProfileValues> d = obj.ProfileSettings;
                // Equal counts, plus every local key being found in the other dictionary, means
                // both hold the same key set. A key missing on one side shows up as a failed
                // lookup below.
                if (d.Count != m_settings.Count)
                {
                    objectsAreEqual = false;
                    return objectsAreEqual;
                }

                // If same counts, then we have to check each item manually
                foreach (KeyValuePair<XmpProfileSettings, XmpProfileValues> kvp in m_settings)
                {
                    // Try to retrieve the value from the supplied
                    XmpProfileValues v;
                    if (d.TryGetValue(kvp.Key, out v))
                    {
                        // Compare the actual value
                        if (!CompareXmpProileValues(v, kvp.Value))
                        {
                            objectsAreEqual = false;
                            break;
                        }
                    }
                    else
                    {
                        // Profile values did not exist
                        objectsAreEqual = false;
                        break;
                    }
                }
            }
            else
            {
                // Another IXmpProfile implementation is never equal, even with identical settings.
                objectsAreEqual = false;
            }

            return objectsAreEqual;
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current profile settings
        /// </summary>
        public IDictionary<XmpProfileSettings, XmpProfileValues> ProfileSettings
        {
            get
            {
                // This is the live dictionary, not a copy. Callers that modify it change this
                // profile.
                return m_settings;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether this profile is unsuppported
        /// </summary>
        public bool IsUnsupportedProfile
        {
            get
            {
                return m_unsupported;
            }
            set
            {
                m_unsupported = value;
            }
        }

        /// <summary>
        /// Gets or sets the CAS latency supported by this profile
        /// </summary>
        public XmpCasSupported SupportedCL
        {
            get
            {
                return m_supporteCAS;
            }
            set
            {
                m_supporteCAS = value;
            }
        }

        /// <summary>
        /// Gets or sets the XMP Medium Timebase Dividend
        /// </summary>
        public byte MediumTimebaseDividend
        {
            get
            {
                return m_pTBDividend;
            }
            set
            {
                m_pTBDividend = value;
            }
        }

        /// <summary>
        /// Gets or sets the XMP Medium Timebase Divisor
        /// </summary>
        public byte MediumTimebaseDivisor
        {
            get
            {
                return m_pTBDivisor;
            }
            set
            {
                m_pTBDivisor = value;
            }
        }

        /// <summary>
        /// Gets the current medium timebase value
        /// </summary>
        /// <value>The dividend divided by the divisor</value>
        public float MediumTimebase
        {
            get
            {
                // The dividend is converted to float before dividing, so fractions survive: 1 / 8
                // gives 0.125. A divisor of 0 gives Infinity, or NaN when the dividend is also 0,
                // rather than an exception.
                return (float)m_pTBDividend / m_pTBDivisor;
            }
        }

        /// <summary>
        /// Gets or sets the raw XMP revision
        /// </summary>
        public byte RawRevision
        {
            get
            {
                return m_rawRevision;
            }
            set
            {
                m_rawRevision = value;
            }
        }
        #endregion
    }
}
