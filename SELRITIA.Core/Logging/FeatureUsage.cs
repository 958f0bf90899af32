using System;
using System. Collections. Generic;
using System.Xml.Serialization;

namespace Intel.SELRITIA. Logging
{
    /// <summary>
    /// A usage counter that can hold named sub-features, forming a tree keyed by feature name at
    /// each level.
    /// </summary>
    public class FeatureUsage
    {
        #region Attributes

        /// <summary>
        /// The name of the feature
        /// </summary>
        private string m_strFeatureName;
        /// <summary>
        /// How often was this feature used
        /// </summary>
        private int m_iUsageCount;
        /// <summary>
        /// When was the first usage
        /// </summary>
        private DateTime m_dtFirstUsage;
        /// <summary>
        /// When was the last usage
        /// </summary>
        private DateTime m_dtLastUsage;
        /// <summary>
        /// Contain the sub features
        /// </summary>
        private Dictionary<string, FeatureUsage> m_objSubFeatureMap;

        #endregion //Attributes

        #region Properties

        /// <summary>
        /// The name of the feature
        /// </summary>
        [XmlAttribute("Name")]
        public string FeatureName
        {
            get
            {
                return m_strFeatureName;
            }
            set
            {
                m_strFeatureName = value;
            }
        }
        /// <summary>
        /// How often was this feature used
        /// </summary>
        [XmlAttribute("Value")]
        public int UsageCount
        {
            get
            {
                return m_iUsageCount;
            }
            set
            {
                m_iUsageCount = value;
            }
        }
        /// <summary>
        /// When was the first usage
        /// </summary>
        [XmlElement(DataType = "date")]
        private DateTime FirstUsage
        {
            get
            {
                return m_dtFirstUsage;
            }
            set
            {
                m_dtFirstUsage = value;
            }
        }
        /// <summary>
        /// When was the last usage
        /// </summary>
        [XmlElement(DataType = "date")]
        private DateTime LastUsage
        {
            get
            {
                return m_dtLastUsage;
            }
            set
            {
                m_dtLastUsage = value;
            }
        }
        /// <summary>
        /// Serialize the sub feature map
        /// </summary>
        [XmlArray("SubFeatures", IsNullable=true)]
        private FeatureUsage[] SubFeatures
        {
            get
            {
                // Built on each read, so the array is a snapshot and changes to it do not reach
                // the map.
                return new List< FeatureUsage> (m_objSubFeatureMap.Values).ToArray();
            }
            set
            {
                // A null array leaves the map as it was; duplicate names in the array keep only
                // the last entry.
                if(value != null)
                {
                    m_objSubFeatureMap = new Dictionary<string,FeatureUsage>();
                    foreach(FeatureUsage objFeature in value)
                    {
                        m_objSubFeatureMap[objFeature.FeatureName] = objFeature;
                    }
                }
            }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// For serialization method
        /// </summary>
        protected FeatureUsage()
        {
            // A new entry starts at a count of 1 because creating it is itself the first recorded
            // use.
            m_objSubFeatureMap = new Dictionary<string, FeatureUsage>();
            m_dtFirstUsage = DateTime.Now;
            m_dtLastUsage = DateTime.Now;
            m_iUsageCount = 1;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strFeatureName">The name of the feature</param>
        public FeatureUsage(string strFeatureName)
            : this()
        {
            m_strFeatureName = strFeatureName;
        }
        /// <summary>
        /// Logs the feature usage
        /// </summary>
        public void LogFeatureUsage()
        {
            // Only the count and the last-use time change; the first-use time stays as set at
            // creation.
            ++m_iUsageCount;
            m_dtLastUsage = DateTime.Now;
        }

        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Logs the feature usage
        /// </summary>
        public void LogFeatureUsage(string strSubFeatureName)
        {
            FeatureUsage objFeature = null;
            //if the feature name contains a "." then log the following string as a sub feature
            if (strSubFeatureName.Contains("."))
            {
                string[] astrSubFeatureParts = strSubFeatureName.Split('.');
                // Replace removes every occurrence of the first segment plus a dot, not just the
                // leading one, so "A.X.A.Y" becomes "X.Y".
                strSubFeatureName = strSubFeatureName.Replace(astrSubFeatureParts[0] + ".", "");
                if (!m_objSubFeatureMap.ContainsKey(astrSubFeatureParts[0]))
                {
                    // A freshly created parent is not incremented here, so its count stays 1
                    // however many different children are added under it.
                    objFeature = new FeatureUsage(astrSubFeatureParts[0]);
                    m_objSubFeatureMap.Add(astrSubFeatureParts[0], objFeature);
                }
                m_objSubFeatureMap[astrSubFeatureParts[0]].LogFeatureUsage(strSubFeatureName);
            }
            else
            {
                if (!m_objSubFeatureMap.ContainsKey(strSubFeatureName))
                {
                    // A new leaf starts at 1 and is not also incremented, so the first call yields
                    // a count of 1, the second 2.
                    objFeature = new FeatureUsage(strSubFeatureName);
                    m_objSubFeatureMap.Add(strSubFeatureName, objFeature);
                }
                else
                {
                    m_objSubFeatureMap[strSubFeatureName].LogFeatureUsage();
                }
            }
        }

        #endregion //Public Methods
    }
}
