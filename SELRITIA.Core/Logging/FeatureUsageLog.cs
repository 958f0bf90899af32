using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Intel.SELRITIA.Logging
{
    /// <summary>
    /// Root of the feature usage XML file; one shared instance, set by ReadFeatureUsageLog, holds
    /// the top-level features.
    /// </summary>
    [XmlRoot("SELRITIAUseLog", IsNullable=false)]
    public class FeatureUsageLog
    {
        #region Attributes

        /// <summary>
        /// The feature static log which acts as singleton shared across SELRITIA
        /// </summary>
        private static FeatureUsageLog s_objFeatureStaticLog;
        /// <summary>
        /// The name of the application logfile
        /// </summary>
        private string m_strApplicationName;
        /// <summary>
        /// The version of the application/control center
        /// </summary>
        private string m_strVersion;
        /// <summary>
        /// The map containing the feature usage entries
        /// </summary>
        private Dictionary<string, FeatureUsage> m_objFeatureUsageMap;

        #endregion //Attributes

        #region Properties

        /// <summary>
        /// The name of the application logfile
        /// </summary>
        private string ApplicationName
		{
			// ApplicationName and Version are private, so XmlSerializer neither writes nor reads
			// them.
			get
			{
				return m_strApplicationName;
			}
			set
			{
				m_strApplicationName = value;
			}
		}
		/// <summary>
        /// The version of the application/control center
		/// </summary>
		private string Version
		{
			get
			{
				return m_strVersion;
			}
			set
			{
				m_strVersion = value;
			}
		}
        /// <summary>
        /// The map containing the feature usage entries
        /// </summary>
        [XmlElement("item")]
        public FeatureUsage[] Features
        {
            get
            {
                return new List<FeatureUsage>(m_objFeatureUsageMap.Values).ToArray();
            }
            set
            {
                // A null array throws here in the foreach; duplicate names keep the last entry.
                m_objFeatureUsageMap = new Dictionary<string, FeatureUsage>();
                foreach(FeatureUsage objFeature in value)
                {
                    m_objFeatureUsageMap[objFeature.FeatureName] = objFeature;
                }
            }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureUsageLog ()
        {
            m_objFeatureUsageMap = new Dictionary<string, FeatureUsage>();
            m_strVersion = null;
            m_strApplicationName = null;
        }

        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Sets the application name
        /// </summary>
        /// <param name="strApplicationName">The application name</param>
        public static void SetApplicationName(string strApplicationName)
        {
            // Sets the name only once and only after the shared log has been read; calls before
            // that are ignored.
            if (s_objFeatureStaticLog != null && s_objFeatureStaticLog.ApplicationName == null)
            {
                s_objFeatureStaticLog.ApplicationName = strApplicationName;
            }
        }
        /// <summary>
        /// Sets the application version
        /// </summary>
        /// <param name="strVersion">The version in format "0.0.0.0"</param>
		public static void SetVersion(string strVersion)
		{
			if (s_objFeatureStaticLog != null && s_objFeatureStaticLog.Version == null)
			{
				s_objFeatureStaticLog.Version = strVersion;
			}
		}
        /// <summary>
        /// Reads the feature usage log file and creates an object
        /// </summary>
        public static void ReadFeatureUsageLog ()
        {
            ReadFeatureUsageLog(Resource.FeatureUseLogFileName);
        }
        /// <summary>
        /// Reads the feature usage log file and creates an object
        /// </summary>
        /// <param name="strFileName">The feature usage log file name</param>
        public static void ReadFeatureUsageLog (string strFileName)
        {
            // The name is appended to the base directory under "logs", so it must be a bare file
            // name, not a path.
            strFileName = AppDomain.CurrentDomain.BaseDirectory + "logs\\" + strFileName;
            if(!File.Exists(strFileName))
            {
                // A missing file starts an empty log rather than failing.
                s_objFeatureStaticLog = new FeatureUsageLog();
            }
            else
            {
                try
                {
                    // The reader is disposed even if deserializing throws, so the file handle is
                    // released.
                    using (TextReader txtReader = new StreamReader(strFileName))
                    {
                        XmlSerializer objSerializer = new XmlSerializer(typeof(FeatureUsageLog));
                        XmlReaderSettings objSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        s_objFeatureStaticLog = (FeatureUsageLog)objSerializer.Deserialize(XmlReader.Create(txtReader, objSettings));
                    }
                }
                catch(Exception ex)
                {
                    // A corrupt or unreadable file is replaced by an empty log, and the next write
                    // overwrites the file with it.
                    s_objFeatureStaticLog = new FeatureUsageLog();
                    LoggingManager.Post(AlertType.Error, "", ex);
                }
            }
        }
        /// <summary>
        /// Creates a new or logs the usage of an existing log entry
        /// </summary>
        /// <param name="strFeatureName">The name of the feature usage to logs</param>
        public static void LogFeatureUsage (string strFeatureName)
        {
            FeatureUsage objFeature = null;
            // Throws if ReadFeatureUsageLog has not run first, since the shared instance is still
            // null.
            if(!s_objFeatureStaticLog.m_objFeatureUsageMap.ContainsKey(strFeatureName))
            {
                objFeature = new FeatureUsage(strFeatureName);
                s_objFeatureStaticLog.m_objFeatureUsageMap.Add(strFeatureName, objFeature);
            }
            else
            {
                s_objFeatureStaticLog.m_objFeatureUsageMap[strFeatureName].LogFeatureUsage();
            }
            //Apply changes
            WriteFeatureUsageLog();
        }
        /// <summary>
        /// Opens the feature usage log file and writes the changes
        /// </summary>
        public static void WriteFeatureUsageLog ()
        {
            WriteFeatureUsageLog(Resource.FeatureUseLogFileName);
        }
        /// <summary>
        /// Opens the feature usage log file and writes the changes
        /// </summary>
        /// <param name="strFileName">The feature usage log file name</param>
        public static void WriteFeatureUsageLog (string strFileName)
        {
            strFileName = AppDomain.CurrentDomain.BaseDirectory + "logs\\" + strFileName;
            try
            {
                // StreamWriter truncates the existing file, so a failure partway through
                // serialization can leave it incomplete.
                using (TextWriter txtWriter = new StreamWriter(strFileName))
                {
                    XmlSerializer objSerializer = new XmlSerializer(typeof(FeatureUsageLog));
                    objSerializer.Serialize(txtWriter, s_objFeatureStaticLog);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Error, "", ex);
            }
        }

        #endregion //Public Methods
    }
}
