namespace Intel.SELRITIA.Updates {
	using System;
	using System.Net;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;
	using System.Threading;
	using Intel.SELRITIA.Net;
	using Intel.SELRITIA.SystemInformation;
	using Intel.SELRITIA.Communication;
	using Intel.SELRITIA.Preferences;
	using System.Collections.ObjectModel;

	public class ProductUpdate {
		private const string MAINFEEDDIRECTORY = "https://feeds.downloadcenter.example/rss/directory.ashx?lang=eng";
		// Variables
		private string m_strProductName;
		private string m_strCurrentVersion;

		protected bool m_bUseProxy;
		protected string m_strProxyUrl;
		private bool m_bUpdateChecking;
		private RssChannel m_objProductRssChannel;


		public ProductUpdate() {
			// inform SystemData of which IDataProvider to use if we haven't already
			if (!SystemData.Initialized) {
				SystemData.Initialize(new WMIDataProvider());
			}

			// get the current product information
			m_strProductName = SystemData.BoardName;
			m_strCurrentVersion = "0.0.0.0";
			m_bUpdateChecking = false;
			m_objProductRssChannel = null;
		}

		public ProductUpdate(bool bUseProxy, string strProxyUrl, string strCurrentVersion) : this() {
			m_bUseProxy = bUseProxy;
			m_strProxyUrl = strProxyUrl;
			m_strCurrentVersion = strCurrentVersion;
		}

		public void CheckForUpdates() {
			if (!m_bUpdateChecking && NetworkUtils.IsConnectedToInternet()) {
				m_bUpdateChecking = true;

				// Create new thread
				Thread oT = new Thread(CheckProductRssFeed);
				oT.Start();
			}
		}

		public Collection<RssItem> GetRssItems() {
			while (m_bUpdateChecking) {
				Thread.Sleep(100);
			}

			if (m_objProductRssChannel == null) {
				return new Collection<RssItem>();
			}

			return m_objProductRssChannel.RSSItemCollection;
		}

		public List<RssItem> GetRssItem(string strItemName) {
			return GetRssItem(strItemName, false);
		}
		public List<RssItem> GetRssItem(string strItemName, bool bPartialMatch) {
			List<RssItem> oReturnItems = new List<RssItem>();

			while (m_bUpdateChecking) {
				Thread.Sleep(100);
			}

			// check for null
			if (m_objProductRssChannel == null) {
				return oReturnItems;
			}

			Collection<RssItem> oRssItems = m_objProductRssChannel.RSSItemCollection;

			foreach (RssItem oItem in oRssItems) {
				// Check the name and determine if we should match partially or not
				if (bPartialMatch) {
					if (oItem.Title.Contains(strItemName)) {
						oReturnItems.Add(oItem);
					}
				} else if (oItem.Title == strItemName) {
					oReturnItems.Add(oItem);
				}
			}

			return oReturnItems;
		}

		public bool RssItemExists(string strItemName) {
			return this.RssItemExists(strItemName, false);
		}
		public bool RssItemExists(string strItemName, bool bPartialMatch) {
			while (m_bUpdateChecking) {
				Thread.Sleep(100);
			}

			if (m_objProductRssChannel == null) {
				return false;
			}

			Collection<RssItem> oRssItems = m_objProductRssChannel.RSSItemCollection;

			foreach (RssItem oItem in oRssItems) {
				// Check the name and determine if we should match partially or not
				if (bPartialMatch) {
					if (oItem.Title.Contains(strItemName)) {
						return true;
					}
				} else if (oItem.Title == strItemName) {
					return true;
				}
			}

			return false;
		}

		// this function checks the product RSS feed against the current product version
		// to see if we have any updates available and if we do it stores a list of those
		// updates.
		private void CheckProductRssFeed() {
			// Variables
			HttpWebRequest oRequest = null;
			HttpWebResponse oResponse = null;
			Stream oResponseStream = null;
			XmlTextReader oTextStream = null;
			XmlDocument oRssDocument = null;
			String strRssFeedUrl;

			try {
				// Get the RSS feed URL for this product
				strRssFeedUrl = GetProductRssFeedUrl();

				// Return if feed was empty (no internet connection or feed domain offline)
				if (string.IsNullOrEmpty(strRssFeedUrl)) {
					m_bUpdateChecking = false;
					return;
				}

				// Create a web request
				oRequest = (HttpWebRequest)WebRequest.Create(strRssFeedUrl);

				// set proxy if there's one
				if (m_bUseProxy || Preferences.ProxyEnabled) {
					oRequest.Proxy = NetworkUtils.GetProxy(strRssFeedUrl, m_strProxyUrl);
				}

				// get the response and response stream
				oResponse = (HttpWebResponse)oRequest.GetResponse();
				oResponseStream = oResponse.GetResponseStream();

				// create a text stream reader and use that for the xml document to get the rss feed
				oTextStream = new XmlTextReader(oResponseStream);
				oTextStream.XmlResolver = null;

				// Load the RSS Feed
				oRssDocument = new XmlDocument();
				oRssDocument.XmlResolver = null;
				oRssDocument.Load(oTextStream);

				// Parse the RSS document
				ParseRssDocument(oRssDocument);
			} catch (Exception) {
				// a failed check keeps what was read so far; the next check reads the feed again
			} finally {
				// close and release resources
				if (oTextStream != null) oTextStream.Close();
				if (oResponseStream != null) oResponseStream.Close();
				if (oResponse != null) oResponse.Close();

				m_bUpdateChecking = false;
			}
		}

		// this function parses the RSS document and receives a list
		// of all updates in the RSS feed
		private void ParseRssDocument(XmlDocument objRssDocument) {
			// Variables
			XmlNamespaceManager oRssXmlNsmgr = null;

			if (objRssDocument == null) {
				m_objProductRssChannel = null;
				return;
			}

			// get the Xml Document namespace
			oRssXmlNsmgr = this.GetXmlDocumentNamespace(objRssDocument);
			m_objProductRssChannel = new RssChannel();
			m_objProductRssChannel.RSSItemCollection = new Collection<RssItem>();

			// get the description
			this.PopulateChannelDescription(objRssDocument);

			// add the items to the collection
			this.PopulateChannelItems(objRssDocument, oRssXmlNsmgr);
		}

		private void PopulateChannelItems(XmlDocument objRssDocument, XmlNamespaceManager objNamespaceManager) {
			// variables
			XmlNode oTempNode = null;
			XmlNodeList oItemNodes = objRssDocument.GetElementsByTagName("item");
			Collection<RssItem> oRssItemCollection = new Collection<RssItem>();
			m_objProductRssChannel.RSSItemCollection = oRssItemCollection;

			XmlNode oItemValueNode = null;
			foreach (XmlNode oItemNode in oItemNodes) {
				RssItem oRssItem = new RssItem();
				oRssItemCollection.Add(oRssItem);

				// Title
				oItemValueNode = oItemNode.SelectSingleNode("./title");
				oRssItem.Title = GetNodeText(oItemValueNode);

				// Link
				oItemValueNode = oItemNode.SelectSingleNode("./link");
				oRssItem.Link = GetNodeText(oItemValueNode);

				// Description
				oItemValueNode = oItemNode.SelectSingleNode("./description");
				oRssItem.Description = GetNodeText(oItemValueNode);

				// PubDate
				oItemValueNode = oItemNode.SelectSingleNode("./pubDate");
				oRssItem.PubDate = this.ParseIntelDCDateTime(GetNodeText(oItemValueNode));

				// Category
				oItemValueNode = oItemNode.SelectSingleNode("./category");
				oRssItem.Category = this.GetDownloadCategory(GetNodeText(oItemValueNode));

				// get the record information
				XmlNode oRecordInfoNode = (objNamespaceManager == null) ? null : oItemNode.SelectSingleNode("./DC:Record", objNamespaceManager);
				if (oRecordInfoNode != null) {
					oTempNode = oRecordInfoNode.SelectSingleNode("./DC:Version", objNamespaceManager);
					oRssItem.RecordVersion = oTempNode.InnerText;

					oTempNode = oRecordInfoNode.SelectSingleNode("./DC:Type", objNamespaceManager);
					oRssItem.DownloadType = oTempNode.InnerText;

					oTempNode = oRecordInfoNode.SelectSingleNode("./DC:Status", objNamespaceManager);
					oRssItem.Status = oTempNode.InnerText;
					oRssItem.IsLatest = oRssItem.Status.Equals("latest", StringComparison.CurrentCultureIgnoreCase);

					oTempNode = oRecordInfoNode.SelectSingleNode("./DC:RestrictedAccess", objNamespaceManager);
					oRssItem.HasRestrictedAccess = oTempNode.InnerText.Equals("T", StringComparison.CurrentCultureIgnoreCase);

					oTempNode = oRecordInfoNode.SelectSingleNode("./DC:OSNames", objNamespaceManager);
					Collection<string> oOSList = new Collection<string>();
					// add each OS name
					if (oTempNode != null) {
						foreach (XmlNode oOSNode in oTempNode.ChildNodes) {
							oOSList.Add(oOSNode.InnerText);
						}
					}
					oRssItem.OSList = oOSList;

					oTempNode = oRecordInfoNode.SelectSingleNode("./DC:Attachments", objNamespaceManager);
					this.PopulateItemAttachments(oRssItem, oTempNode, objNamespaceManager);
				}

			} // foreach (XmlNode oItemNode in oItemNodes) {
		}

		private void PopulateItemAttachments(RssItem objRssItem, XmlNode objAttachmentsNode, XmlNamespaceManager objNamespaceManager) {
			Collection<RssAttachment> oRssAttachmentCollection = new Collection<RssAttachment>();
			objRssItem.Attachments = oRssAttachmentCollection;
			XmlNode oValueNode = null;

			if (objAttachmentsNode == null) {
				return;
			}

			// Populate the attachments
			foreach (XmlNode oAttachmentNode in objAttachmentsNode.ChildNodes) {
				RssAttachment oRssAttachment = new RssAttachment();
				oRssAttachmentCollection.Add(oRssAttachment);

				oValueNode = oAttachmentNode.SelectSingleNode("./DC:FileName", objNamespaceManager);
				oRssAttachment.FileName = oValueNode.InnerText;

				oValueNode = oAttachmentNode.SelectSingleNode("./DC:FileSize", objNamespaceManager);
				oRssAttachment.FileSize = this.GetFileSize(oValueNode.InnerText);

				oValueNode = oAttachmentNode.SelectSingleNode("./DC:FileType", objNamespaceManager);
				oRssAttachment.FileType = oValueNode.InnerText;

				oValueNode = oAttachmentNode.SelectSingleNode("./DC:FileTypeCode", objNamespaceManager);
				oRssAttachment.FileTypeCode = this.GetFileTypeCode(oValueNode.InnerText);

				oValueNode = oAttachmentNode.SelectSingleNode("./DC:FileURL", objNamespaceManager);
				oRssAttachment.FileUrl = oValueNode.InnerText;

				oValueNode = oAttachmentNode.SelectSingleNode("./DC:FileLang", objNamespaceManager);
				oRssAttachment.Language = oValueNode.InnerText;
			}
		}

		// this function parses the channel information to populate the description
		private void PopulateChannelDescription(XmlDocument objRssDocument) {
			// variables
			if (objRssDocument == null) return;

			XmlNode oTempNode = null;
			XmlNode oDescriptionNode = objRssDocument.GetElementsByTagName("channel")[0];

			oTempNode = oDescriptionNode.SelectSingleNode("./title");
			m_objProductRssChannel.Title = oTempNode.InnerText;

			oTempNode = oDescriptionNode.SelectSingleNode("./link");
			m_objProductRssChannel.Link = oTempNode.InnerText;

			oTempNode = oDescriptionNode.SelectSingleNode("./description");
			m_objProductRssChannel.Description = oTempNode.InnerText;

			oTempNode = oDescriptionNode.SelectSingleNode("./category");
			m_objProductRssChannel.Category = GetNodeText(oTempNode);

			oTempNode = oDescriptionNode.SelectSingleNode("./copyright");
			m_objProductRssChannel.Copyright = GetNodeText(oTempNode);

			oTempNode = oDescriptionNode.SelectSingleNode("./language");
			m_objProductRssChannel.Language = GetNodeText(oTempNode);

			oTempNode = oDescriptionNode.SelectSingleNode("./pubDate");
			m_objProductRssChannel.PubDate = this.ParseIntelDCDateTime(GetNodeText(oTempNode));

			oTempNode = oDescriptionNode.SelectSingleNode("./lastBuildDate");
			m_objProductRssChannel.LastBuildDate = this.ParseIntelDCDateTime(GetNodeText(oTempNode));
		}

		// retrieve the file size
		private int GetFileSize(string strFileSize) {
			// variables
			int iReturnValue;

			// we are expecting file sizes to be provided in kilo bytes
			strFileSize = strFileSize.ToLower();
			int iKbIndex = strFileSize.IndexOf("(kb)");
			if (iKbIndex > -1) {
				strFileSize = strFileSize.Substring(0, strFileSize.Length - "(kb)".Length).Trim();
				iReturnValue = int.Parse(strFileSize) * 1024;
			} else {
				iReturnValue = int.Parse(strFileSize);
			}

			return iReturnValue;
		}

		// get the text of an optional node
		private static string GetNodeText(XmlNode objNode) {
			return (objNode != null) ? objNode.InnerText : string.Empty;
		}

		// parse an Intel DC Date/Time string
		private DateTime ParseIntelDCDateTime(string strDCDateTime) {
			if (strDCDateTime.Length > 0) {
				return DateTime.Parse(strDCDateTime);
			}

			return DateTime.MinValue;
		}

		// this function gets the RSS feed URL for the product we're
		// checking for update against
		private string GetProductRssFeedUrl() {
			// variables
			string strFeedUrl = null;

			// Create a web request to the RSS feed directory
			string strFeedDirectory = MAINFEEDDIRECTORY;

			// check for missing product name
			if (String.IsNullOrEmpty(m_strProductName)) {
				return null;
			}

			HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(strFeedDirectory);
			if (m_bUseProxy || Preferences.ProxyEnabled) {
				oRequest.Proxy = NetworkUtils.GetProxy(strFeedDirectory, m_strProxyUrl);
			}
			HttpWebResponse oResponse = null;
			Stream oResponseStream = null;
			XmlTextReader oFeedDirectoryReader = null;
			try {
				oResponse = (HttpWebResponse)oRequest.GetResponse();
				oResponseStream = oResponse.GetResponseStream();

				// read the RSS directory to find our feed
				oFeedDirectoryReader = new XmlTextReader(oResponseStream);
				oFeedDirectoryReader.XmlResolver = null;

				while (oFeedDirectoryReader.Read()) {
					if (oFeedDirectoryReader.MoveToContent() == XmlNodeType.Element && oFeedDirectoryReader.Name == "outline") {
						if((oFeedDirectoryReader.GetAttribute("title") != null) &&
							oFeedDirectoryReader.GetAttribute("title").Contains(m_strProductName)) {
							strFeedUrl = oFeedDirectoryReader.GetAttribute("xmlUrl");
							break;
						}
					}
				}
			} finally {
				// close and release resources
				if (oFeedDirectoryReader != null) oFeedDirectoryReader.Close();
				if (oResponseStream != null) oResponseStream.Close();
				if (oResponse != null) oResponse.Close();
			}

			return strFeedUrl;
		}

		// this function retrieves the XmlNameSpaceManager
		// for a given document
		private XmlNamespaceManager GetXmlDocumentNamespace(XmlDocument objRssDocument) {
			// variables
			XmlNamespaceManager oRss = null;
			XmlNode oRootNode = null;
			String strNameSpace = null;

			if (objRssDocument == null) {
				return null;
			}

			// Add the namespace.
			oRootNode = objRssDocument.SelectSingleNode("./rss");
			// find the xmlns namespace value from all the attributes
			foreach (XmlAttribute oAttribute in oRootNode.Attributes) {
				if (oAttribute.Name.Contains("xmlns")) {
					strNameSpace = oAttribute.Value;
					break;
				}
			}

			if (strNameSpace != null) {
				oRss = new XmlNamespaceManager(objRssDocument.NameTable);
				oRss.AddNamespace("DC", strNameSpace);
			}

			return oRss;
		}

		// this function gets the category for the type of update
		private IntelDownloadCategoryEnum GetDownloadCategory(string strType) {
			IntelDownloadCategoryEnum eCategory;

			switch (strType.ToLower()) {
				case "bios": {
					eCategory = IntelDownloadCategoryEnum.BIOS;
					break;
				}
				case "drivers": {
					eCategory = IntelDownloadCategoryEnum.Driver;
					break;
				}
				case "software applications": {
					eCategory = IntelDownloadCategoryEnum.SoftwareApplications;
					break;
				}
				default: {
					eCategory = IntelDownloadCategoryEnum.other;
					break;
				}
			}

			return eCategory;
		}

		// this function gets the type code for the file type description
		private IntelFileTypeCode GetFileTypeCode(string strType) {
			IntelFileTypeCode eTypeCode;

			switch (strType.ToLower()) {
				case "dnld": {
					eTypeCode = IntelFileTypeCode.DownloadFileAttachment;
					break;
				}
				case "rm": {
					eTypeCode = IntelFileTypeCode.Readme;
					break;
				}
				case "rn": {
					eTypeCode = IntelFileTypeCode.ReleaseNotes;
					break;
				}
				case "url": {
					eTypeCode = IntelFileTypeCode.DriverUrl;
					break;
				}
				default: {
					eTypeCode = IntelFileTypeCode.Other;
					break;
				}
			}
			
			return eTypeCode;
		}

		public static void Main(string[] args) {
			ProductUpdate pu = new ProductUpdate();

			pu.CheckForUpdates();

			while (pu.m_bUpdateChecking) {
				Thread.Sleep(100);
			}
			pu.GetRssItem("Intel® Desktop Control Center", false);
			
			pu.RssItemExists("Intel® Desktop Control Center", true);
			pu.RssItemExists("Intel® Desktop Control Center", true);
		}
	}
}
