/*
 * Holds the header fields of one feed channel and its list of items as plain get/set properties
 * with no logic of their own.
 */
using System;
using System.Collections.ObjectModel;

namespace Intel.SELRITIA.Net
{
	/// <summary>
	/// Summary description for RSSChannel.
	/// </summary>
	public class RssChannel
	{
		#region Private Members
		private string m_strTitle;
		private string m_strLink;
		private string m_strDescription;
		private string m_strCategory;
		private string m_strLang;
		private string m_strCopyright;
		/// <summary>
		/// A date that was never set reads as DateTime.MinValue.
		/// </summary>
		private DateTime m_objPubDate;
		private DateTime m_objLastBuildDate;
		/// <summary>
		/// Stays null until a collection is assigned, because nothing in the class creates one;
		/// code that adds items must set RSSItemCollection first.
		/// </summary>
		private Collection<Intel.SELRITIA.Net.RssItem> m_objRssItemCollection;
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
		public string Category
		{
			get { return m_strCategory; }
			set { m_strCategory = value; }
		}
		public string Language
		{
			get { return m_strLang; }
			set { m_strLang = value; }
		}
		public string Copyright
		{
			get { return m_strCopyright; }
			set { m_strCopyright = value; }
		}
		public DateTime PubDate
		{
			get { return m_objPubDate; }
			set { m_objPubDate = value; }
		}
		public DateTime LastBuildDate
		{
			get { return m_objLastBuildDate; }
			set { m_objLastBuildDate = value; }
		}
		public Collection<Intel.SELRITIA.Net.RssItem> RSSItemCollection
		{
			get { return m_objRssItemCollection; }
			set { m_objRssItemCollection = value; }
		}
		#endregion
	}
}
