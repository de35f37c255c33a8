using System.Xml;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Base of every script item: an ID unique in its document and the XML form of XmlPersistence.
	/// </summary>
	public abstract class Base : IXmlSupport
	{
		private int m_nID;

		/// <summary>
		/// ID of the item; other items refer to it (RefID, RefTimeID).
		/// </summary>
		public int ID
		{
			get { return m_nID; }
			set { m_nID = value; }
		}

		/// <summary>
		/// Creates the element of this item through the given document.
		/// </summary>
		public virtual XmlNode GetXmlNode(Document xmlHandler)
		{
			return XmlPersistence.Write(this, xmlHandler);
		}

		/// <summary>
		/// Reads this item back from its element.
		/// </summary>
		public virtual void SetXmlNode(XmlNode node)
		{
			XmlPersistence.ReadInto(this, node);
		}
	}
}
