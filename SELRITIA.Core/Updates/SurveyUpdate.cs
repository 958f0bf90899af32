/*
 * Downloads a remote XML survey configuration, reads its name/value items and decides whether a
 * newer survey should be announced. CheckForUpdate skips the work while a parse is flagged as
 * running or the machine is offline. ProcessSurveyConfigFile first clears the fields and the
 * persisted settings, then fetches over HTTP (through a proxy if enabled) and reads the "survey
 * url", "status" and "version" items. It raises Update only when the survey is available, has a
 * URL and its version exceeds the one recorded in preferences.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Globalization;

using Intel.SELRITIA.Net;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Updates {

	public class SurveyUpdate : IUpdate {
		#region c'tors

		/// <summary>
		/// Construction also wipes the persisted survey URL and version in Settings, not just the
		/// fields.
		/// </summary>
		public SurveyUpdate() {
			this.Initialize();
		}

		#endregion

		#region interface implementation

		public void Dispose() { }

		#endregion

		#region public properties

		public string Url {
			get { return this.m_Url; }
		}

		public double Version {
			get { return this.m_Version; }
		}

		public bool Available {
			get { return this.m_Available; }
		}

		public bool ConfigParsingDone {
			get { return this.m_ConfigParsingDone; }
		}

		public bool UpdateEnabled {
			get { return Preferences.Preferences.SurveyNotificationsEnabled; }
		}

		#endregion

		#region public methods

		public void CheckForUpdate() {
			// Nothing is requested while a parse is flagged as running or when there is no
			// connection.
			if(this.m_ConfigParsing || !NetworkUtils.IsConnectedToInternet())
				return;
			this.ProcessSurveyConfigFile();
			return;
		}

		#endregion

		#region private methods

		private void Initialize() {
			Settings.Default.SurveyAvailableUrl = "";
			Settings.Default.SurveyAvailableVersion = 0;
			Settings.Default.Save();
			this.m_Url = "";
			this.m_Version = 0;
			this.m_Available = false;
			this.m_ConfigParsingDone = false;
			this.m_ConfigParsing = false;
		}

		private void ProcessSurveyConfigFile() {
			// Each parse starts from cleared state, so an empty or failed fetch leaves Url empty,
			// Version 0 and Available false.
			this.Initialize();
			this.m_ConfigParsing = true;

			HttpWebResponse response = null;
			Stream stream = null;
			XmlTextReader xReader = null;
			XmlSerializer serializer = null;
			SurveyXmlConfig config = null;
			int iItems = 0;

			try {
				string strUrl = Settings.Default.SurveyConfigurationUrl;
				LoggingManager.Post(AlertType.Information, "Survey Update",
					"Getting survey configuration");
				HttpWebRequest request = (HttpWebRequest) NetworkUtils.CreateWebRequest(strUrl);
				if(Preferences.Preferences.ProxyEnabled) {
					request.Proxy = NetworkUtils.GetProxy(strUrl, Preferences.Preferences.ProxyUrl);
				}
				response = (HttpWebResponse) request.GetResponse();
				stream = response.GetResponseStream();
				xReader = new XmlTextReader(stream);
				// The null resolver and prohibited DTDs keep the reader from fetching external
				// entities or processing DTDs in the downloaded document.
				xReader.XmlResolver = null;
				xReader.DtdProcessing = DtdProcessing.Prohibit;
				serializer = new XmlSerializer(typeof(SurveyXmlConfig));
				config = (SurveyXmlConfig) serializer.Deserialize(xReader);

				iItems = config.Items.Length;
				// A root with no item elements ends the parse here, and ConfigParsingDone stays
				// false.
				if(iItems == 0) {
					LoggingManager.Post(AlertType.Information, "Survey Update",
						"Survey configuration not found");
					this.m_ConfigParsing = false;
					return;
				}
				
				for(int i = 0; i < iItems; i++) {
					// Names match in any casing, unknown names are ignored, and a repeated name
					// keeps its last value.
					switch(config.Items[i].Name.ToLower()) {
						case "survey url":
							m_Url = config.Items[i].Value;
							break;
						case "status":
							m_Available = config.Items[i].Value.ToLower().Equals("true");
							break;
						case "version":
							// A new NumberFormatInfo is culture-invariant, so "1.5" parses as 1.5
							// on any locale, and a malformed value throws into the catch.
							m_Version = Convert.ToDouble(config.Items[i].Value, new NumberFormatInfo());
							break;
					}
				}

				// Example: with a status of "true", a non-empty URL and version 2.0, a previous
				// version of 1.0 qualifies, but 2.0 does not because the version must be greater.
				if(this.m_Available && !string.IsNullOrEmpty(this.m_Url) && 
					this.m_Version > Preferences.Preferences.PreviousSurveyVersion) {
					// With no subscribers the survey is neither persisted nor announced, though
					// Available stays true.
					if(Update != null) {
						Settings.Default.SurveyAvailableUrl = this.m_Url;
						Settings.Default.SurveyAvailableVersion = this.m_Version;
						Settings.Default.Save();
						LoggingManager.Post(AlertType.Information, "Survey Update",
							"Survey found and available, version " + m_Version);
						Update(this);
					}
				} else {
					this.m_Available = false;
					LoggingManager.Post(AlertType.Information, "Survey Update",
						"Survey not available");
				}
				this.m_ConfigParsingDone = true;
			} catch(Exception e) {
				// Any network, XML or number failure is logged and clears the parsed values.
				LoggingManager.Post(AlertType.Error, "Survey Update", e);
				this.m_Url = "";
				this.m_Version = 0.0;
				this.m_Available = false;
				this.m_ConfigParsing = false;
			} finally {
				if(stream != null)
					stream.Close();
				if(response != null)
					response.Close();
			}
			// Also clears the flag on the normal path so a later CheckForUpdate can run again.
			this.m_ConfigParsing = false;
		}
		#endregion

		#region class data

		private string m_Url;
		private double m_Version;
		private bool m_Available;
		private bool m_ConfigParsingDone;
		private bool m_ConfigParsing;

		#endregion

		#region event members

		public event UpdateDelgate Update;

		#endregion
	}
}
