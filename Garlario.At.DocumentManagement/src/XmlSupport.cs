using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// XML document the document objects are written into (GetXmlNode, AddXmlNode, XmlDocumentAsString).
	/// </summary>
	public class XmlSupport : Document
	{
		/// <summary>
		/// Creates an empty document.
		/// </summary>
		public XmlSupport()
		{
		}
	}
}
