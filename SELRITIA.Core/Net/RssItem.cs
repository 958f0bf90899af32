/*
 * Holds one feed entry: its text fields, download metadata, access and version flags, the names of
 * supported operating systems, and its file attachments, all as plain get/set properties.
 */
using System;
using System.Collections.ObjectModel;
namespace Intel.SELRITIA.Net
{
	/// <summary>
	/// Summary description for RssItem.
	/// </summary>
	public class RssItem
	{
		public RssItem()
		{	

		}
		#region Private Members
		private string m_strTitle;
		private string m_strLink;
		private string m_strDescription;
		private DateTime m_objPubDate;
		/// <summary>
		/// Holds BIOS, the enum's zero value, until a value is assigned.
		/// </summary>
		private IntelDownloadCategoryEnum m_eCategory;
		private string m_strDownloadType;
		private string m_strRecordVersion;
		/// <summary>
		/// Both flags are false until they are set.
		/// </summary>
		private bool m_bIsLatest;
		private bool m_bHasRestrictedAccess;
		private string m_strItemStatus;
		/// <summary>
		/// Both collections start as null because the constructor creates neither, so callers must
		/// assign them before adding entries.
		/// </summary>
		private Collection<string> m_objOSCollection;
		private Collection<RssAttachment> m_objRssAttachmentCollection;
		#endregion

		#region Public Accessors
		public string Title
		{
			get { return m_strTitle; }
			set { m_strTitle = value; }
		}

		public string Link
		{
			get { return m_strLink; }
			set { m_strLink = value; }
		}

		public string Description
		{
			get { return m_strDescription; }
			set { m_strDescription = value; }
		}

		public DateTime PubDate
		{
			get { return m_objPubDate; }
			set { m_objPubDate = value; }
		}

		public IntelDownloadCategoryEnum Category
		{
			get { return m_eCategory; }
			set { m_eCategory = value; }
		}

		public string DownloadType
		{
			get { return m_strDownloadType; }
			set { m_strDownloadType = value; }
		}

		public string RecordVersion
		{
			get { return m_strRecordVersion; }
			set { m_strRecordVersion = value; }
		}

		public bool IsLatest
		{
			get { return m_bIsLatest; }
			set { m_bIsLatest = value; }
		}

		public bool HasRestrictedAccess
		{
			get { return m_bHasRestrictedAccess; }
			set { m_bHasRestrictedAccess = value; }
		}

		public string Status
		{
			get { return m_strItemStatus; }
			set { m_strItemStatus = value; }
		}

		public Collection<string> OSList
		{
			get { return m_objOSCollection; }
			set { m_objOSCollection = value; }
		}

		public Collection<Intel.SELRITIA.Net.RssAttachment> Attachments
		{
			get { return m_objRssAttachmentCollection; }
			set { m_objRssAttachmentCollection = value; }
		}
		#endregion
		/// <summary>
		/// Lets a list of items show their titles; an item with no title returns null.
		/// </summary>
		public override string ToString()
		{
			return m_strTitle;
		}
	}
}
