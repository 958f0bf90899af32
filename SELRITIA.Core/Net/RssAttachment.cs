/*
 * Holds the fields that describe one file linked from a feed item, exposed as plain get/set
 * properties with no checks and no defaults beyond those of the field types.
 */
namespace Intel.SELRITIA.Net
{
	/// <summary>
	/// Summary description for RSSAttachment.
	/// </summary>
	public class RssAttachment
	{
		public RssAttachment()
		{
		}
		#region Private Members
		private string m_strFileName;
		private int m_iSize;
		private string m_strType;
		private string m_strLang;
		private string m_strFileUrl;
		/// <summary>
		/// Holds BioFile, the enum's zero value, until a value is assigned.
		/// </summary>
		private Intel.SELRITIA.Net.IntelFileTypeCode m_eFileTypeCode;

		#endregion

		#region Public Accessors
		public string FileName
		{
			get { return m_strFileName; }
			set { m_strFileName = value; }
		}

		public int FileSize
		{
			get { return m_iSize; }
			set { m_iSize = value; }
		}

		public string FileType
		{
			get { return m_strType; }
			set { m_strType = value; }
		}

		public string Language
		{
			get { return m_strLang; }
			set { m_strLang = value; }
		}

		public string FileUrl
		{
			get { return m_strFileUrl; }
			set { m_strFileUrl = value; }
		}

		public IntelFileTypeCode FileTypeCode
		{
			get { return m_eFileTypeCode; }
			set { m_eFileTypeCode = value; }
		}
		#endregion
	}
}
