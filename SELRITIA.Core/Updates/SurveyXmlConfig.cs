/*
 * XmlSerializer maps a "Configuration" root holding "item" elements, each with name and value
 * attributes, into Item objects kept in an untyped list.
 */
using System.Xml.Serialization;
using System.Collections;

namespace Intel.SELRITIA.Updates {

	[XmlRoot("Configuration")]
	public class SurveyXmlConfig {

		#region class data

		private ArrayList m_ListConfig;

		#endregion

		#region c'tors

		public SurveyXmlConfig() {
			this.m_ListConfig = new ArrayList();
		}

		#endregion

		#region properties

		/// <summary>
		/// The getter returns a new array on each call, so assigning into it leaves the list
		/// unchanged. The setter replaces the whole list and ignores null.
		/// </summary>
		[XmlElement("item")]
		public Item[] Items {
			get {
				Item[] aItems = new Item[this.m_ListConfig.Count];
				this.m_ListConfig.CopyTo(aItems);
				return aItems;
			}
			set {
				if(value == null)
					return;
				Item[] aItems = value;
				m_ListConfig.Clear();
				foreach(Item config in aItems)
					m_ListConfig.Add(config);
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Returns the zero-based index at which the item was stored.
		/// </summary>
		public int AddItem(Item item) {
			return m_ListConfig.Add(item);
		}

		#endregion

	}

	public class Item {
		#region attributes

		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("value")]
		public string Value;

		#endregion

		#region c'tors

		public Item() {}

		public Item(string strName, string strValue) {
			this.Name = strName;
			this.Value = strValue;
		}

		#endregion
	}

}
